/*
 * Updates device firmware over a serial port in two stages. Update first handshakes ('?' answered
 * by '!'), streams an embedded algorithm into SRAM at 0x400000 in 16-byte chunks, and sends the
 * execute command 'B'. It then runs a chain of flash commands: set base address, set code address,
 * erase, load the file in 512-byte blocks, and reset. Each flash command opens with a '$' exchange
 * in step3_command_begin, and each step runs only while the previous one returned 1. Progress goes
 * out through FirmwareUpdateProgressChanged: 0 at start, up to 20 during the SRAM load, and 50 to
 * 100 during the file load. code_addr is state shared across calls; it advances per block written.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.IO.Ports;
using System.IO;
using System.Threading;

namespace TelroVik.Utility.FirmwareUpdateEngine
{
    // 進度報告事件參數
    public class FirmwareUpdateProgressArgs : EventArgs
    {
        private int percent; // 進度百分比 
        public FirmwareUpdateProgressArgs(int percent) //建構弍初始 
        {
            this.percent = percent;
        }

        /// <summary>
        /// Firmware fills this from RaiseProgress; the value is an integer percentage, not a
        /// fraction.
        /// </summary>
        public int Percent
        {
            get { return percent; }
            set { percent = value; }
        }
    }

    // Firmware更新失敗例外
    public class UpdateFirmwareFailException : Exception
    {
        public UpdateFirmwareFailException()
        {
        }
    }
    
    public class Firmware
    {
        
        /// <summary>
        /// Both start at the same address. code_addr moves forward 512 per block written; each
        /// Update starts it again at base_addr.
        /// </summary>
        private uint base_addr = 0x900000;
        private uint code_addr = 0x900000;
        public event EventHandler<FirmwareUpdateProgressArgs> FirmwareUpdateProgressChanged;

        /// <summary>
        /// Update stores its baudrate argument here; the flash commands read the port's current
        /// BaudRate instead.
        /// </summary>
        private int baudrate = 0;
        SerialPort serialPort;
        /// <summary>
        /// Sets both the size of each file read and the step added to code_addr after a block is
        /// confirmed, so block size and address stride stay equal.
        /// </summary>
        private const int PROGRAM_BUFFER_SIZE = 512;   //The buffer size of the program memory
        private bool fullChipErase = true;

        /// <summary>
        /// Writes go straight to this port without opening it, so the caller must pass it open; a
        /// Write on a closed SerialPort throws out of Update.
        /// </summary>
        public Firmware(SerialPort serialPort)
        {
            this.serialPort = serialPort;
        }
        
        /// <summary>
        /// 更新Firmware
        /// </summary>
        /// <param name="flashFile">流程rom檔案路徑</param>
        /// <returns>更新成功否</returns>
        public bool Update(string flashFile, int baudrate)
        {
            this.baudrate = baudrate;
            // Resetting here lets one Firmware instance run Update more than once, each time
            // loading from 0x900000.
            code_addr = base_addr;
            this.RaiseProgress(0);
            //Based First Section:Download the ER7100 SRAM Algorithm...  1%~20%
            if (!UpdateSRAM()) return false; // 第一階段更新到sram
            return UpdateFlash(flashFile); // 第二階段更新到flash
        }

        /// <summary>
        /// 報告進度
        /// </summary>
        /// <param name="percent">百分比</param>
        private void RaiseProgress(int percent)
        {
            // Handlers run synchronously on the thread calling Update, so a slow handler delays
            // the serial exchange.
            if (FirmwareUpdateProgressChanged != null)
            {
                FirmwareUpdateProgressArgs args = new FirmwareUpdateProgressArgs(percent);
                FirmwareUpdateProgressChanged(this, args); // throw 進度事件
            }
        }

        /// <summary>
        /// 第一階段更新SRAM
        /// </summary>
        /// <returns>true--成功 false--失敗</returns>
        private bool UpdateSRAM() // step2
        {
            WriteByte(0x3F); // 0x3F = '?'
            int cnts = 100;
            char inbyte;
            do //Handshake 
            {                
                // ReadByte yields 0xFF on a timeout, which simply counts as one miss; the loop
                // allows up to 102 reads, since the post-decrement test passes for cnts 100 down
                // to 0.
                inbyte = (char)(ReadByte());                                
                Thread.Sleep(1); 
                if (inbyte == 0x21) break; // 0x21 = '!' # 如收到'!'回應裝置已準備好進行下載程序
            }
            while (cnts-- >= 0);
            if (inbyte != 0x21) return false; // no loader answered '!'

            uint programAddr = 0x400000; //Algorithm storage position in SRAM
            byte[] buffer = global::FirmwareUpdate.Properties.Resources.alg; // 讀出嵌入的ER7100 SRAM Algorithm

            //Based Second Section: Download the ER7100 SRAM Algorithm...            
            WriteByte(0x4D); // 0x4D = 'M'
            List<byte> list = new List<byte>();
            // BitConverter uses the machine's byte order, little-endian on common .NET hosts, so
            // the 'M' header is 8 bytes: 0x400000 as 00 00 40 00, then the int length.
            list.AddRange(BitConverter.GetBytes(programAddr));
            list.AddRange(BitConverter.GetBytes(buffer.Length));
            WriteBuffer(list.ToArray());
            Thread.Sleep(1);
            int p = 0;
            int tx = 0;
            int wlen = buffer.Length;
            // Example with a 40-byte image: chunks of 16, 16 and 8 bytes; the 8-byte chunk
            // triggers the break below.
            while (tx < buffer.Length)
            {
                // 至資料長度不足時，計算剩餘資料長度
                wlen = 16;
                if (buffer.Length - tx > 16)
                    wlen = 16;
                else
                    wlen = buffer.Length - tx;
                WriteBuffer(buffer, tx, wlen); // 寫入data          
                tx = tx + wlen;
                // A short final chunk ends the loop before RaiseProgress, so no progress is raised
                // for it; an image whose length is a multiple of 16 ends through the while test
                // instead.
                if (wlen < 16) break;
                // Maps the SRAM stage onto 0–20 percent: with 1000 bytes and tx=160,
                // 160*100/1000/5 = 3.
                p = tx * 100 / buffer.Length / 5; // 算%數           
                this.RaiseProgress(p); // 丟出進度
                Thread.Sleep(0); 
            }
            Thread.Sleep(100);
            //Based Two Section: Execute the apm7100 SRAM Algorithm func command...
            WriteByte(0x42); //#02 Execute 0x42 = 'B'
            // The execute command carries the same SRAM address the image was written to; success
            // is returned without waiting for any reply.
            WriteBuffer(BitConverter.GetBytes(programAddr));
            return true;
        }

        /// <summary>
        /// 第二階段更新FLASH
        /// </summary>
        /// <param name="file">rom檔案路徑</param>
        /// <returns>true--成功 false--失敗</returns>
        private bool UpdateFlash(string file)
        {
            // flag acts as a gate: once any step returns 0, every later step is skipped, so reset
            // is sent only after a complete load.
            int flag = 1;
            Thread.Sleep(1); //step3                              
            //set base addr
            if (flag == 0x01)
                flag = step3_baseaddr_command(); // 進到這裡 
            Thread.Sleep(1);
            //set code addr
            if (flag == 0x01)
                flag = step3_codeaddr_command();
            Thread.Sleep(1);
            //chip erase
            if (flag == 0x01)
                flag = step3_erase_command();
            Thread.Sleep(1);
            //code load
            if (flag == 0x01)
                flag = step3_codeload_command(file);
            //reset
            if (flag == 0x01)
                flag = step3_reset_command();// 更新完畢後重開                                             
            
            if (flag != 0x01)
                return false;
            else
                return true;

        }
      
        /// <summary>
        /// 第二階段更新command：Command begin 
        /// </summary>
        /// <returns>1--成功 0--失敗</returns>
        private int step3_command_begin()
        {
            // Gives true only if '$' is echoed within 100 reads; if the first read is already '$',
            // the loop body never runs.
            int returnInt;
            int tryCnts = 100; // 試100次
            //start the target handshake....            
            WriteByte(0x24);
            // $ = 0x24

            int answer = ReadByte();
            // 如果回應不為$
            while ((answer != 0x24) && (--tryCnts > 0)) 
            {
                Thread.Sleep(1);
                answer = ReadByte(); // 再讀一次直到100次
            }
            // tryCnts reaches 0 only when the 100th read is also not '$'; a '$' on that read
            // leaves tryCnts at 1 and succeeds.
            if (tryCnts > 0)
                returnInt = 1;
            else
                returnInt = 0;
            return returnInt;
        }

        /// <summary>
        /// 第二階段更新command：Command handshake
        /// </summary>
        /// <returns>1--成功 0--失敗</returns>
        private int step3_handshake_command()
        {
            int tryCnts = 100;
            char ans = (char)0x20;
            int returnInt;
            // Repeats the '?'/'!' handshake of UpdateSRAM, but only after a successful '$'
            // exchange.
            if (step3_command_begin() > 0)
            {
                //start the target handshake....                
                WriteByte(0x3F);

                while ((ans != 0x21) && (--tryCnts > 0))
                {
                    ans = (char)ReadByte();
                }                     
                if (tryCnts > 0)
                    returnInt = 1;
                else
                    returnInt = 0;
            }
            else returnInt = 0;
            return returnInt;
        }

        /// <summary>
        /// 第二階段更新command：Set base address
        /// </summary>
        /// <returns>1--成功 0--失敗</returns>
        private int step3_baseaddr_command()
        {
            int tryCnts = 100;
            char ans = (char)0x20; /* space */
            int returnInt;
            if (step3_command_begin() > 0)
            {
                WriteByte(0x42);
                // Sent in the machine's byte order: on a little-endian host, 0x900000 becomes 00
                // 00 90 00.
                WriteBuffer(BitConverter.GetBytes(base_addr)); // base_addr = 0x900000
                ans = (char)ReadByte();
                // The device echoes the command letter 'B'; up to 100 reads in all, counting the
                // one above.
                while ((ans != 'B') && (--tryCnts > 0))
                {
                    ans = (char)ReadByte();
                }
                if (tryCnts > 0)
                    returnInt = 1;
                else
                    returnInt = 0;
            }
            else returnInt = 0;
            return returnInt;
        }

        /// <summary>
        /// 第二階段更新command：Set code address
        /// </summary>
        /// <returns>1--成功 0--失敗</returns>
        private int step3_codeaddr_command()
        {          
            int tryCnts = 100;
            char ans = (char)0x20;
            int returnInt;
            if (step3_command_begin() > 0)
            {
                // Uses the current code_addr, so during code loading each call points the device
                // at the next 512-byte block.
                WriteByte(0x41);
                WriteBuffer(BitConverter.GetBytes(code_addr)); // code_addr = 0x900000
                ans = (char)ReadByte();
                while ((ans != 'A') && (--tryCnts > 0))
                {
                    ans = (char)ReadByte();
                }
                if (tryCnts > 0)
                    returnInt = 1;
                else
                    returnInt = 0;
            }
            else returnInt = 0;
            return returnInt;
        }

        /// <summary>
        /// 第二階段更新command：Erasing
        /// </summary>
        /// <returns>1--成功 0--失敗</returns>
        private int step3_erase_command()
        {
            // Allows far more reads than other commands (up to 2499), so how long the erase may
            // take scales with the port's ReadTimeout.
            int tryCnts2 = 2500;
            Byte ans=32; // 32 = ' '
            int returnInt;
            if (step3_command_begin() > 0)
            {
                WriteByte(0x45);

                while ((ans != 0x45) && (--tryCnts2 > 0))
                {                    
                    ans = ReadByte();
                } // ans 預期會等到0x45 = 'E'                
                if (tryCnts2 > 0) 
                    returnInt = 1;
                else
                    returnInt = 0;
            }
            else returnInt = 0;
            return returnInt;
        }

        /// <summary>
        /// 第二階段更新command：Reset
        /// </summary>
        /// <returns>1</returns>
        private int step3_reset_command()
        {
            int returnInt;
            if (step3_command_begin() > 0)
            {
                // No reply is read after 'D'; the result depends only on the '$' exchange.
                WriteByte(0x44); // 0x44 = 'D'
                returnInt = 1;
            }
            else returnInt = 0;
            return returnInt;
        }

        /// <summary>
        /// 第二階段更新command：Code loading
        /// </summary>
        /// <param name="file">rom 檔案路徑</param>
        /// <returns>1-- 成功 0--失敗</returns>
        private int step3_codeload_command(string file)
        {            
            int tryCnts = 100;
            char ans = (char)0x20;
            int returnInt=0;
            long totalbytes;
            int wb = 0;
            // The file is opened before any block is sent, so a missing file throws out of Update
            // after the SRAM stage and the first three flash steps.
            FileStream input = new FileStream(file, FileMode.Open, FileAccess.Read);
            totalbytes = input.Length; // 總共讀取的byter數            
            // An empty file skips the loop and leaves returnInt at 0, so the load counts as
            // failed.
            while (input.Position != totalbytes)
            {
                // A fresh array per block means a short final read is padded with zeros; all 512
                // bytes are still sent.
                byte[] buffer = new byte[PROGRAM_BUFFER_SIZE];
                int length = input.Read(buffer, 0, PROGRAM_BUFFER_SIZE);
                // Maps file position onto 50–100: with a 1300-byte file, the first block gives 50
                // + 51200/1300/2 = 50 + 39/2 = 69.
                this.RaiseProgress((int)(50 + input.Position * 100 / input.Length / 2));
                if (length > 0)
                {
                    // Sends the current code_addr before every block; a failed address set or
                    // begin ends the load as failed, as a failed write does.
                    returnInt = step3_codeaddr_command();
                    Thread.Sleep(1);
                    if (returnInt > 0 && step3_command_begin() > 0)
                    {

                        WriteByte(0x43); // C

                        Thread.Sleep(10);
                        // The full buffer is sent regardless of length; for a 1300-byte file the
                        // third block carries 276 file bytes and 236 zeros.
                        WriteBuffer(buffer);
                        Thread.Sleep(1);
                        tryCnts = 100;

                        ans = (char)ReadByte();
                        while ((ans != 'C') && (--tryCnts > 0))
                        {

                            ans = (char)ReadByte();
                        }
                        wb = wb + length;
                        if (tryCnts > 0)
                        {
                            // Advances only after the 'C' echo; for three blocks code_addr goes
                            // 0x900000, 0x900200, 0x900400, ending at 0x900600.
                            code_addr = (uint)(code_addr + PROGRAM_BUFFER_SIZE); // +=0x200 = 512
                            returnInt = 1;
                            Thread.Sleep(1);
                        }
                        else
                        {
                            returnInt = 0;
                            break;
                        }
                    }
                    else
                    {
                        returnInt = 0;
                        break;
                    }
                }
            }
            input.Close();
            return returnInt;
        }

        /// <summary>
        /// 第二階段更新command：Set baudrate
        /// </summary>
        /// <param name="br"></param>
        /// <returns>0--失敗 1--成功</returns>
        private int step3_baud_command(Int32 br)
        {
            //start the target handshake....            
            int returnInt;
            if (step3_command_begin() > 0)
            {
                // 'R' is followed by the new rate as 4 bytes; the port is then closed and reopened
                // at that rate after 50 ms, so the host switches speed only after the request is
                // sent.
                WriteByte(0x52);
                WriteBuffer(BitConverter.GetBytes(br));
                serialPort.Close();
                Thread.Sleep(50);
                serialPort.BaudRate = br;
                serialPort.Open();
                returnInt = 1;
            }
            else returnInt = 0;
            return returnInt;
        }

        private void WriteByte(byte b) { serialPort.Write(new byte[] { b }, 0, 1); }
        private void WriteBuffer(byte[] buffer) { serialPort.Write(buffer, 0, buffer.Length); }
        private void WriteBuffer(byte[] buffer, int start, int count) { serialPort.Write(buffer, start, count); }
        /// <summary>
        /// Any exception, including a read timeout, is swallowed and 0xFF is returned; every wait
        /// loop above treats that as one failed try.
        /// </summary>
        private byte ReadByte() {
            byte returnByte = 0xFF;
            try
            {
                returnByte = (byte)serialPort.ReadByte();
            }
            catch (Exception)
            {
               
            }
            return returnByte;
        }

        /// <summary>
        /// Returns the array even when Read delivers fewer than count bytes or throws; bytes not
        /// filled stay zero, so callers cannot tell a short read from zero data.
        /// </summary>
        private byte[] ReadBuffer(int count)
        {
            byte[] buffer = null;
            try
            {
                buffer = new byte[count];
                serialPort.Read(buffer, 0, count);
            }
            catch (Exception)
            {
            }
            return buffer;
        }        

    }
   
}
