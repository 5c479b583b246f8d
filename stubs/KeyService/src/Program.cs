// Stand-in for the remote key-calculation service: console front of KeyService (see KeyService.cs).
// Usage: StandIns.KeyService [port] [supported descriptor id ...]; no ids: every descriptor is supported.
// Prints the base address for the app's key service settings.
using StandIns.Keys;

var port = args.Length > 0 ? int.Parse(args[0]) : 0;
using var service = new KeyService(args.Length > 1 ? args[1..].Select(uint.Parse) : null, port);
Console.WriteLine(service.BaseAddress);
using var stop = new ManualResetEventSlim();
Console.CancelKeyPress += (_, e) => { e.Cancel = true; stop.Set(); };
stop.Wait();
return 0;
