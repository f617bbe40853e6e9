/*
 * Event data that carries the selected view, exposed read-only through View.
 */
using System;

namespace RalnoVan.View
{
    public sealed class SelectedViewEventArgs : EventArgs
    {
        private readonly ChanalyzerBaseView _view;

        public SelectedViewEventArgs(ChanalyzerBaseView view)
        {
            _view = view;
        }

        public ChanalyzerBaseView View
        {
            get { return _view; }
        }
    }
}
