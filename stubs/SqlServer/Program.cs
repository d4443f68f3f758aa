// Part of the SQL Server stand-in: starts it with the settings in its .config file.
using System;
using System.Configuration;
using System.IO;
using System.Threading;

namespace SqlServerStandIn
{
    public static class Program
    {
        public static void Main()
        {
            string dataFile = ConfigurationManager.AppSettings["DataFile"];
            TdsServer server = new TdsServer(
                int.Parse(ConfigurationManager.AppSettings["Port"]),
                ConfigurationManager.AppSettings["UserName"],
                ConfigurationManager.AppSettings["Password"],
                Path.Combine(AppDomain.CurrentDomain.BaseDirectory, dataFile));
            server.Start();
            Console.WriteLine("SQL Server stand-in listening on 127.0.0.1," + server.Port + " (data file " + dataFile + ").");
            Thread.Sleep(Timeout.Infinite);
        }
    }
}
