/*
 * Read-only pairing of a binary message ID with its output rate, both set once in the constructor
 * and exposed only through getters.
 */
namespace TelroVik.Utility.Parser.Binary
{
	internal class BinaryMessageOutputRate
	{
		private byte messageID;

		private byte outputRate;

		public BinaryMessageOutputRate(byte id, byte rate)
		{
			this.messageID = id;
			this.outputRate = rate;
		}

		public byte MessageID
		{
			get
			{
				return this.messageID;
			}
		}

		public byte OutputRate
		{
			get
			{
				return this.outputRate;
			}
		}

	}
}
