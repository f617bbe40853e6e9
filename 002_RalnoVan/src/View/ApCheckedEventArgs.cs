using System;
using RalnoVan.Model.WiFi;

namespace RalnoVan.View
{
    /// <summary>
    /// The access point whose graph check box was changed; its Graph flag holds the new state.
    /// </summary>
    public sealed class ApCheckedEventArgs : EventArgs
    {
        public ApCheckedEventArgs(AccessPoint ap)
        {
            MyAccessPoint = ap;
        }

        public AccessPoint MyAccessPoint { get; private set; }
    }
}
