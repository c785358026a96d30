/*
 * Exercises the NMEA and binary parsers through their static Decode and Encode entry points. The
 * NMEA tests decode sample sentences into formatter subclasses and read fields back, encode
 * formatters and proprietary commands and compare the resulting Sentence text, and feed encoded
 * commands back through Decode. The binary tests build their expected frames with the local Frame
 * and Payload helpers, so the wire format is computed apart from the parser. They then check
 * decoded fields, checksum validity, encoded bytes and uploads read from the Data folder beside
 * the test binaries. One test switches the current culture and restores it in a finally block.
 */
using System;
using System.Globalization;
using System.IO;
using System.Linq;
using TelroVik.Utility.Parser.Binary;
using TelroVik.Utility.Parser.NMEA;
using Xunit;

namespace TelroVik.Tests
{
    public class NMEAParserTests
    {
        [Fact]
        public void DecodesEachSentenceKindTheViewsRead()
        {
            // Decode returns a base type, so the cast fails the test if the sentence ID selects
            // the wrong formatter class. This sentence carries a trailing CR LF while later ones
            // do not, and both forms are decoded.
            GGAFormatter gga = (GGAFormatter)NMEAParser.Decode("$GPGGA,123519,4807.038,N,01131.000,E,1,08,2,545,M,46.9,M,,*48\r\n");
            // ns and ew are passed by ref and receive the hemisphere letters from GetLatitude and
            // GetLongitude.
            string ns = null, ew = null;
            Assert.True(gga.Valid);
            // The expected value is 1 January 2000 with only the time of day taken from "123519",
            // so FormatUTCTime puts the hhmmss field on that fixed date.
            Assert.Equal(new DateTime(2000, 1, 1, 12, 35, 19), NMEAFormatterBase.FormatUTCTime(gga.UTCOfPos));
            Assert.Equal("4807.038", gga.GetLatitude(ref ns));
            Assert.Equal("01131.000", gga.GetLongitude(ref ew));
            // One assert checks both letters: N from the latitude call and E from the longitude
            // call.
            Assert.Equal("NE", ns + ew);
            Assert.Equal(8, gga.NumberOfSatellites);
            // Whole numbers: HDOP "2" and altitude "545".
            Assert.Equal(2f, gga.HorzDilutionOfPrecision);
            Assert.Equal(545f, gga.Geoid);
            // A number with no decimal point converts to the whole value, 4807.0.
            Assert.Equal(4807.0, NMEAFormatterBase.ConvertToDouble("4807"));

            // This sentence has a lowercase hex checksum and no CR LF, and the test expects it to
            // decode as valid.
            GLLFormatter gll = (GLLFormatter)NMEAParser.Decode("$GPGLL,4916.45,N,12311.12,W,225444,A,A*5c");
            Assert.True(gll.Valid);
            Assert.Equal("12311.12", gll.GetLongitude(ref ew));
            Assert.Equal("W", ew);
            // GLL keeps the UTC field as its raw text, unlike GGA where the test converts it with
            // FormatUTCTime.
            Assert.Equal("225444", gll.UTCOfPos);
            Assert.Equal(GLLStatus.A, gll.Status);

            // Of the twelve satellite slots only 04, 05, 09, 12 and 24 are filled, so the count is
            // 5 with empty slots skipped; Space reads the fix mode field, 3.
            GSAFormatter gsa = (GSAFormatter)NMEAParser.Decode("$GPGSA,A,3,04,05,,09,12,,,24,,,,,2.5,1.3,2.1*39");
            Assert.Equal(3, gsa.Space);
            Assert.Equal(5, gsa.SatelliteIDCount);
            // The DOP values are checked through their string properties, which keep the text as
            // received.
            Assert.Equal("2.5 1.3 2.1", gsa.PDOPString + " " + gsa.HDOPString + " " + gsa.VDOPString);

            // Page 1 of 2, with 8 satellites in view and four blocks of ID, elevation, azimuth and
            // SNR on this page.
            GSVFormatter gsv = (GSVFormatter)NMEAParser.Decode("$GPGSV,2,1,08,01,40,083,46,02,17,308,41,12,07,344,39,14,22,228,45*75");
            Assert.Equal(2, gsv.TotalNumOfMessage);
            Assert.Equal(1, gsv.OrderOfmessage);
            Assert.Equal(8, gsv.TotalNumOfSatellitesInView);
            Assert.Equal(4, gsv.id_E_A_SNR_Lenght);
            // Index 3 is the fourth block, "14,22,228,45", so the ID is 14 and the SNR is 45.
            Assert.Equal(14, gsv.Get_id_El_Az_SNR(3).SatelliteIDNum);
            Assert.Equal(45, gsv.Get_id_El_Az_SNR(3).SNR);

            RMCFormatter rmc = (RMCFormatter)NMEAParser.Decode("$GPRMC,123519,A,4807.038,N,01131.000,E,022.4,084.4,230394,003.1,W,A*07");
            Assert.Equal("4807.038", rmc.GetLatitude(ref ns));
            Assert.Equal(22.4f, rmc.Speed);
            // FormatDate reads ddmmyy: "150600" gives day 15, month 06 and year 2000.
            Assert.Equal(new DateTime(2000, 6, 15), NMEAFormatterBase.FormatDate("150600"));

            // The km/h speed comes from the field before "K", 010.2. The empty fields after it do
            // not shift that position.
            VTGFormatter vtg = (VTGFormatter)NMEAParser.Decode("$GPVTG,054.7,T,034.4,M,005.5,N,010.2,K,,,,,A*25");
            Assert.Equal(10.2f, vtg.SpeedOverGroundK);

            ZDAFormatter zda = (ZDAFormatter)NMEAParser.Decode("$GPZDA,201530,04,07,2002,00,00*4e");
            Assert.Equal("201530", zda.UTCOfPos);
            Assert.Equal(2002, zda.Year);

            // $PNAWR replies decode to a NavNMEAFormatter whose NavMessage is a NavResponser; the
            // words ACK and NAK map to ResponserType.ACK and ResponserType.NACK.
            NavNMEAFormatter ack = (NavNMEAFormatter)NMEAParser.Decode("$PNAWR,ACK,RST,*6a");
            Assert.Equal(ResponserType.ACK, ((NavResponser)ack.NavMessage).ResponserType);
            NavNMEAFormatter nak = (NavNMEAFormatter)NMEAParser.Decode("$PNAWR,NAK,NRT,*7a");
            Assert.Equal(ResponserType.NACK, ((NavResponser)nak.NavMessage).ResponserType);

            // An unrecognised sentence ID still yields a formatter, NMEAUnknownFormatter, rather
            // than null.
            Assert.IsType<NMEAUnknownFormatter>(NMEAParser.Decode("$GPXYZ,1,2*4f"));
            // The same sentence with a different checksum is still returned, but it reports Valid
            // as false.
            Assert.False(((NMEAFormatterBase)NMEAParser.Decode("$GPXYZ,1,2*40")).Valid);
        }

