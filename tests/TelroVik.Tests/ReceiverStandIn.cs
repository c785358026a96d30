/*
 * Starts a python3 process that loops a log file onto a pseudo-terminal linked at a temporary path
 * and saves the bytes it receives to a file. The constructor waits for the link and then sets
 * SerialPortIO's static port name and baud rate, so SerialPortIO.Open must follow construction.
 * Received polls the capture file, and Dispose closes the port before killing the process and
 * deleting the per-instance temporary directory.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Threading;
using TelroVik.Utility.IO;

namespace TelroVik.Tests
{
    /// <summary>
    /// Runs stubs/receiver/receiver.py (the receiver stand-in) on a pty for one test and points
    /// SerialPortIO at it. The test process needs ptyserial.so preloaded (see the test csproj).
    /// </summary>
    internal sealed class ReceiverStandIn : IDisposable
    {
        private readonly Process _process;
        private readonly string _dir;
        private readonly string _received;

        public ReceiverStandIn(string log, bool binary, string image = null)
        {
            string root = AppDomain.CurrentDomain.BaseDirectory;
            // Walks up from the test binaries through parent directories until it finds the
            // stubs/receiver folder.
            while (!Directory.Exists(Path.Combine(root, "stubs", "receiver")))
            {
                root = Path.GetDirectoryName(root.TrimEnd(Path.DirectorySeparatorChar));
            }
            _dir = Path.Combine(Path.GetTempPath(), "telrovik-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(_dir);
            string link = Path.Combine(_dir, "ttyGPS");
            _received = Path.Combine(_dir, "received.bin");
            string script = Path.Combine(root, "stubs", "receiver", "receiver.py");
            // --interval 0.02 is passed to the script; --binary and --image are added only when
            // requested.
            string args = string.Format("\"{0}\" \"{1}\" \"{2}\" \"{3}\" --interval 0.02{4}{5}",
                script, link, log, _received, binary ? " --binary" : "", image == null ? "" : " --image \"" + image + "\"");
            _process = Process.Start(new ProcessStartInfo("python3", args) { UseShellExecute = false });
            // Waits up to 5 s (100 × 50 ms) for the script to create the link.
            for (int i = 0; i < 100 && !File.Exists(link); i++)
            {
                Thread.Sleep(50);
            }
            SerialPortIO.PortName = link;
            SerialPortIO.BaudRate = 115200;
        }

        /// <summary>
        /// What the receiver got, once it holds at least count bytes (or after 5 s).
        /// </summary>
        public byte[] Received(int count)
        {
            for (int i = 0; i < 100; i++)
            {
                if (File.Exists(_received) && new FileInfo(_received).Length >= count)
                {
                    break;
                }
                Thread.Sleep(50);
            }
            // After about 5 s, this returns whatever has arrived, even if it is fewer than count
            // bytes, or an empty array if nothing has.
            return File.Exists(_received) ? File.ReadAllBytes(_received) : new byte[0];
        }

        public void Dispose()
        {
            // The port is closed before the process is killed, so the pty is not pulled out from
            // under an open port.
            SerialPortIO.Close();
            _process.Kill();
            _process.WaitForExit();
            Directory.Delete(_dir, true);
        }
    }
}
