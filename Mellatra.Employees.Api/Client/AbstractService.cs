/*
 * Wraps HTTP calls to a REST service and maps JSON to and from objects. Every request builds a
 * fresh MellatraWebClient through CreateWebClient, which adds Basic or Bearer credentials from the
 * public properties. GetUrl joins RootUrl, Route, an optional action and an optional id. When a
 * response is 401 Unauthorized, the request methods ask RefreshToken for a new token, store it in
 * AccessToken, and retry once on the same client; otherwise they call OnAccessDenied. The Async
 * variants run the same synchronous code on a task started with Task.Factory.StartNew.
 */
using Mellatra.Employees.Api.Models;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;
using Serilog;
using Serilog.Events;
using SerilogMetrics;
using SerilogTimings;
using SerilogTimings.Extensions;
using System;
using System.Collections.Specialized;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Text;
using System.Threading;
using System.Threading.Tasks;

namespace Mellatra.Employees.Api.Client
{
	public abstract class AbstractService : IApiService
	{
		/// <summary>
		/// Shared by Stringify and ToObject. Nulls are left out, unknown JSON members are ignored,
		/// and dates are written as yyyy-MM-ddTHH:mm:ss with no offset.
		/// </summary>
		private static readonly JsonSerializerSettings jsonSettings;

		/// <summary>
		/// Number of bytes FileDownload reads from the response stream in each chunk.
		/// </summary>
		private const int BUFFER_SIZE = 8192;
		/// <summary>
		/// Seconds between meter log writes during FileDownload.
		/// </summary>
		protected const int METER_LOG_INTERVAL = 15;
		protected const string METER_TEMPLATE = "{MeterName} xfer = {CounterValue} KBs, avg rate {MeanRate:0.0#}, 1m={OneMinuteRate:0.0#}, 5m={FiveMinuteRate:0.0#}";

		protected Serilog.ILogger _log;

		#region Properties

		/// <summary>
		/// Path segment placed after RootUrl. It is set once, through the constructor.
		/// </summary>
		public string Route { get; private set; }

		public string UserName { get; set; }
		public string Password { get; set; }
		public string AccessToken { get; set; }
		public string RootUrl { get; set; }

		public Action OnAccessDenied { get; set; }
		public Action StopDataSync { get; set; }
		public Action StartDataSync { get; set; }

		/// <summary>
		/// Must return the new access token. A faulted task counts as a failed refresh and leads to
		/// CallAccessDenied.
		/// </summary>
		public Func<Task<string>> RefreshToken { get; set; }


		#endregion

		static AbstractService()
		{
			jsonSettings = new JsonSerializerSettings()
			{
				Formatting = Formatting.None,
				MissingMemberHandling = MissingMemberHandling.Ignore,
				NullValueHandling = NullValueHandling.Ignore,
				Converters = new JsonConverter[] { new IsoDateTimeConverter { DateTimeFormat = "yyyy-MM-ddTHH:mm:ss" } }
			};
		}

		/// <summary>
		/// Created on first use. It carries the runtime subclass name as the ClazzName property, so
		/// entries show which concrete service logged them.
		/// </summary>
		protected Serilog.ILogger Log
		{
			get
			{
				if (_log == null)
					_log = Serilog.Log.ForContext("ClazzName", GetType().Name);

				return _log;
			}
		}

		protected AbstractService(string route)
		{
			Route = route;
		}

		/// <summary>
		/// Builds root/route/action, appends the query's query string, escapes the URL, and GETs a
		/// QueryResult&lt;T&gt;.
		/// </summary>
		protected QueryResult<T> Get<T>(Query query = null, string action = null) where T : class
		{
			string url = GetUrl(action);

			if (query != null)
			{
				url += query.ToQueryString();
			}

			url = Uri.EscapeUriString(url);

			var result = DownloadObject<QueryResult<T>>(url);
			if (result != null && result.Results != null)
				Log.Warning(result.Results.ToString());
			return result;
		}

		protected T Get<T>(string url, object sendObject = null, string header = null)
		{
			return DownloadObject<T>(url, sendObject, header);
		}

