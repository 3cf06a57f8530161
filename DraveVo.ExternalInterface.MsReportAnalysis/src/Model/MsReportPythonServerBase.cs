/*
 * Runs one analysis round trip against a remote server over HTTP. GetResultForInputAsync first
 * zips the serialized inputs together with every defined input file. It then checks, with a HEAD
 * request, that the address answers 200, and posts the zip. On success it extracts the design and
 * protein entries named in OutputFiles into the save folder. Address and CancellationToken are
 * shared by the probe and the post. Subclasses can override request building, querying, response
 * fetching and parsing.
 */
using log4net;
using DraveVo.Core.Utils;
using DraveVo.ExternalInterface.MsReportAnalysis.Helpers;
using DraveVo.ExternalInterface.MsReportAnalysis.Model.Input;
using System.Diagnostics;
using System.Net;

namespace DraveVo.ExternalInterface.MsReportAnalysis.Model
{
    internal abstract class MsReportPythonServerBase : IMsReportPythonServer
    {
        public ILog Log { get; }

        /// <summary>
        /// Chains through the address constructor to the private one, so the timeout and logger are
        /// set before the token is assigned.
        /// </summary>
        protected MsReportPythonServerBase(string address, CancellationToken cancellationToken) : this(address)
        {
            this.CancellationToken = cancellationToken;
        }

        protected MsReportPythonServerBase(string address) : this()
        {
            Address = address;
        }

        private MsReportPythonServerBase()
        {
            // Applies only to the zip post; the reachability probe uses its own 30-second client.
            Timeout = TimeSpan.FromMinutes(5);
            Log = LogManager.GetLogger(GetType());
        }

        public virtual MsReportPythonServerRequestObject ConstructRequestObject(MsReportInputs inputsObject)
        {
            var requiredSourceFiles = new List<string>();

            // Mutates the caller's object before serializing, so both the JSON and the file list
            // read below use forward slashes.
            inputsObject.ChangePathsToForwardSlash();

            // The whole inputs object, including metadata, output names and save location, becomes
            // indented UTF-8 JSON.
            var inputsAndMetaString = System.Text.Json.JsonSerializer.SerializeToUtf8Bytes(inputsObject, options: new System.Text.Json.JsonSerializerOptions()
            {
                WriteIndented = true,
            });

            inputsObject
                .InputFiles
                .GetDefinedFiles()
                .ForEach(requiredSourceFiles.Add);

            // ZipHelper.CreateZipFile receives the defined file paths and the JSON bytes, and its
            // output becomes the request body.
            return new MsReportPythonServerRequestObject(ZipHelper.CreateZipFile(requiredSourceFiles, inputsAndMetaString));
        }

        protected virtual async Task<(byte[] ZipBytes, HttpStatusCode StatusCode)> QueryServerAsync(string url,
            byte[] zipFileBytes)
        {
            // Creates a new client per call, using the configurable Timeout, and disposes it when
            // the method returns.
            using var client = new HttpClient { Timeout = this.Timeout };

            // Zip files use:
            using var content = new ByteArrayContent(zipFileBytes)
            {
                Headers = { ContentType = new System.Net.Http.Headers.MediaTypeHeaderValue("application/zip") }
            };

            Log.Debug($"Running script on {this.Address}, might take a while...");

            HttpResponseMessage response;

            try
            {
                // HttpClient reports its own timeout as a TaskCanceledException while the token is
                // not cancelled. The filter therefore logs only real timeouts; a cancellation by
                // the caller propagates without this log.
                response = await client.PostAsync(url, content, CancellationToken);
            }
            catch (TaskCanceledException) when (!CancellationToken.IsCancellationRequested)
            {
                Log.Error($"Could not get a response from server within the timeout limit ({this.Timeout.TotalSeconds} s)");
                throw;
            }

            // A failure status is only logged here. The body is still returned, so the caller can
            // read the server's error text.
            if (!response.IsSuccessStatusCode)
                Log.Error($"Web request responded with an error code: {response.StatusCode} :: {response.ReasonPhrase}");

            return (ZipBytes: await response.Content.ReadAsByteArrayAsync(CancellationToken), response.StatusCode);
        }

        public TimeSpan Timeout { get; set; }
        public CancellationToken CancellationToken { get; set; }

