/*
 * Wraps HTTP calls to the app's JSON service. Each call builds a new HttpClient with JSON,
 * language, user-agent and credential headers, sends the request, and lets CheckResponse judge the
 * status. A 401 makes the caller refresh the token through AppGlobal, set the new bearer token and
 * send once more; a 505 signs out a logged-in user or throws when there is none, a 403 signs out,
 * and other non-success codes throw. Bodies go through Json.NET and each call is timed with a
 * Serilog operation that logs sizes, while Upload and Download stream files through the file
 * service and report progress computed by CalculateProgress.
 */
using System;
using System.IO;
using System.Net;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using Acr.DeviceInfo;
using Mellatra.Core.Infrastructure;
using Mellatra.Core.IO;
using Mellatra.Core.Models;
using Mellatra.Employees.Api.Client;
using Newtonsoft.Json;
using Serilog;
using SerilogMetrics;
using SerilogTimings.Extensions;

namespace Mellatra.Core.Services.Impl
{
    public class HttpServiceImpl : IHttpService
    {
        private readonly IFileService fileService;
        private readonly IDeviceInfo deviceInfo;
        protected ILogger _log;
                
        /// <summary>
        /// Download writes the meter summary at most once per this many seconds.
        /// </summary>
        const int METER_LOG_INTERVAL = 15; // seconds		
        const string METER_TEMPLATE = "{MeterName} xfer = {CounterValue} KBs, avg rate {MeanRate:0.0#}, 1m={OneMinuteRate:0.0#}, 5m={FiveMinuteRate:0.0#}";

        /// <summary>
        /// Built on first use and cached, with a fixed ClazzName so all requests log under one
        /// name.
        /// </summary>
        protected ILogger Log
        {
            get
            {
                if (_log == null)
                    _log = Serilog.Log.ForContext("ClazzName", "HttpService");
                return _log;
            }
        }

        public HttpServiceImpl(IFileService fileService, IDeviceInfo deviceInfo)
        {
            this.fileService = fileService;
            this.deviceInfo = deviceInfo;
        }

       
        /// <summary>
        /// routeArgs are applied with string.Format, so "users/{0}" with 42 becomes "users/42".
        /// Returns the raw body text.
        /// </summary>
        public async Task<string> Get(string path, params object[] routeArgs)
        {
            if (!routeArgs.IsEmpty())
                path = string.Format(path, routeArgs);

            var url = GetUrl(path);
            using (var op = Log.BeginOperation("HTTP GET {Url}", url))
            {
                using (var client = CreateRequest())
                {
                    var response = await client.GetAsync(url).ConfigureAwait(false);
                    // True only for a 401; other handled statuses either throw or sign the user
                    // out and return false.
                    var isTokenRefreshed = CheckResponse(response);
                    if (isTokenRefreshed)
                    {
                        await UpdateToken().ConfigureAwait(false);
                        // Replaces whatever Authorization header CreateRequest set, so a client
                        // that started with Basic credentials retries with the bearer token.
                        client.DefaultRequestHeaders.Authorization =
                            new AuthenticationHeaderValue("Bearer", AppGlobal.User.AccessToken);
                        response = await client.GetAsync(url).ConfigureAwait(false);
                    }
                    // Checks the final response, which after a refresh is the retry; CheckResponse
                    // is not run on that retry.
                    response.EnsureSuccessStatusCode();
                    var r = await response.Content.ReadAsStringAsync();
                    // The size is the string's character count divided by 1024, not its byte
                    // count.
                    op.CompleteWithMessage("size {RecvSize:0.0}KB", r.Length/1024d);
                    return r;
                }
            }
        }

