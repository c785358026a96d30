/*
 * Command formatter with type byte 140 plus a mode byte and a level byte, written in that order
 * for a 3-byte payload.
 */
using System;

namespace TelroVik.Utility.Parser.Binary
{
	public class SetDebugLevel : BinaryFormatterBase
	{
		private byte debugMode;

		private byte debugLevel;

		public SetDebugLevel()
		{
			base._payload = new byte[] { 140 };
		}

		public byte DebugMode
		{
			set
			{
				// Only 0, 1 and 2 pass here. The level byte has no range check at all.
				if (value < 0 || value > 2)
				{
					throw new ArgumentOutOfRangeException();
				}
				this.debugMode = value;
			}
		}

		public byte DebugLevel
		{
			set
			{
				this.debugLevel = value;
			}
		}

		public override void Encode()
		{
			int index = base._payload.Length;
			int size = base._payload.Length + 2;
			this.ResizePayload(size);
			base._payload[index++] = this.debugMode;
			base._payload[index++] = this.debugLevel;
			base.Encode();
		}

	}
}
