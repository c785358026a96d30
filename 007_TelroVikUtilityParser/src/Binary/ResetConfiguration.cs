/*
 * Command formatter with type byte 138 followed by one reset mode byte. The setter limits it to 0
 * through 3, and it defaults to 0 if never set.
 */
using System;

namespace TelroVik.Utility.Parser.Binary
{
	public class ResetConfiguration : BinaryFormatterBase
	{
		private byte resetMode;

		public ResetConfiguration()
		{
			base._payload = new byte[] { 138 };
		}

		public byte ResetMode
		{
			set
			{
				if (value < 0 || value > 3)
				{
					throw new ArgumentOutOfRangeException();
				}
				this.resetMode = value;
			}
		}

		public override void Encode()
		{
			int index = base._payload.Length;
			int size = base._payload.Length + 1;
			this.ResizePayload(size);
			base._payload[index++] = this.resetMode;
			base.Encode();
		}
	}
}
