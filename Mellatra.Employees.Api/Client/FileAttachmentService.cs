/*
 * Talks to the fileattachments route. Downloads go through FileDownload, and listings and sync use
 * the shared GetAsync and DataSync helpers. Uploads are multipart/form-data POSTs built by hand
 * over HttpWebRequest. Create runs on a pool task and writes a metadata part and then a file part.
 * On a 401 it waits for RefreshToken, stores the new AccessToken and resends the whole request
 * once. Any final status other than 200 OK is logged and thrown as an ArgumentException.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.IO;
using System.Net;
using System.Threading.Tasks;
using System.Threading;
using Newtonsoft.Json;
using Mellatra.Employees.Api.Models;
using Serilog;
using Serilog.Context;
using SerilogTimings.Extensions;

namespace Mellatra.Employees.Api.Client
{
    public class FileAttachmentService : GenericService<object>
    {
        /// <summary>
        /// Part header for the file payload. The placeholders are field name, file name and content
        /// type, and the template ends with the blank line that separates part headers from the
        /// part body.
        /// </summary>
        private const string HEADER_TEMPLATE = "Content-Disposition: form-data; name=\"{0}\"; filename=\"{1}\"\r\nContent-Type: {2}\r\n\r\n";
        /// <summary>
        /// Part for a plain form field: the name goes in the header and the value follows the blank
        /// line. Create passes an empty name.
        /// </summary>
        private const string FORMDATA_TEMPLATE = "Content-Disposition: form-data; name=\"{0}\"\r\n\r\n{1}";
        public FileAttachmentService() : base("fileattachments")
        {

        }

        /// <summary>
        /// HttpWebRequest.GetResponse throws WebException for error statuses. This returns the 401
        /// response instead, so Create can refresh the token. It rethrows everything else,
        /// including failures that carry no response at all.
        /// </summary>
        private static HttpWebResponse GetResponseOrError(HttpWebRequest request)
        {
            try
            {
                return (HttpWebResponse)request.GetResponse();
            }
            catch (WebException ex)
            {
                var resp = ex.Response as HttpWebResponse;
                if (resp == null || resp.StatusCode != HttpStatusCode.Unauthorized) throw;
                return resp;
            }
        }

        /// <summary>
        /// The cancellation token and the optional progress callback go straight to FileDownload.
        /// The URL is the route's download action with the id.
        /// </summary>
        public Task<FileDownloadResult> Download(int id, System.Threading.CancellationToken cancelToken, Action<DownloadProgressEventArgs> progress = null)
        {
            var url = GetUrl("download", id);
            return FileDownload(url, cancelToken, progress);
        }

        public Task Create(FileAttachment file, string filePath)
        {
            return Task.Factory.StartNew(() =>
            {
                var url = GetUrl();

                using (var op = Log.BeginOperation("HTTP FileUpload {Url} name {FileName} ssize {FileSize:0.0}KB", url, file.FileName, file.FileSize / 1024.0))
                {
                    // The boundary is the current tick count in hex after a run of dashes, so it
                    // changes on each call.
                    var boundary = "---------------------------" + DateTime.Now.Ticks.ToString("x");
                    byte[] boundarybytes = System.Text.Encoding.ASCII.GetBytes("\r\n--" + boundary + "\r\n");

                    HttpWebRequest wr = null;
                    // Builds and sends a fresh request on each call, because an HttpWebRequest
                    // can't be sent twice. It also reopens the file and reads AccessToken at call
                    // time, so the resend after a refresh carries the new token.
                    Action sendRequest = () =>
                    {
                    wr = (HttpWebRequest)HttpWebRequest.Create(url);
                    wr.ContentType = "multipart/form-data; boundary=" + boundary;
                    wr.Method = "POST";
                    wr.KeepAlive = true;
                    // Basic auth is used only when both UserName and Password are non-empty;
                    // otherwise a bearer header is sent with AccessToken.
                    if (!string.IsNullOrEmpty(UserName) && !string.IsNullOrEmpty(Password))
                    {
                        string credentials = UserName + ":" + Password;
                        credentials = Convert.ToBase64String(Encoding.UTF8.GetBytes(credentials));
                        wr.Headers.Add("Authorization", "Basic " + credentials);
                    }
                    else
                    {
                        wr.Headers.Add("Authorization", $"Bearer {AccessToken}");
                    }

                    using (Stream rs = wr.GetRequestStream())
                    {
                        // Body order: boundary, metadata field, boundary, file header, raw file
                        // bytes, then the closing boundary with its trailing "--".
                        rs.Write(boundarybytes, 0, boundarybytes.Length);

                        var formitem = string.Format(FORMDATA_TEMPLATE, string.Empty, Stringify(file));
                        byte[] formitembytes = System.Text.Encoding.UTF8.GetBytes(formitem);
                        rs.Write(formitembytes, 0, formitembytes.Length);

                        rs.Write(boundarybytes, 0, boundarybytes.Length);

                        string header = string.Format(HEADER_TEMPLATE, "file", file.FileName, "application/octet-stream");
                        byte[] headerbytes = System.Text.Encoding.UTF8.GetBytes(header);
                        rs.Write(headerbytes, 0, headerbytes.Length);

                        int bytesRead = 0;
                        byte[] buffer = new byte[8192];

                        using (var fileStream = new FileStream(filePath, FileMode.Open, FileAccess.Read))
                        {
                            // Copies in 8192-byte chunks and writes only bytesRead each time, so a
                            // short last chunk adds no leftover bytes. For example, a 20000-byte
                            // file goes out as 8192, 8192 and 3616.
                            while ((bytesRead = fileStream.Read(buffer, 0, buffer.Length)) != 0)
                            {
                                rs.Write(buffer, 0, bytesRead);
                            }
                        }

                        byte[] trailer = System.Text.Encoding.ASCII.GetBytes("\r\n--" + boundary + "--\r\n");
                        rs.Write(trailer, 0, trailer.Length);
                    }
                    };
                    sendRequest();

                    using (var wresp = GetResponseOrError(wr))
                    {
                        var newResponse = wresp;
                        // Only one retry happens. A second 401 leaves newResponse at 401, and the
                        // status check below turns that into an exception. The same happens when
                        // RefreshToken is null, or when the refresh faults after CallAccessDenied
                        // runs.
                        if (newResponse.StatusCode == HttpStatusCode.Unauthorized)
                        {
                            if (RefreshToken != null)
                            {
                                var task = RefreshToken().ContinueWith((x) =>
                                {
                                    if (x.IsFaulted)
                                    {
                                        CallAccessDenied();
                                    }
                                    else
                                    {
                                        Log.Debug("AbstractService - AccessToken Refreshed {0}", x.Result);
                                        AccessToken = x.Result;
                                        sendRequest();

                                        using (var resp = GetResponseOrError(wr))
                                        {
                                            newResponse = resp;
                                        }
                                    }
                                });

                                // Blocks this pool thread until the refresh and resend finish, so
                                // newResponse is updated before the status check reads it.
                                task.Wait();
                            }

                        }


                        // Any status other than 200 fails. This includes other 2xx codes such as
                        // 201, which GetResponse does not throw for.
                        if (newResponse.StatusCode != HttpStatusCode.OK)
                        {
                            Log.Error("HTTP FileUpload request {Url} failed with status {StatusCode}", url, newResponse.StatusCode);
                            throw new System.ArgumentException("Bad Response - " + newResponse.StatusCode.ToString());
                        }
                    }

                    // Reached only on success. If an exception leaves the using block first,
                    // SerilogTimings logs the operation as abandoned.
                    op.Complete();

                }
            });

        }

        public Task<IEnumerable<FileAttachment>> GetByWorkOrderAsync(int workOrderID)
        {
            var url = GetUrl("workorders", workOrderID);
            return GetAsync<IEnumerable<FileAttachment>>(url);
        }

        public DataSyncResult<FileAttachment> Sync(string hash)
        {            
            return DataSync<FileAttachment>(hash);
        }
    }
}