		/// <summary>
		/// Returns default(T) when the body is empty or whitespace. A WebException other than a 401
		/// is caught and not rethrown, so it also yields default(T).
		/// </summary>
		protected T DownloadObject<T>(string url, object sendObj = null, string header = null)
		{
			using (MellatraWebClient client = CreateWebClient())
			{
				using (Operation op = Log.BeginOperation("HTTP GET {Url}", url))
				{
					// Each readable, non-null property of sendObj becomes a query-string pair,
					// using its name and its ToString() value.
					if (sendObj != null)
					{
						NameValueCollection postCollection = new NameValueCollection();
						var properties = sendObj.GetType().GetProperties();
						foreach (var prop in properties)
						{
							if (prop.CanRead && prop.GetValue(sendObj) != null)
							{
								postCollection.Add(prop.Name, prop.GetValue(sendObj).ToString());
							}
						}
						client.QueryString.Add(postCollection);
					}

					// The header argument is used only when CreateWebClient set no Authorization
					// header, so stored credentials take precedence.
					if (header != null && string.IsNullOrEmpty(client.Headers[HttpRequestHeader.Authorization]))
					{
						client.Headers.Add(HttpRequestHeader.Authorization, "Bearer " + header);
					}

					string r = "";
					T result = default(T);
					WebException webException = null;

					try
					{
						r = client.DownloadString(url);
					}
					catch (WebException ex)
					{
						webException = ex;
					}

					if (webException != null)
					{
						Task t = null;
						if (webException.Status == WebExceptionStatus.ProtocolError)
						{
							var response = webException.Response as HttpWebResponse;
							if (response != null && response.StatusCode == HttpStatusCode.Unauthorized)
							{
								if (RefreshToken != null)
								{
									Log.Debug("AbstractService - Refreshing AccessToken If");

									// The retry runs inside the continuation on the same client.
									// Wait blocks until it finishes, and an exception from the
									// retry comes out of Wait wrapped in an AggregateException.
									t = RefreshToken().ContinueWith(x =>
												{
													if (x.IsFaulted)
													{
														// failed to refresh token.
														CallAccessDenied();
													}
													else
													{
														Log.Debug("AbstractService - AccessToken Refreshed {0}", x.Result);

														AccessToken = x.Result;

														client.RemoveOldAuthenticationToken();
														client.SetBearerAuthentication(AccessToken);

														// Send request once again!
														r = client.DownloadString(url);
													}
												});

									// wait for the token to be refreshed
									t.Wait();
								}
								else
								{
									CallAccessDenied();
								}
							}
						}
					}

					if (r != null && r.Trim().Length > 0)
						result = ToObject<T>(r);

					// r still holds "" when there was no successful response, so the size logged
					// is 0.
					op.CompleteWithMessage("rsize {RecvSize:0.0}KB", (r.Length / 1024d));

					return result;
				}
			}
		}

		/// <summary>
		/// The token only stops a task that has not started yet. It does not interrupt a request
		/// already in progress.
		/// </summary>
		public Task<QueryResult<T>> GetAsync<T>(Query query = null, string action = null, CancellationToken cancelToken = default(CancellationToken)) where T : class
		{
			return Task<QueryResult<T>>.Factory.StartNew(() => Get<T>(query, action), cancelToken);
		}

		protected Task<T> GetAsync<T>(string url, CancellationToken cancelToken = default(CancellationToken))
		{
			return Task<T>.Factory.StartNew(() => Get<T>(url), cancelToken);
		}

		/// <summary>
		/// POSTs obj as JSON to root/route.
		/// </summary>
		protected SaveResult Create(object obj)
		{
			return SendJsonData<SaveResult>(GetUrl(), "POST", obj);
		}

		/// <summary>
		/// Same as Create, but sends it with PUT.
		/// </summary>
		protected SaveResult Update(object obj)
		{
			return SendJsonData<SaveResult>(GetUrl(), "PUT", obj);
		}

		protected Task<SaveResult> CreateAsync(object obj, CancellationToken cancelToken = default(CancellationToken))
		{
			return Task<SaveResult>.Factory.StartNew(() => Create(obj), cancelToken);
		}

