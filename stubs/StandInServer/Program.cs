// Stand-in for the launcher's content, store and sign-in servers: starts StandInServer from the command line; not the real servers.
using System;

internal static class Program
{
    public static int Main(string[] args)
    {
        string dataFolder = null;
        string certFile = null;
        int port = 8899;
        for (int i = 0; i + 1 < args.Length; i += 2)
        {
            switch (args[i])
            {
                case "--data": dataFolder = args[i + 1]; break;
                case "--port": port = int.Parse(args[i + 1]); break;
                case "--cert": certFile = args[i + 1]; break;
            }
        }
        if (dataFolder == null)
        {
            Console.Error.WriteLine("usage: StandInServer --data <folder> [--port N] [--cert <file>]");
            return 2;
        }

        StandInServer server = new StandInServer();
        int bound = server.Start(dataFolder, port, certFile);
        Console.WriteLine("listening on 127.0.0.1:" + bound);
        Console.In.ReadToEnd();
        server.Stop();
        return 0;
    }
}
