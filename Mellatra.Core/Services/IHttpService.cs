/*
 * Declares asynchronous HTTP calls: plain or typed GETs built from a route and its arguments,
 * typed POST, PUT, sync and delete requests, and file uploads and downloads that report progress
 * and take a cancellation token.
 */
#region

using Mellatra.Core.Models;
using Newtonsoft.Json;
using System;
using System.Threading;
using System.Threading.Tasks;

#endregion

namespace Mellatra.Core.Services
{
	public interface IHttpService
	{
		Task<string> Get(string path, params object[] routeArgs);
		Task<T> Get<T>(string route, params object[] routeArgs);
		Task<T> Post<T>(string route, object args);
		Task<T> Post<T>(string route, object args, CancellationToken cancelToken);
		Task<T> Put<T>(string route, object args);
		Task<T> Sync<T>(string path, object args);
		Task<T> Delete<T>(string route);
		Task<T> Upload<T>(string route, string filePath, Action<HttpFileProgressArgs> progress, CancellationToken cancelToken);
		/// <summary>
		/// downloadFilePath defaults to null, so callers may leave out a target path.
		/// </summary>
		Task<HttpDownloadResult> Download(string route, Action<HttpFileProgressArgs> progress, CancellationToken cancelToken, string downloadFilePath = null);
	}
}
