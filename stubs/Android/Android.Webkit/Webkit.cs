// Stand-in for Mono.Android (Xamarin.Android): Android.Webkit (WebView loads pages over HTTP and asks its client about redirects).
using System;
using System.Net.Http;
using System.Threading.Tasks;
using Android.Content;
using Android.OS;
using Android.Util;
using Android.Views;

namespace Android.Webkit
{
	public class WebResourceResponse : Java.Lang.Object
	{
	}

	/// <summary>Decides what happens to URLs a web view loads.</summary>
	public class WebViewClient : Java.Lang.Object
	{
		public virtual bool ShouldOverrideUrlLoading(WebView view, string url) => false;

		public virtual WebResourceResponse ShouldInterceptRequest(WebView view, string url) => null;

		public virtual void OnLoadResource(WebView view, string url)
		{
		}

	}

	/// <summary>
	/// Nothing is rendered. A load goes through the client (intercept, resource), is recorded and fetched over HTTP; a
	/// redirect is offered to the client's ShouldOverrideUrlLoading first and followed unless the client takes it over.
	/// </summary>
	public class WebView : ViewGroup
	{
		private static readonly HttpClient http = new HttpClient(new HttpClientHandler { AllowAutoRedirect = false }) { Timeout = TimeSpan.FromSeconds(30) };

		public WebView(Context context, IAttributeSet attrs) : base(context, attrs)
		{
		}

		public WebViewClient Client { get; private set; } = new WebViewClient();

		public void SetWebViewClient(WebViewClient client) => Client = client ?? new WebViewClient();

		/// <summary>The URL shown now, or null.</summary>
		public string Url { get; private set; }

		public void LoadUrl(string url)
		{
			UiQueue.Post(() => Navigate(url, false), TimeSpan.Zero, this);
		}

		/// <summary>Follows a link in the shown page or a redirect (the client may take over), else loads the URL.</summary>
		public void Navigate(string url, bool fromPage = true)
		{
			if (fromPage)
			{
				bool taken = Client.ShouldOverrideUrlLoading(this, url);
				Log.Info("WebView", Client.GetType().Name + ".ShouldOverrideUrlLoading(" + url + ") = " + (taken ? "true" : "false"));
				if (taken)
					return;
			}
			var intercepted = Client.ShouldInterceptRequest(this, url);
			Client.OnLoadResource(this, url);
			Url = url;
			if (intercepted != null)
				return;
			if (!url.StartsWith("http://", StringComparison.OrdinalIgnoreCase) && !url.StartsWith("https://", StringComparison.OrdinalIgnoreCase))
			{
				Log.Info("WebView", "cannot load " + url + ": net::ERR_UNKNOWN_URL_SCHEME");
				return;
			}
			try
			{
				using (var response = http.Send(new HttpRequestMessage(HttpMethod.Get, url)))
				{
					var location = response.Headers.Location;
					if ((int)response.StatusCode / 100 != 3 || location == null)
						return;
					string next = location.IsAbsoluteUri ? location.OriginalString : new Uri(new Uri(url), location).AbsoluteUri;
					Log.Info("WebView", (int)response.StatusCode + " redirect from " + url + " to " + next);
					UiQueue.Post(() => Navigate(next), TimeSpan.Zero, this);
				}
			}
			catch (Exception ex) when (ex is HttpRequestException || ex is TaskCanceledException)
			{
				Log.Info("WebView", "cannot load " + url + ": " + ex.Message);
			}
		}
	}
}
