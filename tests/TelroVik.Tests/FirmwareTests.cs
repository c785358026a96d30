using System;
using System.IO;
using System.IO.Ports;
using System.Linq;
using TelroVik.Utility.FirmwareUpdateEngine;
using TelroVik.Utility.IO;
using Xunit;

namespace TelroVik.Tests
{
    /// <summary>
    /// Firmware.Update on a serial port, against the loader of the receiver stand-in
    /// (stubs/receiver/loader.py), which writes what was flashed to a file.
    /// </summary>
    public class FirmwareTests
    {
        [Fact]
        public void Update_FlashesFileThroughLoader()
        {
            string dir = AppDomain.CurrentDomain.BaseDirectory;
            string file = Path.Combine(dir, "firmware.bin");
            string image = Path.Combine(dir, "flashed.bin");
            // 2600 bytes: six 512-byte blocks, the last one padded with zeros.
            byte[] data = new byte[2600];
            new Random(4).NextBytes(data);
            File.WriteAllBytes(file, data);
            File.Delete(image);
            using (new ReceiverStandIn(Path.Combine(dir, "Data", "play.nmea"), false, image))
            using (SerialPort port = new SerialPort(SerialPortIO.PortName, 115200) { ReadTimeout = 2000 })
            {
                port.Open();
                Firmware firmware = new Firmware(port);
                int percent = -1;
                firmware.FirmwareUpdateProgressChanged += (s, e) => percent = e.Percent;
                // The second Update on the same instance flashes at the base address again.
                for (int run = 0; run < 2; run++)
                {
                    // Drops the log that came before the update; the loader sends none.
                    port.DiscardInBuffer();
                    Assert.True(firmware.Update(file, 115200));
                    Assert.Equal(100, percent);
                    Assert.Equal(data.Concat(new byte[6 * 512 - 2600]), File.ReadAllBytes(image));
                }
            }
        }

        [Fact]
        public void Update_NobodyAnswers_ReturnsFalse()
        {
            // /dev/ptmx opens a fresh pty whose other end nobody opens, so no byte ever comes back.
            using (SerialPort port = new SerialPort("/dev/ptmx", 115200) { ReadTimeout = 1 })
            {
                port.Open();
                Assert.False(new Firmware(port).Update(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Data", "play.nmea"), 115200));
            }
        }
    }
}