		protected Task<SaveResult> UpdateAsync(object obj, CancellationToken cancelToken = default(CancellationToken))
		{
			return Task<SaveResult>.Factory.StartNew(() => Update(obj), cancelToken);
		}

		/// <summary>
		/// Basic credentials win when both UserName and Password are set. Otherwise AccessToken is
		/// used. Accept-Language is set only when one of the two applies.
		/// </summary>
		protected MellatraWebClient CreateWebClient()
		{
			MellatraWebClient client = new MellatraWebClient();

			if (!string.IsNullOrEmpty(UserName) && !string.IsNullOrEmpty(Password))
			{
				client.SetBasicAuthentication(UserName, Password);
				client.SetLocale();
			}
			else if (!string.IsNullOrEmpty(AccessToken))
			{
				client.SetBearerAuthentication(AccessToken);
				client.SetLocale();
			}

			return client;
		}

		/// <summary>
		/// Returns null for a null value, which is not the same as the JSON text "null".
		/// </summary>
		protected string Stringify(object value)
		{
			if (value == null)
				return null;

			return JsonConvert.SerializeObject(value, Formatting.None, jsonSettings);
		}

		protected T ToObject<T>(string value)
		{
			if (string.IsNullOrWhiteSpace(value))
				return default(T);

			return JsonConvert.DeserializeObject<T>(value, jsonSettings);
		}

		/// <summary>
		/// Streams the response into the temp directory and reports progress as it goes. The
		/// response must carry Content-Disposition and Content-Length headers; if either is
		/// missing, parsing it throws. If the token is cancelled before the first read, the task
		/// returns null. If it is cancelled during the loop, writing stops, and the partial file is
		/// kept and still returned.
		/// </summary>
		protected Task<FileDownloadResult> FileDownload(string url, CancellationToken cancelToken, Action<DownloadProgressEventArgs> progress)
		{
			return Task<FileDownloadResult>.Factory.StartNew(
				() =>
				{
					FileDownloadResult file = new FileDownloadResult
					{
						Url = url
					};

					DownloadProgressEventArgs progressEvent = new DownloadProgressEventArgs
					{
						StartTimeUtc = DateTime.UtcNow
					};

					using (MellatraWebClient client = CreateWebClient())
					{
						using (Operation op = Log.BeginOperation("HTTP FileDownload {Url}", url))
						using (MeterMeasure xfer = (MeterMeasure)Log.MeterOperation("FileDownload", "KB", TimeUnit.Seconds, LogEventLevel.Information, METER_TEMPLATE))
						using (Stream stream = client.OpenRead(url))
						{
							if (cancelToken.IsCancellationRequested)
								return null;

							var buffer = new byte[BUFFER_SIZE];
							// The first chunk is read before the headers are examined, and it is
							// written as the loop's first pass.
							var read = stream.Read(buffer, 0, buffer.Length);

							file.FileName = Path.GetFileName(new System.Net.Mime.ContentDisposition(client.ResponseHeaders["Content-Disposition"]).FileName.Replace("\"", ""));
							file.MimeType = client.ResponseHeaders["Content-Type"];
							file.FileSize = long.Parse(client.ResponseHeaders["Content-Length"]);

							progressEvent.BytesToReceive = file.FileSize;

							// A trailing separator is added so the StartsWith test below matches
							// the temp directory itself and not a sibling whose name begins the
							// same way.
							string tempPath = Path.GetFullPath(Path.GetTempPath());
							if (!tempPath.EndsWith(Path.DirectorySeparatorChar.ToString(), StringComparison.Ordinal))
								tempPath += Path.DirectorySeparatorChar;

							file.LocalFilePath = Path.GetFullPath(Path.Combine(tempPath, file.FileName));

							// The resolved path must lie inside the temp directory and be longer
							// than it. For example, a name of ".." resolves outside and fails the
							// prefix test, and an empty name resolves to the directory itself and
							// fails the length test.
							if (string.IsNullOrEmpty(file.FileName)
								|| !file.LocalFilePath.StartsWith(tempPath, StringComparison.Ordinal)
								|| file.LocalFilePath.Length <= tempPath.Length)
							{
								throw new InvalidDataException("Invalid file name in Content-Disposition header.");
							}

							// FileMode.Create overwrites an existing file that has the same name.
							using (FileStream fileStream = new FileStream(file.LocalFilePath, FileMode.Create))
							{
								DateTime flushTime = DateTime.Now.AddSeconds(METER_LOG_INTERVAL);

								while (!cancelToken.IsCancellationRequested && read > 0)
								{
									progressEvent.BytesReceived += read;

									fileStream.Write(buffer, 0, read);

									// Whole kilobytes only: an 8192-byte chunk marks 8, and a
									// chunk under 1024 bytes marks 0.
									xfer.Mark(read / 1024);

									if (DateTime.Now > flushTime)
									{
										xfer.Write();
										flushTime = DateTime.Now.AddSeconds(METER_LOG_INTERVAL);
									}

									// The next chunk is read before progress is reported, so
									// reporting stops once read reaches 0. A read of 0 ends the
									// loop.
									read = stream.Read(buffer, 0, buffer.Length);

									if (progress != null)
									{
										// do progress calcs!
										CalculateProgress(progressEvent);

										// Progress is not raised after cancellation, even though
										// the figures were already calculated.
										if (!cancelToken.IsCancellationRequested)
											progress(progressEvent);
									}
								}
							}

							op.CompleteWithMessage("rsize {FileSize:0.0}KB", progressEvent.BytesReceived / 1024d);
						}
					}

					file.DownloadTime = DateTime.UtcNow.Subtract(progressEvent.StartTimeUtc);

					return file;
				}, cancelToken);
		}

