/*
 * Runs wcfClientService.ConnectWcf against DbCaptureServer.exe, started as a child process on a
 * free port, and with nothing listening. It also checks that license validation falls back to
 * demonstration mode.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.ServiceModel;
using DbCapCommon;
using Xunit;

namespace PatchProgram.Tests
{
    public class LibraryCallTests
    {
        /// <summary>
        /// Binding to port 0 lets the system choose a free port. The listener is stopped before
        /// returning, so the port is released for the server or for the connect attempt.
        /// </summary>
        private static int FreePort()
        {
            TcpListener listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            int port = ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();
            return port;
        }

        [Fact]
        public void ConnectWcfGetsTheServersVersionAndCloseEndsTheSession()
        {
            int port = FreePort();
            string server = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "DbCaptureServer.exe");
            // Under Mono the exe is run through the mono command, with its path as the first
            // argument.
            bool mono = Type.GetType("Mono.Runtime") != null;
            // The arguments are the port and 715, which the server returns as its version.
            ProcessStartInfo start = new ProcessStartInfo(mono ? "mono" : server, (mono ? "\"" + server + "\" " : "") + port + " 715")
            {
                UseShellExecute = false,
                RedirectStandardOutput = true
            };

            using (Process process = Process.Start(start))
            {
                try
                {
                    // The server prints this line only after host.Open, so reading it waits until
                    // the endpoint is listening.
                    Assert.StartsWith("DbCapture server listening", process.StandardOutput.ReadLine());

                    wcfClientService service = new wcfClientService();
                    object session = null, filesession = null;
                    int version = 0;
                    string error = "";

                    Assert.True(service.ConnectWcf("localhost", ref session, ref filesession, port, ref version, ref error), error);
                    Assert.Equal(715, version);
                    // A single channel is handed back for both the session and the file session.
                    Assert.Same(session, filesession);

                    service.Close();
                    // Close must close the session channel, not merely drop it.
                    Assert.Equal(CommunicationState.Closed, ((ICommunicationObject)session).State);
                }
                finally
                {
                    // The server sleeps forever, so it must be killed.
                    process.Kill();
                }
            }
        }

        [Fact]
        public void ConnectWcfWithNoServerFailsWithAMessageAndNoChannel()
        {
            wcfClientService service = new wcfClientService();
            // Both start non-null, so the nulls asserted below show that a failed connect clears
            // them.
            object session = "old", filesession = "old";
            int version = 0;
            string error = "";

            Assert.False(service.ConnectWcf("localhost", ref session, ref filesession, FreePort(), ref version, ref error));
            Assert.NotEmpty(error);
            Assert.Null(session);
            Assert.Null(filesession);
        }

        [Fact]
        public void LicenseValidationRunsInDemonstrationModeWithTheDefaultFlags()
        {
            // DemonstrationMode is static, so it is reset here so that the call must set it.
            LicenseHelper.DemonstrationMode = false;
            bool ocrenabled, autodepositenabled;

            Assert.Equal(LicenseHelper.DBK_UNLICENSED, LicenseHelper.LicenseValidation("PatchProgram", out ocrenabled, out autodepositenabled));
            Assert.True(LicenseHelper.DemonstrationMode);
            Assert.True(ocrenabled);
            Assert.False(autodepositenabled);
        }
    }
}
