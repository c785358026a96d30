/*
 * Builds a command that sets five DOP mask values. The payload starts as the single type byte 132,
 * and each setter checks its value before storing it. Encode appends the five bytes in G, P, H, V,
 * T order after the type byte, giving a 6-byte payload, and then passes control to the base
 * Encode.
 */
using System;

namespace TelroVik.Utility.Parser.Binary
{
	public class DopMaskControl : BinaryFormatterBase
	{
		private byte gdop;
		private byte pdop;
		private byte hdop;
		private byte vdop;
		private byte tdop;

		public DopMaskControl()
		{
			base._payload = new byte[] { 132 };
		}

		public byte GDOP
		{
			set
			{
				// A byte can't be negative, so only values above 20 throw. Any mask that is never
				// set goes out as 0.
				if (value < 0 || value > 20)
				{
					throw new ArgumentOutOfRangeException();
				}
				this.gdop = value;
			}
		}

		public byte PDOP
		{
			set
			{
				if (value < 0 || value > 20)
				{
					throw new ArgumentOutOfRangeException();
				}
				this.pdop = value;
			}
		}

		public byte HDOP
		{
			set
			{
				if (value < 0 || value > 20)
				{
					throw new ArgumentOutOfRangeException();
				}
				this.hdop = value;
			}
		}

		public byte VDOP
		{
			set
			{
				if (value < 0 || value > 20)
				{
					throw new ArgumentOutOfRangeException();
				}
				this.vdop = value;
			}
		}

		public byte TDOP
		{
			set
			{
				if (value < 0 || value > 20)
				{
					throw new ArgumentOutOfRangeException();
				}
				this.tdop = value;
			}
		}

		public override void Encode()
		{
			int index = base._payload.Length;
			int size = base._payload.Length + 5;
			this.ResizePayload(size);
			base._payload[index++] = this.gdop;
			base._payload[index++] = this.pdop;
			base._payload[index++] = this.hdop;
			base._payload[index++] = this.vdop;
			base._payload[index++] = this.tdop;
			base.Encode();
		}

	}
}
