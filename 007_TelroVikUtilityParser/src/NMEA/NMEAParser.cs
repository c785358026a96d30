/*
 * Turns raw NMEA text into formatter objects and finishes outgoing sentences. Decode splits the
 * text on commas and picks a formatter class from the first field; for the three V_PNAW headers it
 * also looks at the second field. It then hands the formatter the fields and the full sentence and
 * lets it decode itself. Encode only delegates to the formatter. FormatNMEASentence appends '*', a
 * hex checksum of at least two digits and Constant.CRLF to a sentence body.
 */
using System;

namespace TelroVik.Utility.Parser.NMEA
{
    public static class NMEAParser
    {

        /// <summary>
        /// Returns null for null or empty text, and for text whose first field is empty, such as
        /// text that starts with a comma. Any other header gets a formatter, and an unmatched
        /// header gets NMEAUnknownFormatter. Split always yields at least one element, so reading
        /// index 0 cannot fail.
        /// </summary>
        public static BaseFormatter Decode(string nmea)
        {

            if (nmea == null || nmea.Length <= 0)
            {
                return null;
            }

            string s = nmea;
            string[] splittedfileds = s.Split(',');

            string header = splittedfileds[0];

            if (header == null || header.Length == 0)
            {
                return null;
            }

            NMEAFormatterBase formatter = null;

            // GGA, GSV, VTG and ZDA are each matched against one header constant, while GLL, GSA
            // and RMC are matched against two.
            if (header == Constant.V_GPGGA)
            {
                // create the gga formatter
                formatter = new GGAFormatter();
            }
            else if (header == Constant.V_GPGLL ||
                header == Constant.V_GNGLL)
            {
                // create the gll formatter
                formatter = new GLLFormatter();
            }
            else if (header == Constant.V_GPGSA ||
                header == Constant.V_GNGSA)
            {
                // create the gsa formatter
                formatter = new GSAFormatter();
            }
            else if (header == Constant.V_GPGSV)
            {
                // create the gsv formatter
                formatter = new GSVFormatter();
            }
            else if (header == Constant.V_GPRMC ||
                header == Constant.V_GNRMC)
            {
                // create the rmc formatter
                formatter = new RMCFormatter();
            }
            else if (header == Constant.V_GPVTG)
            {
                // create the vtg formatter
                formatter = new VTGFormatter();
            }
            else if (header == Constant.V_GPZDA)
            {
                // create the zda formatter
                formatter = new ZDAFormatter();
            }
            else if (header == Constant.V_PNAWS ||
                header == Constant.V_PNAWQ ||
                header == Constant.V_PNAWR)
            {
                // create the nav formmater
                if (splittedfileds[1] == "PBK")
                {
                    // Only a second field of exactly PBK selects NavPlayback. A field that still
                    // carries a checksum, such as "PBK*xx", goes to NavNMEAFormatter instead; its
                    // ID lookup strips the checksum and accepts PBK without creating a message.
                    formatter = new NavPlayback();
                }
                else
                {
                    // Receives the header and the raw second field. For example, "$PNAWQ,GGA*xx"
                    // arrives as "GGA*xx" and becomes a NavQuery once the checksum is stripped.
                    formatter = new NavNMEAFormatter(splittedfileds[0], splittedfileds[1]);
                }
            }
            else 
            {
                formatter = new NMEAUnknownFormatter();
            }

            if (formatter != null)
            {
                // SetFields runs only after the formatter constructor, so it follows any fields a
                // nav message constructor wrote. Sentence is set before Decode because
                // NavPlayback.Decode reads the original text from it.
                formatter.SetFields(splittedfileds);
                formatter.Sentence = s;
                // for playback msg
                formatter.SplitLastField();
                formatter.Decode();
            }

            return formatter;
        }

        /// <summary>
        /// Throws ArgumentNullException for null. Otherwise the formatter encodes in place and
        /// nothing is returned here.
        /// </summary>
        public static void Encode(BaseFormatter formatter)
        {
            if (formatter == null)
            {
                throw new ArgumentNullException();
            }
            formatter.Encode();
        }

        /// <summary>
        /// Returns an empty string for null or empty input rather than throwing.
        /// </summary>
        public static string FormatNMEASentence(string sentence)
        {
            if (sentence == null || sentence.Length == 0)
            {
                return string.Empty;
            }

            string output = sentence;

            // The checksum below is computed from the caller's sentence, not from output, so a '*'
            // appended here is not part of its input.
            if (output[output.Length - 1] != '*')
            {
                output += '*';
            }

            // calculate the checksum
            string checksum = Convert.ToString(NMEAFormatterBase.GenerateCheckSum(sentence), 0x10);

            // if the hex string represents a the number less then two digits
            // insert 0 into the string
            if (checksum.Length < 0x02)
            {
                // Convert.ToString in base 16 gives lowercase digits with no padding. So a
                // checksum of 0x7 comes out as "7" and is padded to "07", while 0xAB stays "ab".
                checksum = checksum.Insert(0, "0");
            }

            output += checksum;
            output += Constant.CRLF;

            return output;
        }
    }
}