        /// <summary>
        /// Unlike the string version, the final status is not checked here: ProcessResult
        /// deserializes whatever body the last response carried.
        /// </summary>
        public async Task<TResult> Get<TResult>(string path, params object[] routeArgs)
        {
            if (!routeArgs.IsEmpty())
                path = string.Format(path, routeArgs);

            var url = GetUrl(path);
            using (var op = Log.BeginOperation("HTTP GET {Url}", url))
            {
                using (var client = CreateRequest())
                {
                    var response = await client.GetAsync(url).ConfigureAwait(false);
                    var isTokenRefreshed = CheckResponse(response);
                    if (isTokenRefreshed)
                    {
                        // Waits synchronously for the token refresh instead of awaiting it as the
                        // other methods do.
                        UpdateToken().Wait();
                        client.DefaultRequestHeaders.Authorization =
                            new AuthenticationHeaderValue("Bearer", AppGlobal.User.AccessToken);
                        response = await client.GetAsync(url).ConfigureAwait(false);
                    }

                    return await ProcessResult<TResult>(response, op);
                }
            }
        }
       
        /// <summary>
        /// args is serialized to JSON once, and the same content object is sent again on a token
        /// retry.
        /// </summary>
        public async Task<TResult> Post<TResult>(string path, object args)
        {
            var url = GetUrl(path);
            var json = JsonConvert.SerializeObject(args);

            Log.Debug("InPost");
            using (var op = Log.BeginOperation("HTTP POST {Url} ssize {SendSize:0.0}KB", url, json.Length / 1024d))
            {
                using (var client = CreateRequest())
                {
                    var content = JsonToStringContent(json);
                    var response = await client.PostAsync(url, content).ConfigureAwait(false);
                    Log.Debug("Fetching Response - {0}", response);
                    var isTokenRefreshed = CheckResponse(response);
                    if (isTokenRefreshed)
                    {
                        UpdateToken().Wait();                        
                        client.DefaultRequestHeaders.Authorization =
                            new AuthenticationHeaderValue("Bearer", AppGlobal.User.AccessToken);
                        response = await client.PostAsync(url, content).ConfigureAwait(false);
                        Log.Debug("Fetching After TokenRefreshResponse - {0}", response);
                    }

                    return await ProcessResult<TResult>(response, op).ConfigureAwait(false);
                }
            }
        }

        /// <summary>
        /// The token is passed to both sends but not to the token refresh between them.
        /// </summary>
        public async Task<TResult> Post<TResult>(string path, object args, CancellationToken cancelToken)
        {
            var url = GetUrl(path);
            var json = JsonConvert.SerializeObject(args);
            using (var op = Log.BeginOperation("HTTP POST {Url} ssize {SendSize:0.0}KB", url, json.Length / 1024d))
            {
                using (var client = CreateRequest())
                {
                    var content = JsonToStringContent(json);
                    var response = await client.PostAsync(url, content, cancelToken).ConfigureAwait(false);
                    var isTokenRefreshed = CheckResponse(response);
                    if (isTokenRefreshed)
                    {
                        await UpdateToken().ConfigureAwait(false);
                        client.DefaultRequestHeaders.Authorization =
                            new AuthenticationHeaderValue("Bearer", AppGlobal.User.AccessToken);
                        response = await client.PostAsync(url, content, cancelToken).ConfigureAwait(false);
                    }

                    return await ProcessResult<TResult>(response, op).ConfigureAwait(false);
                }
            }
        }

        public async Task<TResult> Put<TResult>(string path, object args)
        {
            var url = GetUrl(path);
            var json = JsonConvert.SerializeObject(args);

            // The send size is computed the same way as in Post.
            using (var op = Log.BeginOperation("HTTP PUT {Url} ssize {SendSize:0:0}KB", url, json.Length / 1024d))
            {
                using (var client = CreateRequest())
                {
                    var content = JsonToStringContent(json);
                    var response = await client.PutAsync(url, content).ConfigureAwait(false);
                    var isTokenRefreshed = CheckResponse(response);
                    if (isTokenRefreshed)
                    {
                        await UpdateToken().ConfigureAwait(false);
                        client.DefaultRequestHeaders.Authorization =
                            new AuthenticationHeaderValue("Bearer", AppGlobal.User.AccessToken);

                        response = await client.PutAsync(url, content).ConfigureAwait(false);
                    }

                    return await ProcessResult<TResult>(response, op).ConfigureAwait(false);
                }
            }
        }

