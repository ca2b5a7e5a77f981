using Android.App;
using Android.OS;
using Android.Widget;

namespace Landevo.ClassActivity
{
    /// <summary>
    /// Tells the user where the password recovery e-mail went: the text comes in the extra "msgEmail".
    /// </summary>
    [Activity(Theme = "@style/Theme.NoTitle", ScreenOrientation = Android.Content.PM.ScreenOrientation.Portrait)]
    public class SenhaSucessoActivity : Activity
    {
        protected override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
            SetContentView(Resource.Layout.senhasucesso);

            FindViewById<TextView>(Resource.Id.txtMensagem).Text = Intent.GetStringExtra("msgEmail");
        }
    }
}
