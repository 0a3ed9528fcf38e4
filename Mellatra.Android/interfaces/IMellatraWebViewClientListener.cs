/*
 * Declares three callbacks, each taking a URL string, for a web view client's listener.
 */
namespace Mellatra.Android.interfaces
{
    public interface IMellatraWebViewClientListener
    {
        void OnUrlLoading(string url);

        void OnOktaSetupFound(string url);

        void OnUrlIntercepting(string url);
    }
}