        [Fact]
        public void EncodesCommandsWithTwoDigitChecksums()
        {
            // Constructing from a NavNMEAType creates the matching NavMessage, which is cast to
            // its concrete type so its fields can be set before Encode.
            NavNMEAFormatter reset = new NavNMEAFormatter(NavNMEAType.ResetSimba);
            ((NavResetSimba)reset.NavMessage).Type = ResetType.ColdStart;
            // Encode writes the text into the formatter's Sentence property instead of returning
            // it.
            NMEAParser.Encode(reset);
            Assert.Equal("$PNAWS,RST,3*3d\r\n", reset.Sentence);

            NavNMEAFormatter rate = new NavNMEAFormatter(NavNMEAType.RateControl);
            ((NavRateControl)rate.NavMessage).RateCtrl = RateCtrlType.GSV;
            ((NavRateControl)rate.NavMessage).Rate = 1;
            NMEAParser.Encode(rate);
            // The GSV rate type is written as the two-digit code 03 and the rate as 1. The
            // checksum "0d" keeps its leading zero.
            Assert.Equal("$PNAWS,NRT,03,1*0d\r\n", rate.Sentence);

            VTGFormatter vtg = new VTGFormatter();
            vtg.SpeedOverGroundK = 8;
            NMEAParser.Encode(vtg);
            // A fresh VTG encodes every unset field as empty. Only the km/h speed and its K unit
            // are filled, and the whole value 8 prints without decimals.
            Assert.Equal("$GPVTG,,,,,,,8,K,,,,*21\r\n", vtg.Sentence);
            // Decoding the encoded text gives back the 8 km/h, so Encode and Decode agree on the
            // field positions.
            Assert.Equal(8f, ((VTGFormatter)NMEAParser.Decode(vtg.Sentence)).SpeedOverGroundK);

            string rmcText = "$GPRMC,123519,A,4807.038,N,01131.000,E,022.4,084.4,230394,003.1,W,A*07";
            RMCFormatter rmc = (RMCFormatter)NMEAParser.Decode(rmcText);
            NMEAParser.Encode(rmc);
            // The test expects decode then encode to reproduce the input exactly plus CR LF, so
            // padded fields such as 022.4 and 003.1 keep their width.
            Assert.Equal(rmcText + "\r\n", rmc.Sentence);
        }

