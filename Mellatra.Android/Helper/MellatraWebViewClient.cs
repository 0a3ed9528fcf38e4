/*
 * WebViewClient that reports each navigation and each intercepted request to the Context that
 * created it, which must implement IMellatraWebViewClientListener or the constructor cast throws.
 * Navigations whose URL carries openInBrowser=true are passed to the listener's OnOktaSetupFound
 * and not loaded by the WebView.
 */
using Android.Content;
using Android.Webkit;
using Android.Net;
using Mellatra.Android.interfaces;

namespace Mellatra.Android.Helper
{
    class MellatraWebViewClient : WebViewClient
    {
        Context context;
        IMellatraWebViewClientListener webViewListener;
        public MellatraWebViewClient(Context context) {
            this.context = context;
            webViewListener = (IMellatraWebViewClientListener)context;
        }

        public override bool ShouldOverrideUrlLoading(WebView view, string url)
        {
            // The listener hears every URL here before the openInBrowser check runs.
            webViewListener.OnUrlLoading(url);
            if (url.Contains("openInBrowser=true"))
            {
                webViewListener.OnOktaSetupFound(url);
                // Returning true stops the WebView from loading this URL itself.
                return true;
            }
            return base.ShouldOverrideUrlLoading(view, url);
        }
        public override WebResourceResponse ShouldInterceptRequest(WebView view, string url)
        {
            webViewListener.OnUrlIntercepting(url);
            // Requests are only reported to the listener; the base class still decides the
            // response.
            return base.ShouldInterceptRequest(view, url);
        }

        public override void OnLoadResource(WebView view, string url)
        {
            base.OnLoadResource(view, url);
        }
    }
}
