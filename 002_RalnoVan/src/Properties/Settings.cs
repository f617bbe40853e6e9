namespace RalnoVan.Properties
{
    internal sealed partial class Settings
    {
        /// <summary>
        /// Every value is assigned once before saving: Mono's settings provider otherwise writes
        /// the values that were never assigned as empty text.
        /// </summary>
        public override void Save()
        {
            foreach (global::System.Configuration.SettingsProperty property in Properties)
                this[property.Name] = this[property.Name];
            base.Save();
        }
    }
}