        protected virtual async Task<MsReportPythonServerResult?> GetResponseAsync(MsReportPythonServerRequestObject request)
        {
            var sw = Stopwatch.StartNew();

            {
                // Probes the address with HEAD before posting the zip. Any reply other than 200 OK
                // counts as unreachable.
                var httpRequest = new HttpRequestMessage(HttpMethod.Head, new Uri(Address, UriKind.Absolute));
                using var client = new HttpClient { Timeout = TimeSpan.FromSeconds(30) };
                try
                {
                    var response = await client.SendAsync(httpRequest, CancellationToken);

                    // Raised here so that the catch below logs the status code and wraps the
                    // error. The probe's own 30-second timeout is not caught here and propagates.
                    if (response.StatusCode != HttpStatusCode.OK)
                        throw new HttpRequestException("Nope.", null, response.StatusCode);

                    Log.Debug($"Site {Address} is reachable (responded in {sw.Elapsed.Format()})");
                }
                catch (HttpRequestException ex)
                {
                    // StatusCode is null when the failure was a connection error rather than a
                    // non-200 reply.
                    Log.Error($"Can't reach server {Address}. Error code: {ex.StatusCode}");
                    throw new Exception("fail", ex);
                }
            }

            byte[]? resultZipBytes;

            try
            {
                // Posts to the same address that the probe checked.
                var resultZipTask = QueryServerAsync(Address, request.ZipBytes);
                (resultZipBytes, var statusCode) = await resultZipTask;

                if (resultZipTask.Status != TaskStatus.RanToCompletion)
                    throw new Exception("Fail", resultZipTask.Exception);

                if (statusCode != HttpStatusCode.OK)
                {
                    // On a non-200 status, the body is decoded as UTF-8 error text; a null or
                    // empty body gives a fixed message instead. Returning null makes
                    // GetResultForInputAsync throw.
                    var errorMessageFromServer = (resultZipBytes?.Any() == true) ? System.Text.Encoding.UTF8.GetString(resultZipBytes) : "(no error provided)";

                    Log.Error("Python server responded with an error: " + errorMessageFromServer);
                    return null;
                }
            }
            catch (Exception)
            {
                // Logs which server failed, then rethrows the original exception unchanged.
                Log.Error("Error while talking to the python server @ " + Address);

                throw;
            }

            return new MsReportPythonServerResult()
            {
                ZipBytes = resultZipBytes,
            };
        }

        public string Address { get; set; }

        /// <summary>
        /// The order is fixed: build the request (which rewrites the input paths), fetch the
        /// response, then parse it. A null response becomes a generic exception.
        /// </summary>
        public async Task<MsReportAnalysisResult> GetResultForInputAsync(MsReportInputs inputObj)
        {
            var requestObject = ConstructRequestObject(inputObj);

            var serverResult = await this.GetResponseAsync(requestObject);

            if (serverResult == null)
                throw new Exception("Could not finish analysis.");

            return ParseResponse(serverResult, inputObj);
        }

        protected virtual MsReportAnalysisResult ParseResponse(MsReportPythonServerResult serverResult, MsReportInputs inputs)
        {
            // Every zip entry is read into memory. ToLocalPath then picks the entries named by
            // Design and Protein, queues them for writing and returns their local paths. Peptide
            // and Ion are not read, and ExtraFolder stays null.
            var files = ZipHelper.ReadZipFile(serverResult.ZipBytes).ToList();

            var outFiles = inputs.OutputFiles;

            var filesToWrite = new List<(string ZipPath, byte[] bytes, string LocalPath)>();

            var pathRoot = inputs.Hack_SaveLocation;
            var result = new MsReportAnalysisResult()
            {
                Design = ToLocalPath(outFiles.Design),
                Protein = ToLocalPath(outFiles.Protein),
            };

            // Reached only after both lookups succeed, so a missing entry throws before the folder
            // is created or any file is written. CreateDirectory does nothing if the folder
            // already exists.
            Directory.CreateDirectory(pathRoot);

            foreach (var (zipPath, byteArray, localPath) in filesToWrite)
            {
                // Overwrites any existing file at the same path.
                File.WriteAllBytes(localPath, byteArray);
            }

            return result;

            // Local function that captures files, pathRoot and filesToWrite. A blank name returns
            // null and queues nothing.
            string? ToLocalPath(string? path)
            {
                if (string.IsNullOrWhiteSpace(path))
                    return null;

                try
                {
                    // Single needs exactly one entry whose name matches exactly; a missing or
                    // duplicated entry throws, and the catch wraps it as an ArgumentException. For
                    // example, an entry named design.tsv with root out is written to
                    // out/design.tsv, using the platform's separator.
                    var target = files.Single(x => x.FileName == path);

                    var localPath = Path.Combine(pathRoot, target.FileName);

                    filesToWrite.Add((target.FileName, target.Bytes, localPath));

                    return localPath;
                }
                catch (Exception ex)
                {
                    Log.Error("Failed to get required file: " + path);

                    throw new ArgumentException("Failed to get required file: " + path, ex);
                }
            }
        }
    }
}
