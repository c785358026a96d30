/*
 * Lists the one-byte message IDs of the Binary namespace as public constants, in three groups:
 * output IDs, query IDs and command IDs.
 */
namespace TelroVik.Utility.Parser.Binary
{
    public static class MessageIDs
    {
        #region The output messages ID definition
        /// <summary>
        /// Output IDs run from 0x00 to 0x08 and then jump to 0x0E and 0x0F for the acknowledge
        /// pair, so 0x09 to 0x0D have no name here.
        /// </summary>
        public const byte PosInfo = 0x00;
        public const byte CurAmanac = 0x01;
        public const byte CurEphemeris = 0x02;
        public const byte ReceiverFWVersion = 0x03;
        public const byte DebuggingDataInfo = 0x04;
        public const byte SatelliteInfo = 0x05;
        public const byte SerialPortSetup = 0x06;
        public const byte OtherDebugInfo = 0x07;
        public const byte DebuggingInformation = 0x08;
        public const byte CommandAcknowledgement = 0x0E;
        public const byte CommandNAcknowledgement = 0x0F;
        #endregion
        #region Input messages ID definition
        /// <summary>
        /// Each query ID is 0x10 above the output ID it names. For example, QueryFirmwareVersion
        /// 0x13 is ReceiverFWVersion 0x03 plus 0x10. The pattern holds for all eight query IDs,
        /// although QueryEphemerisData (0x12) is listed last. DebuggingInformation 0x08 has no
        /// matching 0x18.
        /// </summary>
        public const byte QueryPositionRelatedData = 0x10;
        public const byte QueryAlmanacData = 0x11;
        public const byte QueryFirmwareVersion = 0x13;
        public const byte QueryDebuggingInformation = 0x14;
        public const byte QuerySatelliteInformation = 0x15;
        public const byte QuerySerialPortSetup = 0x16;
        public const byte QueryOtherDebuggingInformation = 0x17;
        public const byte QueryEphemerisData = 0x12;

        /// <summary>
        /// Command IDs run from 0x80 to 0x8C with no gaps, so every one has the high bit set and
        /// none overlaps the query or output ranges.
        /// </summary>
        public const byte SerialPortParameters = 0x80;
        public const byte SwitchToNMEAProtocol = 0x81;
        public const byte UploadAlmanac = 0x82;
        public const byte UploadEphemeris = 0x83;
        public const byte DOPMaskControl = 0x84;
        public const byte SetElevationMask = 0x85;
        public const byte SetCN0Mask = 0x86;
        public const byte SetNavigationMode = 0x87;
        public const byte PowerManagement = 0x88;
        public const byte FirmwareUpdate = 0x89;
        public const byte ResetConfiguration = 0x8A;
        public const byte SetBinaryMessageOutputRate = 0x8B;
        public const byte SetDebugLevel = 0x8C;
        #endregion
    }
}