		protected Task<T> SendJsonDataAsync<T>(string url, string httpMethod, object sendObj)
		{
			return Task<T>.Factory.StartNew(() =>
					{
						return SendJsonData<T>(url, httpMethod, sendObj);
					});
		}

		/// <summary>
		/// Serializes sendObj to JSON (an empty body when it is null) and sends it with the given
		/// verb. The response is parsed into T. The 401 handling is the same as in DownloadObject,
		/// and other WebExceptions leave the result as default(T).
		/// </summary>
		protected T SendJsonData<T>(string url, string httpMethod, object sendObj)
		{
			using (MellatraWebClient client = CreateWebClient())
			{
				using (Operation op = Log.BeginOperation("HTTP {HttpMethod} {Url}", httpMethod, url))
				{
					WebException webException = null;

					string body = string.Empty;

					if (sendObj != null)
						body = Stringify(sendObj);

					T result = default(T);

					string r = "";
					try
					{
						// SetMethod makes GetWebRequest replace UploadString's default POST verb
						// with httpMethod.
						r = client.SetMethod(httpMethod).SetJsonContentType().UploadString(url, body);
					}
					catch (WebException ex)
					{
						webException = ex;
					}

					if (webException != null)
					{
						Task t = null;
						if (webException.Status == WebExceptionStatus.ProtocolError)
						{
							var response = webException.Response as HttpWebResponse;
							if (response != null && response.StatusCode == HttpStatusCode.Unauthorized)
							{
								if (RefreshToken != null)
								{
									Log.Debug("AbstractService - Refreshing AccessToken If");

									t = RefreshToken().ContinueWith(x =>
												{
													if (x.IsFaulted)
													{
														// failed to refresh token.
														CallAccessDenied();
													}
													else
													{
														Log.Debug("AbstractService - AccessToken Refreshed {0}", x.Result);

														AccessToken = x.Result;

														client.RemoveOldAuthenticationToken();
														client.SetBearerAuthentication(AccessToken);

														// Send request once again!
														r = client.SetMethod(httpMethod).SetJsonContentType().UploadString(url, body);
													}
												});

									// wait for the token to be refreshed
									t.Wait();
								}
								else
								{
									CallAccessDenied();
								}
							}
						}
					}

					if (r != null && r.Trim().Length > 0)
						result = ToObject<T>(r);

					op.CompleteWithMessage("ssize {SendSize:0.0}KB rsize {RecvSize:0.0}KB", body.Length / 1024d, r.Length / 1024d);
					return result;
				}
			}
		}

