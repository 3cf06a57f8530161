/*
 * Finds an R installation, runs its R.exe as a hidden child process with redirected input, output
 * and error, and logs each non-blank output or error line at debug level. The constructor only
 * prepares the process; StartProcess launches it, SendRawCommand writes to it, and WaitFinished
 * polls for its exit. When the given token is cancelled, the event handlers are detached and R
 * gets 100 milliseconds to exit before it is killed. Dispose detaches if that has not happened yet
 * and disposes the process unless it was killed.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Threading;
using Microsoft.Win32;

namespace DraveVo.REngine.Windows
{
    public class REngine : IDisposable
    {
        private readonly log4net.ILog log = log4net.LogManager.GetLogger(typeof(REngine));
        private readonly Process process;
        private bool killed;
        private bool runningProcess;
        private bool cleaned;
        /// <summary>
        /// True only when an R.exe was found; when false no process is created, so SendRawCommand
        /// and WaitFinished cannot be used.
        /// </summary>
        public bool IsValid;
        private readonly CancellationTokenRegistration cancellationTokenReg;


        public REngine(CancellationToken cancellationToken)
        {
            CancellationToken = cancellationToken;

            // Candidates are tried in this order, and each non-null directory is turned into
            // directory\bin\R.exe; the first that exists as a file wins, so an InstallPath of
            // C:\Tools\R is checked as C:\Tools\R\bin\R.exe.
            FileName = new[]
            {
                // FWIW, under .Net Core, running in Local User's Context, InstallPath-entry exists in both registry entries :/
                GetRegistryValue(@"HKEY_CURRENT_USER\Software\R-core\R"),
                GetRegistryValue(@"HKEY_LOCAL_MACHINE\SOFTWARE\R-core\R64"),
                GetRegistryValue(@"HKEY_LOCAL_MACHINE\SOFTWARE\R-core\R"),
                GetFilePath(@"C:\Program Files\R"),
                GetFilePath(@"C:\Program Files (x86)\R"),
                GetFilePath(@"D:\programs_local\R"),
            }.Select(GetFullPath).Where(a => a != null).FirstOrDefault();

            IsValid = FileName != null;

            if (IsValid)
            {
                log.Info($"Using '{FileName}'");
                // --no-save keeps R from saving its workspace when it exits.
                process = new Process { EnableRaisingEvents = true };
                process.StartInfo = new ProcessStartInfo
                {
                    FileName = FileName,
                    Arguments = "--no-save",
                    UseShellExecute = false,
                    CreateNoWindow = true,
                    RedirectStandardInput = true,
                    RedirectStandardOutput = true,
                    RedirectStandardError = true
                };

                process.OutputDataReceived += Process_DataReceived;
                process.ErrorDataReceived += Process_DataReceived;

                // A cancellation before StartProcess has no effect, because CancelProcess returns
                // while runningProcess is false.
                cancellationTokenReg = cancellationToken.Register(() => CancelProcess());
            }
        }

        public string FileName { get; }

        public void StartProcess()
        {
            // runningProcess is reset only in Dispose, so a second call on the same instance does
            // not start R again.
            if (IsValid && !runningProcess)
            {
                runningProcess = true;
                process.Start();
                // Asynchronous reads can begin only after Start; they raise Process_DataReceived
                // once per line.
                process.BeginOutputReadLine();
                process.BeginErrorReadLine();
            }
        }

        private void CancelProcess(int maxDelayMilliseconds = 100)
        {
            // Nothing to cancel
            if (!runningProcess || process.HasExited)
                return;

            // Detach from process events.
            DetachProcess();

            // Give it some time to exit.
            process.WaitForExit(maxDelayMilliseconds);

            // maxDelayMilliseconds is enough time.
            if (process.HasExited)
                return;

            // We timed out. Kill the process.
            process.Kill();

            // the process has been killed.
            killed = true;
        }

        /// <summary>
        /// Disposing the registration first keeps a later cancellation from calling CancelProcess
        /// again, and cleaned stops Dispose from detaching a second time.
        /// </summary>
        private void DetachProcess()
        {
            cancellationTokenReg.Dispose();

            process.ErrorDataReceived -= Process_DataReceived;
            process.OutputDataReceived -= Process_DataReceived;

            process.CancelErrorRead();
            process.CancelOutputRead();

            cleaned = true;
        }

        public CancellationToken CancellationToken { get; set; }

        private void Process_DataReceived(object sender, DataReceivedEventArgs e)
        {
            // Data is null when a stream closes, and blank lines are dropped too.
            if (!string.IsNullOrWhiteSpace(e.Data))
            {
                log.Debug(e.Data);
            }
        }

        private string GetFullPath(string path)
        {
            if (path != null)
            {
                path = Path.Combine(path, "bin", "R.exe");
                if (File.Exists(path))
                {
                    return path;
                }
            }

            return null;
        }

        public void SendRawCommand(string command)
        {
            // Flushing sends the line to R at once; standard input exists only after StartProcess
            // has run.
            process.StandardInput.WriteLine(command);
            process.StandardInput.Flush();
        }

        public void Dispose()
        {
            if (process == null)
                return;

            if (!cleaned)
                DetachProcess();

            // A killed process is left undisposed.
            if (!killed)
                process.Dispose();

            runningProcess = false;
        }

        private static string GetRegistryValue(string key)
        {
            // Gives null when the key is missing or InstallPath is not a string.
            return Registry.GetValue(key, "InstallPath", null) as string;
        }

        private static string GetFilePath(string directory)
        {
            if (!Directory.Exists(directory))
            {
                return null;
            }

            // Takes the last subdirectory returned, and null when the folder is missing or has
            // none.
            return Directory.GetDirectories(directory).LastOrDefault();
        }

        /// <summary>
        /// Returns true if R has already exited or exits within checkFrequencyMilliseconds, so
        /// callers can call it in a loop.
        /// </summary>
        public bool WaitFinished(int checkFrequencyMilliseconds)
        {
            if (process.HasExited)
                return true;

            process.WaitForExit(checkFrequencyMilliseconds);

            return process.HasExited;
        }
    }
}
