/*
 * An event argument that carries one value of any type, set once in the constructor and read-only
 * after that.
 */
using System;

namespace RalnoVan.Model
{
    public sealed class DataEventArgs<T> : EventArgs
    {
        #region Constructors (1)

        public DataEventArgs(T data)
        {
            _data = data;
        }

        #endregion Constructors

        #region Properties (1)

        public T Data
        {
            get { return _data; }
        }

        #endregion Properties

        #region Fields (1)

        private readonly T _data;

        #endregion Fields
    }
}
