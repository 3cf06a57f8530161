// Starts the MsReport analysis server stand-in on 127.0.0.1 (port from the first argument, 5055
// without one) and serves until stopped.
using MsReportAnalysisServer;

var port = args.Length > 0 ? int.Parse(args[0]) : 5055;
using var server = new AnalysisServer(port);
server.Start();
Console.WriteLine($"MsReport analysis server stand-in listening on {server.Address}");
await Task.Delay(Timeout.Infinite);
