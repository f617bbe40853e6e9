using System;

namespace RalnoVan.Controller
{
    /// <summary>
    /// An EventArgs for all basic RalnoVan EventArgs
    /// </summary>
    public sealed class CommandChangedEventArgs :
        EventArgs
    {
        /// <summary>
        /// PlayerState for this command, in the context of the game of life
        /// </summary>
        private PlayerState myPlayerState;

        /// <summary>
        /// Sets PlayerState
        /// </summary>
        /// <param name="state">The state trasition</param>
        public CommandChangedEventArgs(PlayerState state)
        {
            // The state is captured when the args are created, so handlers see the state that was
            // set at that moment.
            this.MyPlayerState = state;
        }

        /// <summary>
        /// Gets PlayerState
        /// </summary>
        public PlayerState MyPlayerState
        {
            get
            {
                return this.myPlayerState;
            }

            // Only code in this assembly can change the state after construction.
            internal set
            {
                this.myPlayerState = value;
            }
        }
    }
}
