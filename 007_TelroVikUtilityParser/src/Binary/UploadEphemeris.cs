/*
 * Loads ephemeris data from a file and serializes it as an upload command with type byte 131. For
 * each satellite the file holds three subframe blocks. Each block is read into an SFWordData (a
 * PRN plus nine 3-byte words), and the three blocks are grouped in an SFWordData1_3. Encode writes
 * the header and then every group in list order, subframes 1 to 3, after the type byte.
 */
using System;
using System.Collections.Generic;
using System.IO;

namespace TelroVik.Utility.Parser.Binary
{
	/// <summary>
	/// One subframe block: a PRN and words 2 to 10, three bytes each, stored at row i-2 and column
	/// j-1. Rows are created on their first write.
	/// </summary>
	public class SFWordData
	{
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

		public void SetWordValue(int i, int j, byte value)
		{
			if (i < 2 || i > 10)
			{
				throw new ArgumentOutOfRangeException("i must from 3 to 10");
			}
			if (j < 1 || j > 3)
			{
				throw new ArgumentOutOfRangeException("j must from 1 to 3");
			}
			if (this.wordi_j[i - 2] == null)
			{
				this.wordi_j[i - 2] = new byte[3];
			}
			this.wordi_j[i - 2][j - 1] = value;
		}

		/// <summary>
		/// A zero-based row from 0 to 8 maps to words 2 to 10. Rows that were never set are null.
		/// </summary>
		public byte[] this[int index]
		{
			get
			{
				return this.wordi_j[index];
			}
		}

		private byte prn;
		private byte[][] wordi_j = new byte[9][];
	}

	/// <summary>
	/// Groups the three subframe blocks of one satellite. CreateFromFile replaces the three default
	/// instances with ones it has filled from the file.
	/// </summary>
	internal class SFWordData1_3
	{
		public SFWordData sfWordData1 = new SFWordData();
		public SFWordData sfWordData2 = new SFWordData();
		public SFWordData sfWordData3 = new SFWordData();
	}

	public class UploadEphemeris : BinaryFormatterBase
	{
		private byte packetID;
		private byte endFlag;
		private byte numberOfSV;
		private List<SFWordData1_3> sfWordData1_3List = new List<SFWordData1_3>();

		public UploadEphemeris()
		{
			base._payload = new byte[] { 131 };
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

		public byte NumberOfSV
		{
			set
			{
				this.numberOfSV = value;
			}
		}

		public static UploadEphemeris CreateFromFile(string file)
		{
			if (!File.Exists(file))
			{
				throw new FileNotFoundException(file + "not found");
			}
			UploadEphemeris result;
			using (FileStream fileStream = new FileStream(file, FileMode.Open, FileAccess.Read))
			{
				UploadEphemeris fileHeader = new UploadEphemeris();
				// Bytes 0 to 5 are skipped. The header is packet ID, end flag and satellite count,
				// with no week number, unlike the almanac file.
				fileStream.Seek(6L, SeekOrigin.Begin);
				fileHeader.PacketID = (byte)fileStream.ReadByte();
				fileHeader.EndFlag = (byte)fileStream.ReadByte();
				byte count = (byte)fileStream.ReadByte();
				fileHeader.NumberOfSV = count;
				// Each satellite takes 84 bytes: three blocks, each one PRN plus 27 word bytes.
				// With 2 satellites the file needs 6 + 3 + 168 = 177 bytes. Missing bytes come
				// back as 255 from the byte cast of ReadByte's -1.
				for (int i = 0; i < (int)count; i++)
				{
					SFWordData1_3 wordDataSet = new SFWordData1_3();
					SFWordData sfworddata = new SFWordData();
					sfworddata.PRN = (byte)fileStream.ReadByte();
					for (ushort word = 0; word < 9; word += 1)
					{
						for (ushort j = 0; j < 3; j += 1)
						{
							sfworddata.SetWordValue((ushort)(word + 2), j + 1, (byte)fileStream.ReadByte());
						}
					}
					wordDataSet.sfWordData1 = sfworddata;
					SFWordData sfworddata2 = new SFWordData();
					sfworddata2.PRN = (byte)fileStream.ReadByte();
					for (ushort word2 = 0; word2 < 9; word2 += 1)
					{
						for (ushort k = 0; k < 3; k += 1)
						{
							sfworddata2.SetWordValue((ushort)(word2 + 2), k + 1, (byte)fileStream.ReadByte());
						}
					}
					wordDataSet.sfWordData2 = sfworddata2;
					SFWordData sfworddata3 = new SFWordData();
					sfworddata3.PRN = (byte)fileStream.ReadByte();
					for (ushort word3 = 0; word3 < 9; word3 += 1)
					{
						for (ushort l = 0; l < 3; l += 1)
						{
							sfworddata3.SetWordValue((ushort)(word3 + 2), l + 1, (byte)fileStream.ReadByte());
						}
					}
					wordDataSet.sfWordData3 = sfworddata3;
					fileHeader.sfWordData1_3List.Add(wordDataSet);
				}
				result = fileHeader;
			}
			return result;
		}

		/// <summary>
		/// The size is computed from numberOfSV and does not depend on the list length. For 1
		/// satellite this is 1 + 3 + 3*28 = 88 bytes.
		/// </summary>
		public override void Encode()
		{
			int index = base._payload.Length;
			int size = base._payload.Length + (int)this.numberOfSV * (1 + 9 * 3) * 3 + 3;
			this.ResizePayload(size);
			base._payload[index++] = this.packetID;
			base._payload[index++] = this.endFlag;
			base._payload[index++] = this.numberOfSV;
			// There is no size guard here. The loop writes every group in the list, 84 bytes each,
			// and reads all nine rows of every block. So the list length is expected to match
			// numberOfSV and all rows to be filled, as CreateFromFile leaves them.
			foreach (SFWordData1_3 wordDataSet in this.sfWordData1_3List)
			{
				base._payload[index++] = wordDataSet.sfWordData1.PRN;
				for (int i = 0; i < 9; i++)
				{
					byte[] words = wordDataSet.sfWordData1[i];
					foreach (byte b in words)
					{
						base._payload[index++] = b;
					}
				}
				base._payload[index++] = wordDataSet.sfWordData2.PRN;
				for (int j = 0; j < 9; j++)
				{
					byte[] words2 = wordDataSet.sfWordData2[j];
					foreach (byte b2 in words2)
					{
						base._payload[index++] = b2;
					}
				}
				base._payload[index++] = wordDataSet.sfWordData3.PRN;
				for (int k = 0; k < 9; k++)
				{
					byte[] words3 = wordDataSet.sfWordData3[k];
					foreach (byte b3 in words3)
					{
						base._payload[index++] = b3;
					}
				}
			}
			base.Encode();
		}

	}
}
