// Stand-in for the update repository: console front of UpdateServer (see UpdateServer.cs).
// Usage: StandIns.UpdateServer <folder> [port]; prints the base address for the app's update settings.
using StandIns.Update;

if (args.Length < 1)
{
    Console.Error.WriteLine("usage: StandIns.UpdateServer <folder> [port]");
    return 1;
}

using var server = new UpdateServer(args[0], args.Length > 1 ? int.Parse(args[1]) : 0);
Console.WriteLine(server.BaseAddress);
using var stop = new ManualResetEventSlim();
Console.CancelKeyPress += (_, e) => { e.Cancel = true; stop.Set(); };
stop.Wait();
return 0;