        [Fact]
        public void DecodedGsaAndGsvEncodeWithTheirOwnFields()
        {
            GSAFormatter gsa = (GSAFormatter)NMEAParser.Decode("$GPGSA,A,3,04,05,,09,12,,,24,,,,,2.5,1.3,2.1*39");
            Assert.Equal(5, gsa.SatelliteIDCount);
            NMEAParser.Encode(gsa);
            // Re-encoding a decoded GSA writes only the five IDs, without leading zeros and
            // without the empty slots, followed by the three DOP values.
            Assert.StartsWith("$GPGSA,A,3,4,5,9,12,24,2.5,1.3,2.1*", gsa.Sentence);
            string first = gsa.Sentence;
            // A second Encode must give identical text, so encoding does not accumulate anything
            // in the formatter between calls.
            NMEAParser.Encode(gsa);
            Assert.Equal(first, gsa.Sentence);

            string gsvText = "$GPGSV,2,1,08,01,40,083,46,02,17,308,41,12,07,344,39,14,22,228,45*75";
            GSVFormatter gsv = (GSVFormatter)NMEAParser.Decode(gsvText);
            Assert.Equal(4, gsv.id_E_A_SNR_Lenght);
            NMEAParser.Encode(gsv);
            // The decoded GSV encodes back to exactly its input plus CR LF, with its zero-padded
            // fields intact.
            Assert.Equal(gsvText + "\r\n", gsv.Sentence);
        }

        [Fact]
        public void NumbersKeepTheirDotUnderACommaCulture()
        {
            // The culture is restored in finally so the de-DE setting does not leak into later
            // tests on this thread.
            CultureInfo culture = CultureInfo.CurrentCulture;
            try
            {
                // de-DE writes a comma as the decimal separator, so the dotted results below show
                // that these formatters format and parse numbers independently of the current
                // culture.
                CultureInfo.CurrentCulture = new CultureInfo("de-DE");
                RMCFormatter rmc = new RMCFormatter();
                rmc.Speed = 22.4f;
                rmc.CourceOverGround = 84.4f;
                rmc.MagneticVar = 3.1f;
                string ew = null;
                Assert.Equal("22.4 84.4 3.1", rmc.SpeedString + " " + rmc.CourceOverGroundString + " " + rmc.GetMagneticVar(ref ew));

                float minutes = 0f;
                // "4807.038" splits into 48 degrees, which is returned, and 7.038 minutes, which
                // comes back through the ref parameter.
                Assert.Equal(48, NMEAFormatterBase.SplitLatitudeAndTime("4807.038", ref minutes));
                Assert.Equal(7.038f, minutes);
                // Longitude uses three degree digits: "01131.500" gives 11 degrees and 31.5
                // minutes.
                Assert.Equal(11, NMEAFormatterBase.SplitLongitude("01131.500", ref minutes));
                Assert.Equal(31.5f, minutes);
            }
            finally
            {
                CultureInfo.CurrentCulture = culture;
            }
        }

