/*
 * Command formatter with type byte 137 and one mode byte. The setter accepts any value, and Encode
 * appends it after the type byte before calling the base Encode.
 */
namespace TelroVik.Utility.Parser.Binary
{
	public class FirmwareUpdate : BinaryFormatterBase
	{
		private byte firmwareUpdateMode;

		public FirmwareUpdate()
		{
			base._payload = new byte[] { 137 };
		}

		public byte FirmWareUpdateMode
		{
			set
			{
				this.firmwareUpdateMode = value;
			}
		}

		public override void Encode()
		{
			int index = base._payload.Length;
			int size = base._payload.Length + 1;
			this.ResizePayload(size);
			base._payload[index++] = this.firmwareUpdateMode;
			base.Encode();
		}

	}
}
