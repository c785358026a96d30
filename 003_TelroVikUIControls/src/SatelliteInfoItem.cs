/*
 * Holds one satellite's display values, all as strings, plus four numbered Ant pairs, each an SV
 * number and its SNRatio.
 */
namespace TelroVik.UI.Controls
{
    /// <summary>
    /// No access modifier, so the class is internal and usable only inside this assembly.
    /// </summary>
    class SatelliteInfoItem
    {
        /// <summary>
        /// Every backing field starts null and each property passes values through with no parsing
        /// or checks, so numbers arrive and leave as text.
        /// </summary>
        private string _SVNumber;
        private string _Azimuth;
        private string _Elevation;
        private string _SNRatio;
        private string _UsedinPosition;
        /// <summary>
        /// Ant1 to Ant4 each pair an SVNumber with the SNRatio of the same digit.
        /// </summary>
        private string _Ant1SVNumber;
        private string _SNRatio1;
        private string _Ant2SVNumber;
        private string _SNRatio2;
        private string _Ant3SVNumber;
        private string _SNRatio3;
        private string _Ant4SVNumber;
        private string _SNRatio4;

        public string SVNumber
        {
            get { return _SVNumber; }
            set { _SVNumber = value; }
        }
        public string Azimuth
        {
            get { return _Azimuth; }
            set { _Azimuth = value; }
        }
        public string Elevation
        {
            get { return _Elevation; }
            set { _Elevation = value; }
        }

        public string SNRatio
        {
            get { return _SNRatio; }
            set { _SNRatio = value; }
        }
        /// <summary>
        /// Kept as text like the rest, so the flag's format is whatever the caller stores.
        /// </summary>
        public string UsedinPosition
        {
            get { return _UsedinPosition; }
            set { _UsedinPosition = value; }
        }

        public string Ant1SVNumber
        {
            get { return _Ant1SVNumber; }
            set { _Ant1SVNumber = value; }
        }

        public string SNRatio1
        {
            get { return _SNRatio1; }
            set { _SNRatio1 = value; }
        }
        public string Ant2SVNumber
        {
            get { return _Ant2SVNumber; }
            set { _Ant2SVNumber = value; }
        }

        public string SNRatio2
        {
            get { return _SNRatio2; }
            set { _SNRatio2 = value; }
        }
        public string Ant3SVNumber
        {
            get { return _Ant3SVNumber; }
            set { _Ant3SVNumber = value; }
        }
        public string SNRatio3
        {
            get { return _SNRatio3; }
            set { _SNRatio3 = value; }
        }
        public string Ant4SVNumber
        {
            get { return _Ant4SVNumber; }
            set { _Ant4SVNumber = value; }
        }
        public string SNRatio4
        {
            get { return _SNRatio4; }
            set { _SNRatio4 = value; }
        }
    }
}
