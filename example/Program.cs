using System;
using CoreLib;
using Seldevel.Controller;
using Seldevel.Settings;
using Seldevel.Settings.Server;
using WebInterface;

/// <summary>
/// Does the host program's part: starts the web back end over the host's stand-in, on the port
/// given as the argument, and stops it on Enter.
/// </summary>
class Program
{
    static void Main(string[] args)
    {
        int port = args.Length > 0 ? int.Parse(args[0]) : 5000;
        ServerConnection connection = new ServerConnection(new WindowHelper(), new WindowHelper());
        SettingStorage storage = new SettingStorage(new WebServerSettings { Port = port, Authenticate = false });

        WebServerProcess.Start(connection, storage, () => { }, null, exception => Console.WriteLine(exception));

        Console.WriteLine("Press Enter to stop.");
        Console.ReadLine();
        WebServerProcess.Stop();
    }
}
