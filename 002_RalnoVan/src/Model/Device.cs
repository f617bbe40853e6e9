namespace RalnoVan.Model
{
    /// <summary>
    /// A spectrum analyser: its fixed capabilities and the sweep settings it runs with.
    /// </summary>
    public abstract class Device
    {
        public IDeviceCapabilities MyDeviceCapabilities { get; protected set; }

        public virtual ISweepSettings MySweepSettings { get; set; }
    }
}
