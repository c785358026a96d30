namespace TelroVik.Utility.Send
{
    /// <summary>
    /// Send Sentence to Device.
    /// </summary>
    public abstract class SenderBase
    {
        /// <summary>
        /// Send a message formatter to device.
        /// </summary>
        /// <param name="type">Command type.</param>
        /// <param name="other">Other additional command.</param>
        public abstract void SendCommand(NavCommandType type, object other);
    }

    /// <summary>
    /// SerialPort Data Sender.
    /// </summary>
    public abstract class SerialPortDataSender : SenderBase
    {
        /// <summary>
        /// Send factory reset message.
        /// </summary>
        protected abstract void SendFactoryReset();
        /// <summary>
        /// Send cold start message.
        /// </summary>
        protected abstract void SendColdStart();
        /// <summary>
        /// Send warm start message.
        /// </summary>
        protected abstract void SendWarmStart();
        /// <summary>
        /// Send hot start message.
        /// </summary>
        protected abstract void SendHotStart();
        /// <summary>
        /// Switch to NMEA protocol.
        /// </summary>
        protected abstract void SendSwitchToNMEA();
        /// <summary>
        /// Switch to Binary protocol.
        /// </summary>
        protected abstract void SendSwitchToBinary();
        /// <summary>
        /// Send other formatter.
        /// </summary>
        /// <param name="formatter">Other message formatter.</param>
        protected abstract void SendOther(object formatter);
        /// <summary>
        /// Send Command.
        /// </summary>
        /// <param name="type">Command type.</param>
        /// <param name="other">Other additional command.</param>
        public override void SendCommand(NavCommandType type, object other)
        {
            // Unrecognised values fall through without a default branch, so nothing is sent and no
            // error is raised. The "other" argument is read only for NavCommandType.Other and is
            // ignored for every other command type.
            switch (type)
            {
                // Each case maps one-to-one to an abstract hook. Adding a NavCommandType member
                // needs a new case here, or that command is silently dropped.
                case NavCommandType.FactoryReset:
                    this.SendFactoryReset();
                    break;
                case NavCommandType.ColdStart:
                    this.SendColdStart();
                    break;
                case NavCommandType.WarmStart:
                    this.SendWarmStart();
                    break;
                case NavCommandType.HotStart:
                    this.SendHotStart();
                    break;
                case NavCommandType.SwitchToNMEA:
                    this.SendSwitchToNMEA();
                    break;
                case NavCommandType.SwitchToBinary:
                    this.SendSwitchToBinary();
                    break;
                case NavCommandType.Other:
                    this.SendOther(other);
                    break;
            }
        }
    }
}
