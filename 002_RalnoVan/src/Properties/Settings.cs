using System.Configuration;

namespace RalnoVan.Properties
{
    internal sealed partial class Settings
    {
        /// <summary>
        /// Mono's settings provider writes a setting that still holds its default as an empty value,
        /// which then reads back as "" (also in this run); each setting is given its value first.
        /// </summary>
        public override void Save()
        {
            foreach (SettingsProperty property in Properties)
            {
                this[property.Name] = this[property.Name];
            }
            base.Save();
        }
    }
}
