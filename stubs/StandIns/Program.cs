// Starts one of the stand-ins: the licence server, the Graph server, or the sign-in.
using System;
using System.Threading;

namespace StandIns
{
    public static class Program
    {
        public static int Main(string[] args)
        {
            string command = args.Length > 0 ? args[0] : "";
            if (command == "licence" && args.Length == 2)
            {
                using (var server = new LicenceServer(int.Parse(args[1])))
                {
                    Console.WriteLine("Licence server stand-in (always refuses) at " + server.Prefix);
                    Thread.Sleep(Timeout.Infinite);
                }
            }
            else if (command == "graph" && args.Length == 3)
            {
                using (var server = new GraphServer(int.Parse(args[1]), args[2]))
                {
                    Console.WriteLine("Graph stand-in at " + server.Prefix + ", mailbox in " + args[2]);
                    Console.WriteLine("Point the Graph client at it: GRAPH_BASE_URL=" + server.Prefix + "v1.0");
                    Thread.Sleep(Timeout.Infinite);
                }
            }
            else if (command == "signin" && (args.Length == 2 || args.Length == 3))
            {
                string user = SignIn.SignInAsync(args[1], args.Length == 3 ? args[2] : "").GetAwaiter().GetResult();
                Console.WriteLine("Signed in: " + user);
                return 0;
            }
            Console.Error.WriteLine("usage: StandIns.exe licence <port> | graph <port> <mailbox folder> | signin <user> [<password>]");
            return 2;
        }
    }
}
