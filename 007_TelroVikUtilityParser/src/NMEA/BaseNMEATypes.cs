/*
 * Declares the enums the NMEA formatters use to name message kinds, sentence types, modes and
 * statuses. NavNMEAType drives NavNMEAFormatter's enum constructor. QueryType and ResponserType
 * are the typed views of slot 1 in NavQuery and NavResponser. Every enum whose first member is
 * Unknown gives it the value 0, so a default-initialised field reads as Unknown.
 */
namespace TelroVik.Utility.Parser.NMEA
{
    /// <summary>
    /// Every member except Unknown has a case in NavNMEAFormatter's enum constructor, and Unknown
    /// creates no message there. The string IDs DEF and NAV have no member here, so their messages
    /// are only built from decoded text.
    /// </summary>
    public enum NavNMEAType
    {
        Unknown = 0,
        SetSerialPort = 1,
        ResetSimba = 2,
        RateControl = 3,
        DebugStatus = 4,
        TestModeSetup = 5,
        OnePPSSetup = 6,
        PowerManagementModeSetup = 7,
        FirmwareUpdateSetup = 8,
        NMEAVersionSetup = 9,
        SetDOPMaskConfiguration = 10,
        SetElevationMaskConfiguratio = 11,
        SetCNOMaskConfiguration = 12,
        ResponseStatus = 13,
        Query = 14,
        Response = 15
    }

    // RateControlReceiver types
    public enum RateCtrlType
    {
        /// <summary>
        /// The numbering matches QueryType for the seven sentence types, from GGA = 1 through ZDA =
        /// 7.
        /// </summary>
        Unknown = 0,
        GGA = 1,
        GLL = 2,
        GSA = 3,
        GSV = 4,
        RMC = 5,
        VTG = 6,
        ZDA = 7
    }

    public enum ProtocolType
    {
        Unknown = 0,
        NMEA = 1,
        Binary = 2,
    }

    public enum ResetType
    {
        Unknown = 0,
        HotStart = 1,
        WarmStart = 2,
        ColdStart = 3,
        ResetToFactory = 4,
    }

    /// <summary>
    /// This enum and the three status enums below start at a real value rather than Unknown, so a
    /// default-initialised value equals A here.
    /// </summary>
    public enum PSModeIndicatorType
    {
        A = 0,	// autonomous mode
        D = 1,  // differential mode
        E = 2,  // estimated dead reckoning mode
        M = 3,  // manual input mode
        S = 4,	// simulated mode
        N = 5,  // data not valid
    }

    public enum GLLStatus
    {
        A = 0,      // A: data valid
        V = 1       // V: data invalid
    }

    public enum RMCStatus
    {
        A = 0,
        N = 1,
    }

    public enum GSAModeType
    {
        M = 0,          // M: Manual, forced to operate in 2D or 3D 
        A = 1,          // A: Automatic, 3D/2D 
    }

    public enum ParityType
    {
        Unknown = 0,
        None = 1,
        Odd = 2,
        Event = 3,
    }

    /// <summary>
    /// NavQuery maps these members to and from the same three-letter text in slot 1. It also uses
    /// Unknown as its marker for a slot not yet read.
    /// </summary>
    public enum QueryType
    {
        Unknown = 0,
        GGA = 1,
        GLL = 2,
        GSA = 3,
        GSV = 4,
        RMC = 5,
        VTG = 6,
        ZDA = 7,
        FWV = 8,
    }

    /// <summary>
    /// NavResponser writes and reads NACK as the text NAK. The other two members use their own
    /// names as text.
    /// </summary>
    public enum ResponserType
    {
        Unknown = 0,
        ACK = 1,
        NACK = 2,
        FWV = 3,
    }
}