        [Fact]
        public void SetupCommandsDecodeBackToTheSameMessage()
        {
            // Each setup command is encoded and then decoded again. The decoded NavMessage must be
            // the same class and carry the value that was set.
            NavNMEAFormatter update = new NavNMEAFormatter(NavNMEAType.FirmwareUpdateSetup);
            ((NavFirmwareUpdateSetup)update.NavMessage).FirmwareUpdate = 1;
            NMEAParser.Encode(update);
            NavNMEAFormatter updateBack = (NavNMEAFormatter)NMEAParser.Decode(update.Sentence);
            Assert.True(updateBack.Valid);
            Assert.Equal(1, ((NavFirmwareUpdateSetup)updateBack.NavMessage).FirmwareUpdate);

            NavNMEAFormatter version = new NavNMEAFormatter(NavNMEAType.NMEAVersionSetup);
            ((NavNMEAVersionSetup)version.NavMessage).NmeaVersion = 1;
            NMEAParser.Encode(version);
            NavNMEAFormatter versionBack = (NavNMEAFormatter)NMEAParser.Decode(version.Sentence);
            Assert.Equal(1, ((NavNMEAVersionSetup)versionBack.NavMessage).NmeaVersion);
        }

        [Fact]
        public void MaskConfigurationsAreCreatedFromTypeAndId()
        {
            // A DOP mask command with default fields still encodes with the "$PNAWS,DOP," prefix.
            NavNMEAFormatter dop = new NavNMEAFormatter(NavNMEAType.SetDOPMaskConfiguration);
            NMEAParser.Encode(dop);
            Assert.StartsWith("$PNAWS,DOP,", dop.Sentence);
            // The enum member name SetElevationMaskConfiguratio is used exactly as it is declared.
            Assert.IsType<NavSetElevationMaskConfiguration>(new NavNMEAFormatter(NavNMEAType.SetElevationMaskConfiguratio).NavMessage);
            Assert.IsType<NavSetCNOMaskConfiguration>(new NavNMEAFormatter(NavNMEAType.SetCNOMaskConfiguration).NavMessage);

            // The string constructor takes the sentence head and the three-letter command word and
            // selects the NavMessage class from that word.
            Assert.IsType<NavSetElevationMaskConfiguration>(new NavNMEAFormatter("$PNAWS", "ELE").NavMessage);
            Assert.IsType<NavSetCNOMaskConfiguration>(new NavNMEAFormatter("$PNAWS", "CNO").NavMessage);
            Assert.IsType<NavSetDOPMaskConfiguration>(new NavNMEAFormatter("$PNAWS", "DOP").NavMessage);
            Assert.IsType<NavSetNavigationMaskConfiguration>(new NavNMEAFormatter("$PNAWS", "NAV").NavMessage);
        }
    }

