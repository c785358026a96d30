/*
 * Command formatter with type byte 129 and one switch mode byte, with any value allowed. The byte
 * is written right after the type byte, in a 2-byte payload.
 */
namespace TelroVik.Utility.Parser.Binary
{
	public class SwitchToNMEAProtocol : BinaryFormatterBase
	{
		private byte switchMode;

		public SwitchToNMEAProtocol()
		{
			base._payload = new byte[] { 129 };
		}

		public byte SwitchMode
		{
			set
			{
				this.switchMode = value;
			}
		}

		public override void Encode()
		{
			int startIndex = base._payload.Length;
			int size = base._payload.Length + 1;
			this.ResizePayload(size);
			base._payload[startIndex] = this.switchMode;
			base.Encode();
		}

	}
}
