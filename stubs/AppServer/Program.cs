// Starts the stand-in application server: mono AppServer.exe <port> <user> <password>
using System;
using System.Threading;

namespace AppServer
{
    class Program
    {
        static void Main(string[] args)
        {
            AppServerService.Open(int.Parse(args[0]), args[1], args[2]);
            Console.WriteLine("Escuchando en net.tcp://localhost:" + args[0] + "/KAcSprocWCF");
            Thread.Sleep(Timeout.Infinite);
        }
    }
}