    /// <summary>
    /// The expected binary frames come from Frame and Payload below rather than from the parser, so
    /// the parser's output is compared against encoding done separately here.
    /// </summary>
    public class BinaryParserTests
    {
        // E0 E2, length (version + payload), version, payload, checksum, F0 F3. The checksum adds
        // the payload as little-endian 16-bit words (an odd last byte alone) and folds the carry.
        private static byte[] Frame(byte[] payload)
        {
            // Worked case: payload { 0x8A, 0x03 } is one word, 0x038A. The checksum is then
            // 0x038A, written as 8A 03.
            uint sum = 0;
            for (int i = 0; i < payload.Length; i += 2)
            {
                sum += (uint)(payload[i] | (i + 1 < payload.Length ? payload[i + 1] << 8 : 0));
            }
            // One fold adds the carry back in: a sum of 0x10005 becomes 0x0005 + 0x0001 = 0x0006.
            ushort checkSum = (ushort)((ushort)sum + (ushort)(sum >> 16));
            // The length counts the version byte plus the payload, so a 2-byte payload gives 3. It
            // is written low byte first, as 03 00.
            int length = payload.Length + 1;
            return new byte[] { 0xE0, 0xE2, (byte)length, (byte)(length >> 8), 1 }.Concat(payload)
                .Concat(new byte[] { (byte)checkSum, (byte)(checkSum >> 8), 0xF0, 0xF3 }).ToArray();
        }

        /// <summary>
        /// Builds a payload of the message ID byte followed by whatever the callback writes.
        /// BinaryWriter writes multi-byte values little-endian and float and double in IEEE form.
        /// </summary>
        private static byte[] Payload(byte id, Action<BinaryWriter> write)
        {
            MemoryStream stream = new MemoryStream();
            BinaryWriter writer = new BinaryWriter(stream);
            writer.Write(id);
            write(writer);
            return stream.ToArray();
        }

        [Fact]
        public void DecodesPositionSatelliteAndAcknowledgementFrames()
        {
            // The writes follow the field order and widths that PositionInformation decodes. The
            // asserted values pin where each field lands: week 2100, the third ushort 125 as HDOP,
            // byte 7 as satellites in fix, time 12:34:56, 11.5 E, 48.25 N, altitude 545 and speed
            // 36.5.
            byte[] position = Frame(Payload(MessageIDs.PosInfo, w =>
            {
                w.Write((ushort)2100); w.Write(345600u);
                w.Write(1.0); w.Write(2.0); w.Write(3.0);
                w.Write(0f); w.Write(0f); w.Write(0f); w.Write(0f); w.Write(0f);
                w.Write((ushort)300); w.Write((ushort)250); w.Write((ushort)125); w.Write((ushort)200); w.Write((ushort)100);
                w.Write((byte)7); w.Write((ushort)2024); w.Write((byte)5); w.Write((byte)6);
                w.Write((byte)12); w.Write((byte)34); w.Write(56f);
                w.Write(11.5); w.Write((byte)'E'); w.Write(48.25); w.Write((byte)'N');
                w.Write(545f); w.Write((byte)3); w.Write(90f); w.Write(36.5f);
            }));
            // Decode picks the result class from the message ID byte; the cast checks that this
            // frame maps to PositionInformation.
            PositionInformation pos = (PositionInformation)BinaryParser.Decode(position);
            // A frame cut short before its type byte.
            Assert.Null(BinaryParser.Decode(position.Take(5).ToArray()));
            Assert.True(pos.IsValid());
            Assert.Equal(2100, pos._gpsWeek);
            Assert.Equal(new object[] { (byte)12, (byte)34, 56f }, new object[] { pos._hourOfUTCTime, pos._minuteOfUTCTime, pos._secondOfUTCTime });
            Assert.Equal(48.25, pos._latitude);
            Assert.Equal(11.5, pos._longitude);
            Assert.Equal("NE", (char)pos._NSIndicator + "" + (char)pos._EWIndicator);
            Assert.Equal(545f, pos._altitude);
            Assert.Equal(125, pos._HDOP);
            Assert.Equal(7, pos._svInFix);
            Assert.Equal(36.5f, pos._speedOverGround);

            // The satellite payload is week, time of week and a count of 2, followed by one
            // fixed-size record per PRN; the second record, PRN 17, is checked at index 1.
            byte[] satellites = Frame(Payload(MessageIDs.SatelliteInfo, w =>
            {
                w.Write((ushort)2100); w.Write(345600u); w.Write((byte)2);
                foreach (byte prn in new byte[] { 3, 17 })
                {
                    w.Write(prn); w.Write((byte)1); w.Write((byte)1); w.Write((byte)0); w.Write((byte)45);
                    w.Write((ushort)270); w.Write((byte)40); w.Write(-500); w.Write(0u); w.Write(0); w.Write((short)0);
                }
            }));
            SatelliteInformation sat = (SatelliteInformation)BinaryParser.Decode(satellites);
            Assert.True(sat.IsValid());
            Assert.Equal(2, sat.numberOfSV);
            Assert.Equal(17, sat.svInfoDetailArray[1].FRN);
            Assert.Equal(270, sat.svInfoDetailArray[1].Azimuth);
            Assert.Equal(40, sat.svInfoDetailArray[1].CNO);
            Assert.Equal(-500, sat.svInfoDetailArray[1].Doppler);

            // The acknowledgement payload is its own ID, the acknowledged command's ID and a
            // status byte.
            byte[] ack = Frame(new byte[] { MessageIDs.CommandAcknowledgement, MessageIDs.ResetConfiguration, 0 });
            BinaryFormatterBase ackInfo = (BinaryFormatterBase)BinaryParser.Decode(ack);
            Assert.IsType<CommandAcknowledgementInformation>(ackInfo);
            Assert.True(ackInfo.IsValid());
            // Payload() begins with the message ID, so index 1 is the acknowledged command.
            Assert.Equal(MessageIDs.ResetConfiguration, ackInfo.Payload()[1]);
            // Byte 6 is the acknowledged command ID, after E0 E2, two length bytes, the version
            // and the message ID. Changing it without updating the checksum must make IsValid
            // false while Decode still returns a formatter.
            ack[6]++;
            Assert.False(((BinaryFormatterBase)BinaryParser.Decode(ack)).IsValid());
        }

