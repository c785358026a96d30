/*
 * Text constants for recognising NMEA sentences: each header includes its leading $ and is
 * compared with the text before the first comma, plus the CR LF that ends a sentence.
 */
namespace TelroVik.Utility.Parser.NMEA
{
    /// <summary>
    /// Sentence headers as they stand before the first comma, and the sentence terminator.
    /// </summary>
    public static class Constant
    {
        public const string V_GPGGA = "$GPGGA";
        public const string V_GPGLL = "$GPGLL";
        public const string V_GNGLL = "$GNGLL";
        public const string V_GPGSA = "$GPGSA";
        public const string V_GNGSA = "$GNGSA";
        public const string V_GPGSV = "$GPGSV";
        public const string V_GPRMC = "$GPRMC";
        public const string V_GNRMC = "$GNRMC";
        public const string V_GPVTG = "$GPVTG";
        public const string V_GPZDA = "$GPZDA";
        public const string V_PNAWS = "$PNAWS";
        public const string V_PNAWQ = "$PNAWQ";
        public const string V_PNAWR = "$PNAWR";
        /// <summary>
        /// Sentences end with these two characters, and TextFile.ReadLine stops at the LF.
        /// </summary>
        public const string CRLF = "\r\n";
    }
}