        /// <summary>
        /// The route is used as given; no format arguments are applied.
        /// </summary>
        public async Task<TResult> Delete<TResult>(string route)
        {
            var url = GetUrl(route);
            using (var op = Log.BeginOperation("HTTP DELETE {Url}", url))
            {
                using (var client = CreateRequest())
                {
                    var response = await client.DeleteAsync(url).ConfigureAwait(false);
                    var isTokenRefreshed = CheckResponse(response);
                    if (isTokenRefreshed)
                    {
                        await UpdateToken().ConfigureAwait(false);
                        client.DefaultRequestHeaders.Authorization =
                            new AuthenticationHeaderValue("Bearer", AppGlobal.User.AccessToken);

                        response = await client.DeleteAsync(url).ConfigureAwait(false);
                    }

                    return await ProcessResult<TResult>(response, op);
                }
            }
        }

        public async Task<TResult> Sync<TResult>(string path, object args)
        {
            var url = GetUrl(path);
            // args is placed between double quotes so the body is a JSON string: an args value of
            // abc becomes "abc". A null args sends an empty body.
            var passString = args == null ? string.Empty : string.Format("\"{0}\"", args);

            using (var op = Log.BeginOperation("HTTP POST {Url} ssize {SendSize:0.0}KB", url, passString.Length / 1024d))
            {
                using (var client = CreateRequest())
                {
                    var content = new StringContent(passString, Encoding.UTF8, "application/json");
                    var response = await client.PostAsync(url, content).ConfigureAwait(false);
                    var isTokenRefreshed = CheckResponse(response);
                    if (isTokenRefreshed)
                    {
                        await UpdateToken().ConfigureAwait(false);
                        client.DefaultRequestHeaders.Authorization =
                            new AuthenticationHeaderValue("Bearer", AppGlobal.User.AccessToken);
                        response = await client.PostAsync(url, content).ConfigureAwait(false);
                    }

                    var responseResult = await ProcessResult<TResult>(response, op).ConfigureAwait(false);
                    return responseResult;
                }
            }
        }

        /// <summary>
        /// Uploads a file as multipart form data and reports progress while the file is read.
        /// </summary>
        public async Task<TResult> Upload<TResult>(string route, 
            string fileName, 
            Action<HttpFileProgressArgs> progressAction,
            CancellationToken cancelToken)
        {
            string url = GetUrl(route);

            // FileInfo is used only for the logged name and size and takes fileName as given,
            // while the stream is opened through the file service's path mapping.
            FileInfo fileInfo = new FileInfo(fileName);

            using (var op = Log.BeginOperation("HTTP FileUpload {Url} name {FileName} ssize {FileSize:0.0}KB",
                url, fileInfo.Name, fileInfo.Length / 1024d))
            {
                using (HttpClient client = CreateRequest())
                {
                    var progress = new HttpFileProgressArgs() { StartTimeUtc = DateTime.UtcNow };

                    using (var fs = new ProgressStream(fileService.OpenFileStream(fileName)))
                    {
                        if (progressAction != null)
                        {
                            // Each read adds the bytes moved to the running total and reports the
                            // recomputed progress; without a progressAction no handler is
                            // attached.
                            fs.BytesRead += (s, e) =>
                            {
                                progress.FileSize = e.Length;
                                progress.BytesCompleted += e.BytesMoved;

                                // Initialize progress arguments.
                                CalculateProgress(progress);

                                // Send notification
                                progressAction(progress);
                            };
                        }

                        var content = new StreamContent(fs);
                        // Path.GetFileName drops any directories, so the form part carries only
                        // the bare file name.
                        content.Headers.ContentDisposition =
                            new ContentDispositionHeaderValue("file")
                            {
                                FileName = Path.GetFileName(fileName)
                            };
                        var multipart = new MultipartFormDataContent();
                        multipart.Add(content);

                        var response = await client.PostAsync(url, multipart, cancelToken).ConfigureAwait(false);
                        var isTokenRefreshed = CheckResponse(response);
                        if (isTokenRefreshed)
                        {
                            await UpdateToken().ConfigureAwait(false);
                            client.DefaultRequestHeaders.Authorization =
                                new AuthenticationHeaderValue("Bearer", AppGlobal.User.AccessToken);
                            // The file is opened again because the first stream was already read
                            // by the first post; this stream is not a ProgressStream, so the retry
                            // reports no progress.
                            using (var retryFs = fileService.OpenFileStream(fileName))
                            {
                                var retryContent = new StreamContent(retryFs);
                                retryContent.Headers.ContentDisposition =
                                    new ContentDispositionHeaderValue("file")
                                    {
                                        FileName = Path.GetFileName(fileName)
                                    };
                                var retryMultipart = new MultipartFormDataContent();
                                retryMultipart.Add(retryContent);
                                response = await client.PostAsync(url, retryMultipart, cancelToken).ConfigureAwait(false);
                            }
                        }

                        return await ProcessResult<TResult>(response, op);
                    }
                }

            }
        }

