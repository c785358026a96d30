/*
 * Loads almanac data from a file and serializes it as an upload command with type byte 130.
 * CreateFromFile reads a header and then, for each satellite, a PRN byte plus an 8-by-3 block of
 * word bytes kept in a WordData. Encode writes the same header and blocks back after the type
 * byte. The satellite count from the header drives both the read loop and the size of the payload.
 */
using System;
using System.Collections.Generic;
using System.IO;

namespace TelroVik.Utility.Parser.Binary
{
	/// <summary>
	/// Holds one satellite's PRN and words 3 to 10, each three bytes long, stored at row i-3 and
	/// column j-1. Each row is allocated on its first write.
	/// </summary>
	internal class WordData
	{
		private byte prn;

		private byte[][] wordi_j = new byte[8][];

		public byte PRN
		{
			get
			{
				return this.prn;
			}
			set
			{
				this.prn = value;
			}
		}

		public void SetWordValue(ushort i, ushort j, byte value)
		{
			if (i < 3 || i > 10)
			{
				throw new ArgumentOutOfRangeException("i must from 3 to 10");
			}
			if (j < 1 || j > 3)
			{
				throw new ArgumentOutOfRangeException("j must from 1 to 3");
			}
			if (this.wordi_j[(int)(i - 3)] == null)
			{
				this.wordi_j[(int)(i - 3)] = new byte[3];
			}
			this.wordi_j[(int)(i - 3)][(int)(j - 1)] = value;
		}

		/// <summary>
		/// Takes a zero-based row from 0 to 7, matching words 3 to 10. A row that was never written
		/// is null.
		/// </summary>
		public byte[] this[int index]
		{
			get
			{
				return this.wordi_j[index];
			}
		}
	}

	public class UploadAlmanac : BinaryFormatterBase
	{
		private byte packetID;
		private byte endFlag;
		private byte almanacWeekNumber;
		private byte numberOfSV;
		private List<WordData> wordList = new List<WordData>();

		public UploadAlmanac()
		{
			base._payload = new byte[] { 130 };
		}

		public byte PacketID
		{
			set
			{
				this.packetID = value;
			}
		}

		public byte EndFlag
		{
			set
			{
				this.endFlag = value;
			}
		}

		public byte AlmanacWeekNumber
		{
			set
			{
				this.almanacWeekNumber = value;
			}
		}

		public byte NumberOfSV
		{
			set
			{
				this.numberOfSV = value;
			}
		}

		public static UploadAlmanac CreateFromFile(string file)
		{
			if (!File.Exists(file))
			{
				throw new FileNotFoundException(file + "not found");
			}
			UploadAlmanac result;
			using (FileStream fileStream = new FileStream(file, FileMode.Open, FileAccess.Read))
			{
				UploadAlmanac fileHeader = new UploadAlmanac();
				// The first six bytes of the file are skipped. The header starts at offset 6 with
				// packet ID, end flag, week number and satellite count.
				fileStream.Seek(6L, SeekOrigin.Begin);
				fileHeader.PacketID = (byte)fileStream.ReadByte();
				fileHeader.EndFlag = (byte)fileStream.ReadByte();
				fileHeader.AlmanacWeekNumber = (byte)fileStream.ReadByte();
				// ReadByte returns -1 past the end of the file, and the byte cast turns that into
				// 255, so a short file yields 255s rather than an error.
				byte count = (byte)fileStream.ReadByte();
				fileHeader.NumberOfSV = count;
				// Each satellite takes 25 bytes: one PRN followed by 24 word bytes, read word by
				// word with three bytes each.
				for (int i = 0; i < (int)count; i++)
				{
					WordData worddata = new WordData();
					worddata.PRN = (byte)fileStream.ReadByte();
					for (ushort word = 0; word < 8; word += 1)
					{
						for (ushort j = 0; j < 3; j += 1)
						{
							worddata.SetWordValue((ushort)(word + 3), (ushort)(j + 1), (byte)fileStream.ReadByte());
						}
					}
					fileHeader.wordList.Add(worddata);
				}
				result = fileHeader;
			}
			return result;
		}

		/// <summary>
		/// The size is computed from numberOfSV, not from wordList.Count. With 2 satellites this is
		/// 1 + 4 + 2*25 = 55 bytes.
		/// </summary>
		public override void Encode()
		{
			int index = base._payload.Length;
			int size = base._payload.Length + (int)(this.numberOfSV * (1 + 8 * 3) + 4);
			this.ResizePayload(size);
			base._payload[index++] = this.packetID;
			base._payload[index++] = this.endFlag;
			base._payload[index++] = this.almanacWeekNumber;
			base._payload[index++] = this.numberOfSV;
			foreach (WordData worddata in this.wordList)
			{
				base._payload[index++] = worddata.PRN;
				for (int i = 0; i < 8; i++)
				{
					byte[] words = worddata[i];
					foreach (byte value in words)
					{
						base._payload[index++] = value;
						// These checks stop writing once the computed size is reached. A word list
						// longer than numberOfSV is therefore cut off instead of running past the
						// payload.
						if (index >= size)
						{
							break;
						}
					}
					if (index >= size)
					{
						break;
					}
				}
				if (index >= size)
				{
					break;
				}
			}
			base.Encode();
		}

	}
}
