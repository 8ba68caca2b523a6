// Start of the replacement of the Pelvevel server (stubs/PelvevelServer):
//   PelvevelServer.exe --port 8480 --data FILE
using System;
using System.Threading;
using System.Xml.Linq;

namespace PelvevelServer
{
    public static class Program
    {
        public static void Main(string[] args)
        {
            int port = 8480;
            string dataFile = "sample-data.xml";
            for (int i = 0; i + 1 < args.Length; i += 2)
            {
                if (args[i] == "--port") port = int.Parse(args[i + 1]);
                else if (args[i] == "--data") dataFile = args[i + 1];
            }
            PelvevelServer server = new PelvevelServer(XDocument.Load(dataFile));
            server.Start(port);
            Console.WriteLine("Pelvevel server replacement listening on " + server.Root + " with data from " + dataFile);
            Thread.Sleep(Timeout.Infinite);
        }
    }
}
