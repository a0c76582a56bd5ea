/*
 * Starts the application server with mono as a child process on a loopback port chosen once. Stop,
 * Start and Restart keep the same address, so clients created earlier still point at it.
 */
using System;
using System.Diagnostics;
using System.Net;
using System.Net.Sockets;

namespace KNmCarnoBD.Tests
{
    /// <summary>Runs the stand-in application server as its own process on a free loopback port.</summary>
    public sealed class StandInServer : IDisposable
    {
        public readonly string Address;
        private Process process;

        public StandInServer()
        {
            // Port 0 makes the OS pick a free port. The listener is stopped right after so that
            // the server process can bind it.
            TcpListener listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            Address = "localhost:" + ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();
            Start();
        }

        public void Start()
        {
            string exe = System.IO.Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "AppServer.exe");
            process = Process.Start(new ProcessStartInfo("mono", "\"" + exe + "\" net.tcp://" + Address + "/KNmCarnoWCF") { UseShellExecute = false, RedirectStandardOutput = true });
            // Blocks until the server's first output line, which it prints after opening its host,
            // so callers connect only once it listens.
            process.StandardOutput.ReadLine();
        }

        public void Stop()
        {
            process.Kill();
            // Waiting for the exit ensures that the old process has ended before a following Start
            // reuses the address.
            process.WaitForExit();
        }

        public void Restart()
        {
            Stop();
            Start();
        }

        public KNmCarno Connect(string user = "ana", string password = "secreto")
        {
            KNmCarno server = new KNmCarno();
            server.Set_Appserver(Address, "KNmCarnoWCF");
            object dataOut;
            string error;
            // The login result is ignored, so a rejected login still yields a client, which a test
            // relies on with an empty password.
            server.ProgramLogin(new object[] { user, password }, out dataOut, out error);
            return server;
        }

        public void Dispose()
        {
            Stop();
        }
    }
}
