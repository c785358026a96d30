/*
 * Command formatter with type byte 139 followed by a message ID and an output rate. Both come from
 * public fields that default to 0.
 */
namespace TelroVik.Utility.Parser.Binary
{
	public class SetBinaryMessageOutputRate : BinaryFormatterBase
	{
		public byte binaryMsgID;

		public byte outputRate;

		public SetBinaryMessageOutputRate()
		{
			base._payload = new byte[] { 139 };
		}

		public override void Encode()
		{
			int index = base._payload.Length;
			int size = base._payload.Length + 2;
			this.ResizePayload(size);
			base._payload[index++] = this.binaryMsgID;
			base._payload[index++] = this.outputRate;
			base.Encode();
		}

	}
}