        /// <summary>
        /// -1 when the response has no Content-Length header.
        /// </summary>
        static long TryGetContentLength(HttpResponseMessage response)
        {
            return response.Content.Headers.ContentLength ?? -1;
        }

        /// <summary>
        /// Downloads the response of a route into a file, reporting progress and logging the transfer rate.
        /// </summary>
        public async Task<HttpDownloadResult> Download(string route,
            Action<HttpFileProgressArgs> progressAction,
            CancellationToken cancelToken,
            string downloadFilePath)
        {
            var read = -1;
            var buffer = new byte[8192];
            var result = new HttpDownloadResult();
            var url = GetUrl(route);
            var args = new HttpFileProgressArgs() { StartTimeUtc = DateTime.UtcNow };
            // Checked before any request is sent.
            if (string.IsNullOrEmpty(downloadFilePath))
            {
                throw new ArgumentException("downloadFilePath cannot be null");
            }

            using (var op =
                Log.BeginOperation("HTTP FileDownload {Url}", url))
            using (MeterMeasure meterOperation = Log.MeterOperation(
                "FileDownload", "KB", TimeUnit.Second, Serilog.Events.LogEventLevel.Information, METER_TEMPLATE))
            {
                using (HttpClient client = CreateRequest())
                using (var response = await client.GetAsync(url, HttpCompletionOption.ResponseHeadersRead, cancelToken))
                {
                    var responseNew = response;
                    var isTokenRefreshed = CheckResponse(responseNew);
                    if (isTokenRefreshed)
                    {
                        await UpdateToken().ConfigureAwait(false);
                        client.DefaultRequestHeaders.Authorization =
                            new AuthenticationHeaderValue("Bearer", AppGlobal.User.AccessToken);
                        responseNew = await client.GetAsync(url, HttpCompletionOption.ResponseHeadersRead, cancelToken);
                    }

                    using (Stream responseStream = await responseNew.Content.ReadAsStreamAsync())
                    {
                        // The first chunk is read before the file is created, so an empty body
                        // throws and no file is made.
                        read = await responseStream.ReadAsync(buffer, 0, buffer.Length, cancelToken);
                        if (read == 0)
                            throw new ArgumentException("Content headers did not return from HTTP service");

                        // Set File size, path, total time taken.
                        result.DownloadFileName = args.FileName = downloadFilePath;
                        // FileSize is -1 when the server sends no Content-Length.
                        result.FileSize = args.FileSize = TryGetContentLength(responseNew);
                        result.TempFilePath = downloadFilePath;
                        
                        using (Stream fs = fileService.CreateNewFileStream(result.TempFilePath))
                        {
                            // Read the first chunk.
                            fs.Write(buffer, 0, read);
                            var meterLogTime = DateTime.Now.AddSeconds(METER_LOG_INTERVAL);
                                    
                            // Initialize loop vars.
                            while (!cancelToken.IsCancellationRequested && read != 0)
                            {
                                read = await responseStream.ReadAsync(buffer, 0, buffer.Length, cancelToken).ConfigureAwait(false);
                                args.BytesCompleted += read;
                                fs.Write(buffer, 0, read);
                                // Integer division: an 8192-byte read marks 8 KB, and a read under
                                // 1024 bytes marks 0.
                                meterOperation.Mark(read / 1024);
                                
                                if (DateTime.Now > meterLogTime)
                                {
                                    meterOperation.Write();
                                    meterLogTime = DateTime.Now.AddSeconds(METER_LOG_INTERVAL);
                                }	

                                if (progressAction != null)
                                {
                                    CalculateProgress(args);
                                    progressAction(args);
                                }									
                            }
                        }                        
                    }

                    // Calculate total time taken
                    result.TotalTimeTaken = DateTime.UtcNow.Subtract(args.StartTimeUtc);
                    result.Success = !cancelToken.IsCancellationRequested;
                    op.CompleteWithMessage("rsize {FileSize:0.0}KB", args.BytesCompleted / 1024d);
                }
            }
            return result;
        }