		/// <summary>
		/// Sends sendObj's readable, non-null properties as form fields. When both client values
		/// are given, they replace the client's Authorization header with Basic credentials.
		/// </summary>
		protected T SendPostData<T>(string url, string httpMethod, object sendObj, string clien_id = null, string client_secret = null)
		{
			return DoRequest(client =>
			{
				using (Operation op = Log.BeginOperation("HTTP {HttpMethod} {Url}", httpMethod, url))
				{
					if (clien_id != null && client_secret != null)
					{
						client.SetBasicAuthentication(clien_id, client_secret);
					}

					NameValueCollection body = new NameValueCollection();

					if (sendObj != null)
					{
						var properties = sendObj.GetType().GetProperties();
						foreach (var prop in properties)
						{
							if (prop.CanRead && prop.GetValue(sendObj) != null)
							{
								body.Add(prop.Name, prop.GetValue(sendObj).ToString());
							}
						}
					}

					T result = default(T);
					WebException webException = null;

					#region SendRequest

					byte[] data = null;
					try
					{
						// UploadValues returns the raw response bytes, which are decoded as UTF-8
						// below.
						data = client.SetMethod(httpMethod).SetXWWWUrlContentType().UploadValues(url, body);
					}
					catch (WebException ex)
					{
						webException = ex;
					}

					if (webException != null)
					{
						Task t = null;
						if (webException.Status == WebExceptionStatus.ProtocolError)
						{
							var response = webException.Response as HttpWebResponse;
							if (response != null && response.StatusCode == HttpStatusCode.Unauthorized)
							{
								if (RefreshToken != null)
								{
									Log.Debug("AbstractService - Refreshing AccessToken If");

									t = RefreshToken().ContinueWith(x =>
									{
										if (x.IsFaulted)
										{
											// failed to refresh token.
											CallAccessDenied();
										}
										else
										{
											Log.Debug("AbstractService - AccessToken Refreshed {0}", x.Result);

											AccessToken = x.Result;

											client.RemoveOldAuthenticationToken();
											client.SetBearerAuthentication(AccessToken);

											// Send request once again!
											data = client.SetMethod(httpMethod).SetXWWWUrlContentType().UploadValues(url, body);
										}
									});

									// wait for the token to be refreshed
									t.Wait();
								}
								else
								{
									CallAccessDenied();
								}
							}
						}
					}
					
					string r = "";
					if (data != null)
						r = Encoding.UTF8.GetString(data);
					#endregion

					if (r != null && r.Trim().Length > 0)
						result = ToObject<T>(r);

					// The send size here is the length of sendObj.ToString(), not the length of
					// the encoded form body.
					op.CompleteWithMessage("ssize {SendSize:0.0}KB rsize {RecvSize:0.0}KB", (sendObj != null ? sendObj.ToString().Length : 0) / 1024d, r.Length / 1024d);
					return result;
				}
			});
		}

		/// <summary>
		/// Runs func with a new client. On a 401 it stops data sync and requests a new token; the
		/// continuation stores the token, reruns func, and then restarts data sync. On a
		/// WebException that is not a protocol error, it rethrows unless the response carries a
		/// WWW-Authenticate header, in which case it calls CallAccessDenied.
		/// </summary>
		private T DoRequest<T>(Func<MellatraWebClient, T> func)
		{
			T result = default(T);
            using (MellatraWebClient client = CreateWebClient())
			{
				try
				{
					result = func(client);
				}
				catch (WebException ex)
				{
					if (ex.Status == WebExceptionStatus.ProtocolError)
					{
						var response = ex.Response as HttpWebResponse;
						if (response != null && response.StatusCode == HttpStatusCode.Unauthorized)
						{
                            // stop data sync service, when unauthorized, until the access token has been fetched again
                            StopDataSyncService();
							if (RefreshToken != null)
							{
								// get new access token
								RefreshToken().ContinueWith(x =>
								{
									if (x.IsFaulted)
									{
										// failed to refresh token.
										CallAccessDenied();
									}
									else
									{
										AccessToken = x.Result;

										client.RemoveOldAuthenticationToken();
										client.SetBearerAuthentication(AccessToken);

										// Send request once again!
										result = func(client);

                                        // re-start data sync service, now that we're authorized.
                                        StartDataSyncService();
                                    }
								});


							}
							else
							{
								CallAccessDenied();
							}
						}
					}
					else
					{
						// generic exception
						var response = ex.Response;
						if (response == null)
							throw;

						var sendErr = response.Headers[HttpResponseHeader.WwwAuthenticate];
						if (string.IsNullOrWhiteSpace(sendErr))
							throw;

						CallAccessDenied();
					}

				}
			}

			return result;
		}

