/*
 * Exposes the decoded payload, message ID byte first, as the same array that Payload returns.
 */
namespace TelroVik.Utility.Parser.Binary
{
    public class OtherDebuggingDataInformation:BinaryFormatterBase
    {
        public override void Decode()
        {
            base.Decode();

        }

        public byte[] DebugData
        {
            get { return _payload; }
        }
    }
}
