using System;

namespace Valnebex.Xna.Toolkit.Tweening
{
    public class TweenEventArgs : EventArgs
    {
        public float[] Positions;

        /// <summary>
        /// Copies the array so handlers see the values from the moment the event was raised, not
        /// later updates.
        /// </summary>
        public TweenEventArgs(float[] positions)
        {
            Positions = (float[])positions.Clone();
        }
    }
}
