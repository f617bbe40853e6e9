using System;
using RalnoVan.Model.WiFi;

namespace RalnoVan.Controller
{
    /// <summary>
    /// An event args class used to communicate a change of the noise floor and the data ceiling
    /// </summary>
    public sealed class NoiseFloorChangedEventArgs : EventArgs
    {
        private readonly int _noiseFloor;
        private readonly int _dataCeiling;

        public NoiseFloorChangedEventArgs(int noiseFloor, int dataCeiling)
        {
            _noiseFloor = noiseFloor;
            _dataCeiling = dataCeiling;
        }
        #region Getters
        /// <summary>
        /// The noise floor
        /// </summary>
        public int MyNoiseFloor { get { return _noiseFloor; } }
        /// <summary>
        /// The maximum to which the chart is set
        /// </summary>
        public int MyDataCeiling { get { return _dataCeiling; } }
        #endregion
    }
}
