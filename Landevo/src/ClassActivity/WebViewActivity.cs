using Android.App;
using Android.OS;
using Android.Webkit;

namespace Landevo.ClassActivity
{
    /// <summary>
    /// Shows the portal page whose address comes in the extra "URL".
    /// </summary>
    [Activity(Theme = "@style/Theme.NoTitle", ScreenOrientation = Android.Content.PM.ScreenOrientation.Portrait)]
    public class WebViewActivity : Activity
    {
        private WebView webView;
        private Auxiliar aux;

        protected override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
            SetContentView(Resource.Layout.webview);

            aux = new Auxiliar(this);
            webView = FindViewById<WebView>(Resource.Id.webView);
            webView.SetWebViewClient(new ClienteWeb(this));
            webView.LoadUrl(Intent.GetStringExtra("URL"));
            // The page is loading for a signed-in user: the rating prompt may show.
            aux.AvaliarApp();
        }

        /// <summary>
        /// A page that cannot load opens the connection-error screen, which reloads that address.
        /// </summary>
        private class ClienteWeb : WebViewClient
        {
            readonly WebViewActivity activity;

            public ClienteWeb(WebViewActivity activity)
            {
                this.activity = activity;
            }

            public override void OnReceivedError(WebView view, ClientError errorCode, string description, string failingUrl)
            {
                activity.aux.ChamarErrorConexao(failingUrl);
                activity.Finish();
            }
        }
    }
}
