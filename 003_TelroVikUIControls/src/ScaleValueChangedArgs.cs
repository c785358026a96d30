/*
 * Immutable event arguments reporting a scale change as an integer pane width plus float latitude
 * and longitude deltas, all fixed by the constructor.
 */
using System;

namespace TelroVik.UI.Controls
{
    public class ScaleValueChangedArgs : EventArgs
    {
        private int paneWidth;
        private float deltaLat;
        private float deltaLon;
        public ScaleValueChangedArgs(int width, float lat, float lon)
        {
            paneWidth = width;
            deltaLat = lat;
            deltaLon = lon;
        }

        public int PaneWidth
        {
            get { return paneWidth; }
        }

        public float DeltaLat
        {
            get { return deltaLat; }
        }

        public float DeltaLon
        {
            get { return deltaLon; }
        }
    }
}
