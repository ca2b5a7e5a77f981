/*
 * Password-reminder screen. It validates the typed e-mail locally, then sends it to
 * MainLib.LembrarSenha with the current service host, the app id and the Environment string
 * resource. The reply string is compared with known constants: an error dialog, a not-found
 * dialog, or the success screen followed by finish. Any exception opens the connection-error
 * screen with the "Login" marker, reports the error and finishes. A hidden button can swap the
 * hosts between production and development values.
 */
using System;
using Android.App;
using Android.Content;
using Android.OS;
using Android.Support.V7.App;
using Android.Runtime;
using Android.Util;
using Android.Views;
using Android.Widget;
using ClassLibrary.Gerenciar;
using Landevo;
using Java.Lang;
using System.Threading.Tasks;

namespace Landevo.ClassActivity
{
    [Activity(Theme = "@style/Theme.NoTitle", ScreenOrientation = Android.Content.PM.ScreenOrientation.Portrait)]
    public class LembrarSenhaActivity : AppCompatActivity
    {
        private Button btnReceberSenha, btnAmbiente;
        private EditText etEmail;
        private Android.Support.V7.Widget.Toolbar mToolbar;
        private Android.Widget.ProgressBar progressBar;

        private Auxiliar aux;
        private AuxiliarLib auxLib;
        private MainLib mainLib;

        /// <summary>
        /// Sent to ErroConexaoActivity so that a successful retry returns to login.
        /// </summary>
        private string login = "Login";
        /// <summary>
        /// Both hosts start at the production values; the environment toggle swaps them together.
        /// </summary>
        public string apphost = Constante.URL_APP_HOST;
        public string servicehost = Constante.URL_SERVICO_HOST;

        protected override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);

            SetContentView(Resource.Layout.lembrarsenha);
            
            btnAmbiente = FindViewById<Button>(Resource.Id.ambiente);
            btnReceberSenha = FindViewById<Button>(Resource.Id.btnReceberSenha);
            etEmail = FindViewById<EditText>(Resource.Id.email);
            mToolbar = FindViewById<Android.Support.V7.Widget.Toolbar>(Resource.Id.recuperarsenhatoolbar);
            progressBar = FindViewById<Android.Widget.ProgressBar>(Resource.Id.progressBar);

            aux = new Auxiliar(this);
            auxLib = new AuxiliarLib(this);
            mainLib = new MainLib(this);

            SetSupportActionBar(mToolbar);
            SupportActionBar.SetDisplayHomeAsUpEnabled(true);
            SupportActionBar.SetDisplayShowTitleEnabled(false);
            SupportActionBar.SetDefaultDisplayHomeAsUpEnabled(false);

            // ValidarEmail is async void, so it returns at its first await and the keyboard is
            // hidden while the request is still running.
            btnReceberSenha.Click += delegate
            {
                ValidarEmail(etEmail.Text);
                Android.Views.InputMethods.InputMethodManager imm = (Android.Views.InputMethods.InputMethodManager)GetSystemService(Context.InputMethodService);
                imm.HideSoftInputFromWindow(btnReceberSenha.WindowToken, 0);
            };

            // The toggle starts hidden, so the hosts stay at production unless the button is made
            // visible.
            btnAmbiente.Visibility = Android.Views.ViewStates.Gone;
            System.Console.WriteLine("DEBUG is not defined");

            btnAmbiente.Click += delegate
            {
                // Any text other than "producao" switches to production. A first tap from a layout
                // label such as "desenv" therefore selects production, and the next tap selects
                // development.
                if (btnAmbiente.Text == "producao") {
                    btnAmbiente.Text = "desenv";
                    apphost = Constante.URL_APP_HOST_DESENV;
                    servicehost = Constante.URL_SERVICO_HOST_DESENV;
                }
                else {
                    btnAmbiente.Text = "producao";
                    apphost = Constante.URL_APP_HOST;
                    servicehost = Constante.URL_SERVICO_HOST;
                }
            };
        }

        /// <summary>
        /// Null or empty input, and text rejected by Android's built-in e-mail pattern, each show a
        /// dialog and stop before any request is made.
        /// </summary>
        public async void ValidarEmail(string email)
        {              
            if (string.IsNullOrEmpty(email))
            {                
                aux.MostrarMensagemEmail(Constante.ATENCAO, Constante.INFORMA_EMAIL, Constante.OK);
                return;
            }

            if (!Android.Util.Patterns.EmailAddress.Matcher(email).Matches())
            {                
                aux.MostrarMensagemEmail(Constante.OPS, Constante.FORMATOINVALIDO, Constante.OK);
                return;              
            }

            await LembrarSenha();           
        }

        async Task LembrarSenha()
        {
            try
            {
                progressBar.Visibility = ViewStates.Visible;

                string email = etEmail.Text;

                // The service host follows the toggle, so a development selection sends the
                // request to the development service.
                string mRetorno = await mainLib.LembrarSenha(email, servicehost, Constante.APPIDCONDOPRO, GetString(Resource.String.Environment));

                // A null or empty reply is treated as an HTTP failure.
                if (string.IsNullOrEmpty(mRetorno))
                {
                    progressBar.Visibility = Android.Views.ViewStates.Invisible;
                    aux.MostrarMensagemEmail(Constante.ERROR, Constante.ERROR_HTTP, Constante.OK);
                    return;
                }

                // Constante.CATCH is the reply that signals MainLib hit an exception internally.
                if (mRetorno == Constante.CATCH)
                {
                    progressBar.Visibility = Android.Views.ViewStates.Invisible;
                    aux.MostrarMensagemEmail(Constante.ERROR, Constante.ERROR_CATCH, Constante.OK);
                    return;
                }

                if (mRetorno == Constante.RECEBERA_EMAIL)
                {                    
                    //Nova tela aqui informando que foi enviado o link por email para alterar a senha
                    progressBar.Visibility = Android.Views.ViewStates.Invisible;
                    // The same constant that matched the reply is used as a format string, with
                    // the address as argument 0.
                    string msgEmail = string.Format(Constante.RECEBERA_EMAIL, email);
                    aux.ChamarLembrarSucesso(msgEmail);
                    // Finishing after the success screen starts means back does not return to this
                    // form.
                    Finish();
                    return;
                }

                if (mRetorno == Constante.EMAIL_INEXISTENTE)
                {
                    progressBar.Visibility = Android.Views.ViewStates.Invisible;
                    aux.MostrarMensagemEmail(Constante.ATENCAO, Constante.EMAIL_INEXISTENTE, Constante.OK);
                    return;
                }
            }
            catch (System.Exception ex)
            {
                // The error screen is started before the report is sent and this activity
                // finishes, so the user lands on the retry screen.
                aux.ChamarErrorConexao(login);
                new RavenClass(Constante.RAVENCONDOPRO).EnvioErro(ex, auxLib.ObtemDados());
                this.Finish();
            }
        }

        /// <summary>
        /// The Home item finishes the screen, and the call still goes on to base.
        /// </summary>
        public override bool OnOptionsItemSelected(IMenuItem item)
        {
            if (item.ItemId == Android.Resource.Id.Home)
            {
                Finish();
            }

            return base.OnOptionsItemSelected(item);
        }

        /// <summary>
        /// Back is consumed by finishing and returning true, so base does not handle it.
        /// </summary>
        public override bool OnKeyDown(Android.Views.Keycode keyCode, KeyEvent e)
        {
            if (keyCode == Keycode.Back)
            {
                Finish();
                return true;
            }            
            return base.OnKeyDown(keyCode, e);
        }
    }
}
