/*
 * Command formatter with type byte 133 followed by the tracking mask and then the navigation mask,
 * giving a 3-byte payload. Neither value is range-checked, and both default to 0.
 */
namespace TelroVik.Utility.Parser.Binary
{
	public class SetElevationMask : BinaryFormatterBase
	{
		private byte trackingMask;

		private byte navigationMask;

		public SetElevationMask()
		{
			base._payload = new byte[] { 133 };
		}

		public byte TrackingMask
		{
			set
			{
				this.trackingMask = value;
			}
		}

		public byte NavigationMask
		{
			set
			{
				this.navigationMask = value;
			}
		}

		public override void Encode()
		{
			int index = base._payload.Length;
			int size = base._payload.Length + 1 + 1;
			this.ResizePayload(size);
			base._payload[index++] = this.trackingMask;
			base._payload[index++] = this.navigationMask;
			base.Encode();
		}

	}
}
