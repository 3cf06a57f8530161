// Starts the MsReport analysis server stand-in, which also takes error reports, on 127.0.0.1 (port
// from the first argument, 5055 without one; reports kept in the folder of the second argument,
// error-reports without one) and serves until stopped.
using MsReportAnalysisServer;

var port = args.Length > 0 ? int.Parse(args[0]) : 5055;
using var server = new AnalysisServer(port);
if (args.Length > 1)
    server.ErrorReportFolder = Path.GetFullPath(args[1]);
server.Start();
Console.WriteLine($"MsReport analysis server stand-in listening on {server.Address}");
Console.WriteLine($"Error reports ({server.Address}proteomics/api/ErrorReport) are kept in {server.ErrorReportFolder}");
await Task.Delay(Timeout.Infinite);
