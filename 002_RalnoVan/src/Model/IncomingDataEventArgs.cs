/*
 * Event arguments that carry the batch of items a collection has just received, such as new
 * sweeps.
 */
using System;
using System.Collections.Generic;

namespace RalnoVan.Model
{
    public sealed class IncomingDataEventArgs<T> : EventArgs
    {
        public IncomingDataEventArgs(IEnumerable<T> data)
        {
            Data = data;
        }

        public IEnumerable<T> Data { get; private set; }
    }
}
