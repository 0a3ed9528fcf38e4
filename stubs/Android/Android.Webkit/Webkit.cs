// Stand-in for Mono.Android (Xamarin.Android): Android.Webkit (WebView records the pages it is asked to load).
using System;
using System.Collections.Generic;
using Android.Content;
using Android.OS;
using Android.Runtime;
using Android.Util;
using Android.Views;

namespace Android.Webkit
{
	public class WebResourceResponse : Java.Lang.Object
	{
		public WebResourceResponse(string mimeType, string encoding, System.IO.Stream data)
		{
			MimeType = mimeType;
			Encoding = encoding;
			Data = data;
		}

		public string MimeType { get; }
		public string Encoding { get; }
		public System.IO.Stream Data { get; }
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

	/// <summary>Nothing is rendered. A load goes through the client (override, intercept, resource) and is recorded.</summary>
	public class WebView : ViewGroup
	{
		private readonly List<string> history = new List<string>();

		public WebView(Context context) : base(context)
		{
		}

		public WebView(Context context, IAttributeSet attrs) : base(context, attrs)
		{
		}

		protected WebView(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer)
		{
		}

		public WebViewClient Client { get; private set; } = new WebViewClient();

		public void SetWebViewClient(WebViewClient client) => Client = client ?? new WebViewClient();

		/// <summary>The URL shown now, or null.</summary>
		public string Url { get; private set; }

		public IReadOnlyList<string> History => history;

		public void LoadUrl(string url)
		{
			UiQueue.Post(() => Navigate(url, false), TimeSpan.Zero, this);
		}

		/// <summary>Follows a link in the shown page (the client may take over).</summary>
		public void Navigate(string url, bool fromPage = true)
		{
			if (fromPage && Client.ShouldOverrideUrlLoading(this, url))
				return;
			Client.ShouldInterceptRequest(this, url);
			Client.OnLoadResource(this, url);
			Url = url;
			history.Add(url);
		}
	}
}
