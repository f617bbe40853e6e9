#region

using System;

#endregion

namespace RalnoVan.Controller
{
    /// <summary>
    ///     Event args generator for all the collections and controllers inside DataWindow.cs.
    ///     Inherits System.EventArgs and can create object-specific events from it.
    /// </summary>
    public class DataWindowEventArgs : EventArgs
    {
    }
}
