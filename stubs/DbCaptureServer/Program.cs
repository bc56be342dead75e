// Stand-in for the DbCapture server, which can't be had here. It hosts the program's own
// DbCapCommon.IWCFClient contract at net.tcp://localhost:PORT/DbCaptureWCF, unsecured, so that
// wcfClientService.ConnectWcf has a server to talk to.
//
// Usage: DbCaptureServer PORT VERSION   (runs until it is stopped)
using System;
using System.ServiceModel;
using System.Threading;
using DbCapCommon;

namespace DbCaptureServer
{
    [ServiceBehavior(InstanceContextMode = InstanceContextMode.PerSession)]
    public class DbCaptureService : IWCFClient
    {
        public static int Version;

        public int wcfGetVersion()
        {
            return Version;
        }

        public int wcfSetupDatabase(bool queueupdate, bool createdatabase)
        {
            Console.WriteLine("wcfSetupDatabase queueupdate=" + queueupdate + " createdatabase=" + createdatabase);
            return 0;
        }

        /// <summary>
        /// Ends this session: its service instance is released once the call returns.
        /// </summary>
        public void wcfCloseSession()
        {
            Console.WriteLine("wcfCloseSession");
            OperationContext.Current.InstanceContext.ReleaseServiceInstance();
        }
    }

    public static class Program
    {
        public static int Main(string[] args)
        {
            int port;
            if (args.Length != 2 || !int.TryParse(args[0], out port) || !int.TryParse(args[1], out DbCaptureService.Version))
            {
                Console.Error.WriteLine("Usage: DbCaptureServer PORT VERSION");
                return 2;
            }

            NetTcpBinding binding = new NetTcpBinding();
            binding.Security.Mode = SecurityMode.None;
            ServiceHost host = new ServiceHost(typeof(DbCaptureService));
            host.AddServiceEndpoint(typeof(IWCFClient), binding, "net.tcp://localhost:" + port + "/DbCaptureWCF");
            host.Open();
            Console.WriteLine("DbCapture server listening on port " + port + ", version " + DbCaptureService.Version);

            Thread.Sleep(Timeout.Infinite);
            return 0;
        }
    }
}
