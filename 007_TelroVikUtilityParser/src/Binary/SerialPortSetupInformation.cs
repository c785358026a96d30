/*
 * Decodes a 16-bit baud rate at offsets 6–7 and three single bytes at 8, 9 and 10 into private
 * fields; the frame needs at least 11 bytes.
 */
namespace TelroVik.Utility.Parser.Binary
{
    public class SerialPortSetupInformation:BinaryFormatterBase
    {
        private ushort baudrate;
        private byte databites;
        private byte stopbite;
        private byte parity;

        public override void Decode()
        {
            base.Decode();
            int index = _payloadStartPos + 1;
            baudrate = MakeUShort(_messageSentence[index++], _messageSentence[index++]);
            databites = _messageSentence[index++];
            stopbite = _messageSentence[index++];
            parity = _messageSentence[index++];
        }
    }
}
