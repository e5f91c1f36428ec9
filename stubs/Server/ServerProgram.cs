// Stand-in for the game server's executable: `--port N` (default 9050), `--password P`, `--name N`; Ctrl+C stops it.
using System;
using System.Threading;

public static class ServerProgram
{
    public static int Main(string[] args)
    {
        GameServer server = new GameServer();
        int port = ServerBrowser.DefaultPort;
        for (int i = 0; i + 1 < args.Length; i += 2)
        {
            switch (args[i])
            {
                case "--port":
                    port = int.Parse(args[i + 1]);
                    break;
                case "--password":
                    server.password = args[i + 1];
                    break;
                case "--name":
                    server.name = args[i + 1];
                    break;
                default:
                    Console.Error.WriteLine("Unknown option " + args[i]);
                    return 2;
            }
        }
        if (!server.Start(port))
        {
            Console.Error.WriteLine("Cannot listen on 127.0.0.1:" + port);
            return 1;
        }
        Console.WriteLine("Game server \"" + server.name + "\" on 127.0.0.1:" + server.Port + ", Ctrl+C stops it");
        ManualResetEventSlim stop = new ManualResetEventSlim();
        Console.CancelKeyPress += (sender, e) =>
        {
            e.Cancel = true;
            stop.Set();
        };
        while (!stop.Wait(5))
        {
            server.Poll();
        }
        server.Stop();
        Console.WriteLine("Stopped");
        return 0;
    }
}
