// Stand-in for Microsoft SQL Server, which can't run here: not SQL Server itself.
// Usage: SqlServerStandIn PORT DBFILE [SCRIPT...]
using System;
using System.IO;
using System.Threading;

namespace SqlServerStandIn
{
    public static class Program
    {
        public static int Main(string[] args)
        {
            if (args.Length < 2)
            {
                Console.Error.WriteLine("usage: SqlServerStandIn PORT DBFILE [SCRIPT...]");
                return 2;
            }
            StandInServer server = new StandInServer(int.Parse(args[0]), args[1]);
            for (int i = 2; i < args.Length; i++) server.RunScript(File.ReadAllText(args[i]));
            server.Start();
            Console.WriteLine("SQL Server stand-in listening on 127.0.0.1," + server.Port + " (database " + args[1] + ")");
            Thread.Sleep(Timeout.Infinite);
            return 0;
        }
    }
}
