/*
 * Screen shown after a connection failure, with a retry button. On retry it checks connectivity
 * and, if that passes, reopens either the login screen or the web view for the URL it received,
 * then finishes. NoHistory drops it from the back stack once the user leaves it.
 */
using System;
using Android.App;
using Android.Content;
using Android.Net;
using Android.OS;
using Android.Runtime;
using Android.Views;
using Android.Widget;
using ClassLibrary.Gerenciar;
using Java.Lang;
using static Android.Widget.ProgressBar;

namespace Landevo.ClassActivity
{
    [Activity(Theme = "@style/Theme.NoTitle", NoHistory = true)]
    public class ErroConexaoActivity : Activity
    {
        private Button tenta;
        private string urlRecarrega;
        private Auxiliar aux;
        private AuxiliarLib auxLib;
        protected override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
            SetContentView(Resource.Layout.erroconexao);

            tenta = FindViewById<Button>(Resource.Id.tentenovamente);

            // A missing extra becomes an empty string, which then goes to ChamarWebApp.
            urlRecarrega = Intent.GetStringExtra("URL") ?? "";

            aux = new Auxiliar(this);
            auxLib = new AuxiliarLib(this);

            tenta.Click += delegate
            {
                Recarregar();
            };
        }

        private void Recarregar()
        {
            try
            {

                // When the check fails the tap does nothing, and the screen stays up for another
                // try.
                if (!auxLib.ValidarConexao())
                {
                    return;
                }

                // "Login" is the marker LembrarSenhaActivity sends when its request fails.
                if (urlRecarrega == "Login")
                {
                    aux.ChamarLogin();
                }
                else
                {
                    aux.ChamarWebApp(urlRecarrega);
                }

                Finish();

            }
            catch (ArgumentNullException ex)
            {

                new RavenClass(Constante.RAVENCONDOPRO).EnvioErro(ex, auxLib.ObtemDados());

            }

        }
    }
}
