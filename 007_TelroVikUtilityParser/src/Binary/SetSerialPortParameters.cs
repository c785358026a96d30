/*
 * Builds a frame whose payload starts with 0x80. On Encode the payload gains the baud rate as four
 * bytes, plus one byte each for data bits, stop bits and parity, and then the base framing runs.
 */
using System;
using System.Text;

namespace TelroVik.Utility.Parser.Binary
{
      public class SetSerialPortParameters : BinaryFormatterBase
      {
            private uint baudrate;
            private byte dataBites;
            private byte stopBite;
            private byte parity;

            public SetSerialPortParameters()
            {
                  _payload = new byte[] { 0x80 };
            }

            public uint Baudrate
            {
                  set { baudrate = value; }
            }
            public byte DataBites
            {
                  set { dataBites = value; }
            }
            public byte StopBite
            {
                  set { stopBite = value; }
            }
            public byte Parity
            {
                  set { parity = value; }
            }

            /// <summary>
            /// Appends after whatever the payload already holds, so each call adds seven bytes.
            /// Example: a baud rate of 9600 on a little-endian machine adds 0x80 0x25 0x00 0x00,
            /// giving an 8-byte payload and a 17-byte frame. Values that were never set stay zero.
            /// </summary>
            public override void Encode()
            {
                  int _index = _payload.Length;
                  int newSize = _payload.Length + 4 + 3;
                  ResizePayload(newSize);
                  byte[] baudrateBytes = BitConverter.GetBytes(baudrate);
                  _payload[_index++] = baudrateBytes[0];
                  _payload[_index++] = baudrateBytes[1];
                  _payload[_index++] = baudrateBytes[2];
                  _payload[_index++] = baudrateBytes[3];

                  _payload[_index++] = this.dataBites;
                  _payload[_index++] = this.stopBite;
                  _payload[_index++] = this.parity;
                  base.Encode();
            }
      }
}
