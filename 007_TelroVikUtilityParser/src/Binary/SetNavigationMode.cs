/*
 * Command formatter with type byte 135 and four parameter bytes: mode, static navigation flag,
 * speed limit and distance limit. Encode appends them in that order, for a 5-byte payload.
 */
using System;

namespace TelroVik.Utility.Parser.Binary
{
	public class SetNavigationMode : BinaryFormatterBase
	{
		private byte staticNavigationMode;
		private byte speedLimit;
		private byte distanceLimit;

		/// <summary>
		/// Starts at 3, the top of the 1 to 3 range that the setter allows, so Encode sends 3 when
		/// Mode is never set. The setter never accepts 0.
		/// </summary>
		private byte mode = 3;

		public SetNavigationMode()
		{
			base._payload = new byte[] { 135 };
		}

		public byte Mode
		{
			set
			{
				if (value < 1 || value > 3)
				{
					throw new ArgumentOutOfRangeException();
				}
				this.mode = value;
			}
		}

		public byte StaticNavigationMode
		{
			set
			{
				if (value != 0 && value != 1)
				{
					throw new ArgumentOutOfRangeException();
				}
				this.staticNavigationMode = value;
			}
		}

		public byte SpeedLimit
		{
			set
			{
				this.speedLimit = value;
			}
		}

		public byte DistanceLimit
		{
			set
			{
				this.distanceLimit = value;
			}
		}

		public override void Encode()
		{
			int index = base._payload.Length;
			int size = base._payload.Length + 4;
			this.ResizePayload(size);
			base._payload[index++] = this.mode;
			base._payload[index++] = this.staticNavigationMode;
			base._payload[index++] = this.speedLimit;
			base._payload[index++] = this.distanceLimit;
			base.Encode();
		}
	}
}
