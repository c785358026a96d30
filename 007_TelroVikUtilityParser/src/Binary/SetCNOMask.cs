/*
 * Command formatter with type byte 134 carrying three mask bytes that are not range-checked.
 * Encode appends them after the type byte in acquisition, tracking, navigation order, so the
 * payload is 4 bytes. Masks that are never set are sent as 0.
 */
namespace TelroVik.Utility.Parser.Binary
{
	public class SetCNOMask : BinaryFormatterBase
	{
		private byte acquisitionCNO;

		private byte trackingCNO;

		private byte navigationCNO;

		public SetCNOMask()
		{
			base._payload = new byte[] { 134 };
		}

		public byte AcquisitionCNO
		{
			set
			{
				this.acquisitionCNO = value;
			}
		}

		public byte TrackingCNO
		{
			set
			{
				this.trackingCNO = value;
			}
		}

		public byte NavigationCNO
		{
			set
			{
				this.navigationCNO = value;
			}
		}

		public override void Encode()
		{
			int index = base._payload.Length;
			int size = base._payload.Length + 3;
			this.ResizePayload(size);
			base._payload[index++] = this.acquisitionCNO;
			base._payload[index++] = this.trackingCNO;
			base._payload[index++] = this.navigationCNO;
			base.Encode();
		}

	}
}