        [Fact]
        public void EncodesCommandsThatDecodeBack()
        {
            ResetConfiguration reset = new ResetConfiguration();
            reset.ResetMode = 3;
            // For mode 3 the encoder's bytes must equal Frame's: E0 E2 03 00 01, then the ID, 03,
            // the checksum and F0 F3.
            Assert.Equal(Frame(new byte[] { MessageIDs.ResetConfiguration, 3 }), BinaryParser.Encode(reset));

            SetDebugLevel debug = new SetDebugLevel();
            debug.DebugMode = 2;
            debug.DebugLevel = 5;
            // The encoded debug command must decode back to the same class.
            Assert.IsType<SetDebugLevel>(BinaryParser.Decode(BinaryParser.Encode(debug)));
        }

        [Fact]
        public void UploadsCarryTheSavedFile()
        {
            string data = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Data");
            // Files: 6 bytes skipped, then the header and the satellite records as the upload sends them.
            byte[] almanacFile = File.ReadAllBytes(Path.Combine(data, "almanac.bin"));
            // The expected frame is the upload ID followed by the file contents after their first
            // 6 bytes, framed by Frame.
            byte[] almanac = BinaryParser.Encode(UploadAlmanac.CreateFromFile(Path.Combine(data, "almanac.bin")));
            Assert.Equal(Frame(new byte[] { MessageIDs.UploadAlmanac }.Concat(almanacFile.Skip(6)).ToArray()), almanac);

            byte[] ephemerisFile = File.ReadAllBytes(Path.Combine(data, "ephemeris.bin"));
            byte[] ephemeris = BinaryParser.Encode(UploadEphemeris.CreateFromFile(Path.Combine(data, "ephemeris.bin")));
            Assert.Equal(Frame(new byte[] { MessageIDs.UploadEphemeris }.Concat(ephemerisFile.Skip(6)).ToArray()), ephemeris);
        }
    }
}