        /// <summary>
        /// Example: BytesCompleted 500000 of FileSize 2000000 gives 25 percent; after 10 seconds
        /// Kbs is 500000 / 1000 / 10 = 50, and the remaining 1500000 bytes give 1500 / 50 = 30
        /// seconds left.
        /// </summary>
        static void CalculateProgress(HttpFileProgressArgs e)
        {
            // Calculate Percent
            if (e.BytesCompleted == 0)
            {
                e.PercentComplete = 0;
            }
            else
            {
                var percent = ((double)e.BytesCompleted / (double)e.FileSize) * 100;
                var round = Math.Round(percent, 0);
                e.PercentComplete = Convert.ToInt32(round);
            }

            // Calculate transfer rate and time remaining
            var timeTaken = DateTime.UtcNow - e.StartTimeUtc ;
            // Whole seconds only, so during the first second the rate and time remaining are left
            // unchanged.
            var seconds = (long)timeTaken.TotalSeconds;

            if (seconds > 0)
            {
                // KiloBytes per second
                e.Kbs = e.BytesCompleted / 1000 / seconds;

                // A rate of 0 would make the remaining-time division fail, so it falls back to
                // zero time remaining.
                if (e.Kbs > 0)
                {
                    var diff = (e.FileSize - e.BytesCompleted) / 1000 / e.Kbs;

                    // Time remaining
                    e.TimeRemaining = diff > 0
                        ? TimeSpan.FromSeconds(diff)
                        : TimeSpan.Zero;
                }
                else
                {
                    e.TimeRemaining = TimeSpan.Zero;
                }
            }         
        }

        private StringContent ToJsonContent(object obj)
        {
            string contentJson = JsonConvert.SerializeObject(obj);
            return JsonToStringContent(contentJson);
        }

        private StringContent JsonToStringContent(string jsonContent)
        {
            return new StringContent(jsonContent, Encoding.UTF8, "application/json");
        }

        private async Task<TResult> ProcessResult<TResult>(HttpResponseMessage response, SerilogTimings.Operation op = null)
        {
            var r = await response.Content.ReadAsStringAsync().ConfigureAwait(false);
            // Completes the timing operation with the body size; a null op means no timing is
            // completed here.
            if (op != null)
                op.CompleteWithMessage("rsize {RecvSize:0.0}KB", r.Length / 1024d);
            
            // The body is deserialized whatever the status code, so an error body is parsed as
            // TResult.
            return JsonConvert.DeserializeObject<TResult>(r);
        }
        