		/// <summary>
		/// Always logs a warning. When a handler is attached, it also logs the current stack trace
		/// before invoking the handler.
		/// </summary>
		protected void CallAccessDenied()
		{
            Log.Warning("CallAccessDenied()");
			if (OnAccessDenied != null)
			{
                Log.Warning("CallAccessDenied trace:");
                var frame = new StackTrace();
                Log.Information(frame.ToString());
                OnAccessDenied();
			}
		}

        private void StartDataSyncService()
        {
            if (StartDataSync != null)
            {
                StartDataSync();
            }
        }

        private void StopDataSyncService()
        {
            if (StopDataSync != null)
            {
                StopDataSync();
            }
        }

        /// <summary>
        /// POSTs the given hash as HashArgs to root/route/sync.
        /// </summary>
        protected DataSyncResult<T> DataSync<T>(string hash)
		{
			return SendJsonData<DataSyncResult<T>>(GetUrl("sync"), "POST", new HashArgs() { Hash = hash });
		}

		/// <summary>
		/// Ignores RootUrl and Route, and joins feature and action onto a fixed base URL.
		/// </summary>
		protected virtual string GetDumyUrl(string feature, string action)
		{
			return "https://mobile-api.example/api/" + feature + "/" + action;
		}

		/// <summary>
		/// A slash is added only where one is missing. For example, RootUrl "root", Route
		/// "contacts", action "tenants" and id 7 give "root/contacts/tenants/7". A Route that
		/// already starts with "/" is appended as it is.
		/// </summary>
		protected virtual string GetUrl(string action = null, int? urlID = null)
		{
			string url = RootUrl;

			if (!Route.StartsWith("/"))
			{
				url += "/";
			}

			url += Route;

			if (!string.IsNullOrWhiteSpace(action))
			{
				if (!url.EndsWith("/"))
				{
					url += "/";
				}

				url += action;
			}

			if (urlID != null)
			{
				if (!url.EndsWith("/"))
				{
					url += "/";
				}

				url += urlID.ToString();
			}

			return url;
		}

		/// <summary>
		/// Example: 500000 of 2000000 bytes gives 25%. After 5 seconds, 500000/1000/5 is 100 KB per
		/// second, and (2000000-500000)/1000/100 leaves 15 seconds. When the seconds value is 0,
		/// the rate and time remaining are left unchanged.
		/// </summary>
		private static void CalculateProgress(DownloadProgressEventArgs e)
		{
			double aux = ((double)e.BytesReceived / (double)e.BytesToReceive) * 100;
			double auxInt = Math.Round(aux, 0);
			e.PercentComplete = Convert.ToInt32(auxInt);
			TimeSpan tr = DateTime.UtcNow - e.StartTimeUtc;
			if (tr.Seconds > 0)
			{
				e.KbPerSecond = e.BytesReceived / 1000 / tr.Seconds;
				if (e.KbPerSecond > 0)
				{
					double left = (e.BytesToReceive - e.BytesReceived) / 1000 / e.KbPerSecond;
					e.TimeRemaining = left > 0 ? TimeSpan.FromSeconds(left) : TimeSpan.Zero;
				}
				else
				{
					e.TimeRemaining = TimeSpan.Zero;
				}
			}
		}
	}
}
