namespace TelroVik.Utility.Send
{
    /// <summary>
    /// Navigation command type.
    /// </summary>
    public enum NavCommandType
    {
        /// <summary>
        /// Nndicate a factory reset will be sended out.
        /// </summary>
        FactoryReset,
        /// <summary>
        /// Indicate a cold start will be sended out.
        /// </summary>
        ColdStart,
        /// <summary>
        /// Indicate a warm start will be sended out.
        /// </summary>
        WarmStart,
        /// <summary>
        /// Indicate a hot start will be sended out.
        /// </summary>
        HotStart,
        /// <summary>
        /// Switch to NMEA protocol.
        /// </summary>
        SwitchToNMEA,
        /// <summary>
        /// Switch to binary protocol.
        /// </summary>
        SwitchToBinary,
        /// <summary>
        /// Other command.
        /// </summary>
        Other
    }
}