        private bool CheckResponse(HttpResponseMessage response)
        {
            Log.Information("CheckResponse is called for: " + response.RequestMessage.RequestUri);
            Log.Information("CheckResponse Status code is: " + response.StatusCode);
            // Each request is logged at Information level with its URI and status before this
            // decision.
            switch (response.StatusCode)
            {
               case HttpStatusCode.HttpVersionNotSupported:
                {
                   // With a signed-in user a 505 signs them out for an upgrade; with none it
                   // throws a plain Exception.
                   if (AppGlobal.User != null)
                       AppGlobal.SignOut(SignOutReason.UpgradeRequired);
                   else 
                       throw new Exception();
                }
                // After the sign-out the caller goes on with the 505 response, since no refresh is
                // asked for.
                return false;
               case HttpStatusCode.Unauthorized:
                   return true; // Token Refresh is needed

               case HttpStatusCode.Forbidden:
                    // Signs the user out and returns false, so the caller goes on with the 403
                    // response.
                    AppGlobal.SignOut(SignOutReason.ServerInactivated);
                    return false;
            }
            // Any other non-success status throws HttpRequestException; a success code returns
            // false.
            response.EnsureSuccessStatusCode(); // Throws HttpRequestException   
            return false;
        }

        private Task UpdateToken()
        {
            // The continuation reads x.Result, so a failed refresh surfaces as an exception from
            // the returned task, and the stored refresh token is kept while the access token is
            // replaced.
            return AppGlobal.RefreshToken().ContinueWith(x =>
            {
                string accessToken = x.Result;
                AppGlobal.InitializeRefreshToken(accessToken, AppGlobal.User.RefreshToken);
            });
        }

        private string GetUrl(string path)
        {
            // Appends a trailing slash to the shared SERVICE_BUS_URL, a change that stays for
            // later calls.
            if (!Constants.SERVICE_BUS_URL.EndsWith("/"))
                Constants.SERVICE_BUS_URL += "/";            
            // TrimStart removes every leading slash, so "/users" and "//users" both become
            // "users".
            if (path.StartsWith("/"))
                path = path.TrimStart('/');

            // The request URL is SERVICE_BUS_BASE_URL followed by the trimmed path.
            var url =  Constants.SERVICE_BUS_BASE_URL + path;

            Log.Verbose("HTTP Request: " +  url);
            return url;
        }

        private HttpClient CreateRequest()
        {
            // A new handler and client are made for each request and use the system's default
            // proxy.
            var handler = new HttpClientHandler()
            {
                UseProxy = true, Proxy = WebRequest.DefaultWebProxy
            };

            var client = new HttpClient(handler)
            {
                Timeout = Constants.HttpTimeout
            };

            client.DefaultRequestHeaders.Accept.Add(
                new MediaTypeWithQualityHeaderValue("application/json"));
            client.DefaultRequestHeaders.AcceptLanguage.Add(
                new StringWithQualityHeaderValue(System.Globalization.CultureInfo.DefaultThreadCurrentCulture.Name));

            if (AppGlobal.User != null)
            {
                // Basic credentials take precedence: when both user name and password are set, the
                // header is the Base64 of Domain\UserName:Password and any access token is not
                // sent here.
                if (!string.IsNullOrEmpty(AppGlobal.User.UserName) &&
                    !string.IsNullOrEmpty(AppGlobal.User.Password))
                {
                    var byteArray = Encoding.Default.GetBytes(string.Format("{0}\\{1}:{2}",
                                AppGlobal.User.Domain, AppGlobal.User.UserName, AppGlobal.User.Password));
                    client.DefaultRequestHeaders.Authorization =
                        new AuthenticationHeaderValue("Basic", Convert.ToBase64String(byteArray));
                }
                else if (!string.IsNullOrEmpty(AppGlobal.User.AccessToken))
                {
                    client.DefaultRequestHeaders.Authorization =
                        new AuthenticationHeaderValue("Bearer", AppGlobal.User.AccessToken);
                }
            }            
            // The user agent carries the app version read from the device info.
            client.DefaultRequestHeaders.UserAgent.Add(new ProductInfoHeaderValue("ESI-Mobile", deviceInfo.AppVersion));            
            return client;            
        }
        
        protected MellatraWebClient CreateWebClient()
        {
		    MellatraWebClient client = new MellatraWebClient();
		    // Reads AppGlobal.User directly, so a user must be signed in before this is called.
		    client.SetBearerAuthentication(AppGlobal.User.AccessToken);
		    client.SetLocale();
		    return client;
        }


    }
}
