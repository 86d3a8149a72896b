using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using KCoRencuBD;

namespace KCoRencuBD.Tests
{
    /// <summary>
    /// Runs the stand-in application server under mono on a free loopback port, and keeps the
    /// lines it prints for each call it receives.
    /// </summary>
    public class StandInServer : IDisposable
    {
        private Process process;
        private readonly List<string> lines = new List<string>();
        public readonly int Port;

        public StandInServer()
        {
            // Port 0 lets the system pick a free loopback port; the listener is stopped so the
            // child process can bind it.
            TcpListener listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            Port = ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();
            Start();
        }

        public string[] Lines
        {
            get { lock (lines) return lines.ToArray(); }
        }

        public void Start()
        {
            string bin = AppContext.BaseDirectory.TrimEnd('/');
            string configuration = Path.GetFileName(Path.GetDirectoryName(bin));
            // The tests' output folder, such as .../bin/Debug/<framework>, sits five levels below
            // the repository root, and the server is taken from the same configuration folder,
            // here Debug.
            string exe = Path.GetFullPath(Path.Combine(bin, "../../../../../stubs/KCoRencuServer/bin", configuration, "net48/KCoRencuServer.exe"));
            process = new Process { StartInfo = new ProcessStartInfo("mono", exe + " " + Port) { RedirectStandardOutput = true } };
            process.OutputDataReceived += (sender, e) => { if (e.Data != null) lock (lines) lines.Add(e.Data); };
            // Earlier starts also printed a Listening line, so only lines after this count end the
            // wait.
            int before = Lines.Length;
            process.Start();
            process.BeginOutputReadLine();
            for (int waited = 0; !Lines.Skip(before).Any(l => l.StartsWith("Listening")); waited += 100)
            {
                // The wait polls every 100 ms and gives up after about 30 seconds.
                if (waited > 30000) throw new TimeoutException("the stand-in server did not start");
                Thread.Sleep(100);
            }
        }

        public void Restart()
        {
            Dispose();
            Start();
        }

        /// <summary>A KCoRencu pointed at this server and logged in as a COM caller would.</summary>
        public KCoRencu Connect()
        {
            KCoRencu server = new KCoRencu();
            server.Set_Appserver("localhost:" + Port, "KCoRencuWCF");
            // The login result is ignored; a refused login shows up only in later calls.
            server.ProgramLogin(new object[] { "ana", "secret" }, out object dataOut, out string error);
            return server;
        }

        public void Dispose()
        {
            process.Kill();
            process.WaitForExit();
        }
    }
}
