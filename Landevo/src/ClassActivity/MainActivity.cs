/*
 * Runs the login screen: it wires the form, reads a push token from Firebase, tries an automatic
 * login at startup, and asks for any runtime permissions not yet granted. Manual login from the
 * button or the keyboard's Done key goes through VerificarLogin to Logar. Both Logar and AutoLogar
 * call MainLib and branch on the result: they show a message, open the connection-error screen, or
 * open the web app at the returned URL and close this activity. The pushid field and the tentativa
 * retry counter are shared by the startup path and the manual path.
 */
using Android;
using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.OS;
using Android.Runtime;
using Android.Util;
using Android.Views;
using Android.Widget;
using ClassLibrary.Gerenciar;
using ClassLibrary.Model;
using Landevo.ClassActivity;
using Firebase;
using Firebase.Iid;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Threading.Tasks;

namespace Landevo.ClassActivity
{
    /// <summary>
    /// Locked to portrait. Every outcome that leaves the screen calls Finish, so this activity is
    /// not kept behind the web app or the error screen.
    /// </summary>
    [Activity(Theme = "@style/Theme.NoTitle", ScreenOrientation = Android.Content.PM.ScreenOrientation.Portrait)]
    public class MainActivity : Activity
    {
        #region Members
        /// <summary>
        /// Stays null until Firebase hands out a token. The login paths poll for it before calling
        /// MainLib.
        /// </summary>
        private string pushid;
        private string apphost = Constante.URL_APP_HOST;
        private string servicehost = Constante.URL_SERVICO_HOST;
        private string idLandevo = Constante.APPIDCONDOPRO;
        private string login = "Login";
        private Button btnEntra;
        private Button btnEsqueci;
        private Button btnFAQ;
        private Button btnAmbiente;
        private EditText txUsuario;
        private EditText txSenha;
        private ProgressBar progressBar;
        private Bundle pushData;
        /// <summary>
        /// Counts token polls and is shared by Logar and AutoLogar, so together they wait at most
        /// three times. If AutoLogar already used all three, a later manual login doesn't wait
        /// again.
        /// </summary>
        private int tentativa;
        /// <summary>
        /// Counts the automatic-login retries that AutoLogar starts after a transient error.
        /// </summary>
        private int tentativaAutoLogin;
        private Auxiliar aux;
        private AuxiliarLib auxLib;
        private Activity mainActivity;
        /// <summary>
        /// Passed to MainLib.Login, and cleared only in development mode.
        /// </summary>
        private bool gravaDatabase = true;
        private FirebaseService firebaseService;
        #endregion

        public string Url { get; set; }

        #region OnCreate
        protected override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
            SetContentView(Resource.Layout.Login);
            Window.AddFlags(WindowManagerFlags.DrawsSystemBarBackgrounds);
            // Init must run first: GetPushID's error path uses auxLib, and AutoLogar uses
            // progressBar and aux.
            Init();
            GetPushID();
            // AutoLogar is async void, so OnCreate does not wait for it; the permission request
            // runs while it is still polling or calling the service.
            AutoLogar();
            CheckAndRequestPermissions(); // Call the permission check method
        }

        #endregion


        private void CheckAndRequestPermissions()
        {
            // Only the entries that CheckSelfPermission reports as not granted are requested, all
            // in one request with code 1.
            string[] requiredPermissions = {
                Android.Manifest.Permission.PostNotifications,
                Android.Manifest.Permission.ReadExternalStorage,
                Android.Manifest.Permission.WriteExternalStorage,
               Android.Manifest.Permission.ReadMediaImages,                    // Android 13+ (SDK 33+)
                Android.Manifest.Permission.ReadMediaVideo,
                Android.Manifest.Permission.ReadMediaAudio,
                Android.Manifest.Permission.Camera
            };

            List<string> missingPermissions = new List<string>();

            foreach (string permission in requiredPermissions)
            {
                if (Android.Support.V4.Content.ContextCompat.CheckSelfPermission(this, permission) != Permission.Granted)
                {
                    missingPermissions.Add(permission);
                }
            }

            // When every permission is already granted, no dialog is shown.
            if (missingPermissions.Count > 0)
            {
                Android.Support.V4.App.ActivityCompat.RequestPermissions(
                    this,
                    missingPermissions.ToArray(),
                    1
                );
            }
        }

        #region Init
        public void Init()
        {
            // The push payload from the launching intent can be null. It is passed as is to
            // MainLib.AutoLogin.
            pushData = this.Intent.GetBundleExtra("pushData");
            aux = new Auxiliar(this);
            auxLib = new AuxiliarLib(this);
            mainActivity = this;
            txUsuario = FindViewById<EditText>(Resource.Id.txtUsuario);
            txSenha = FindViewById<EditText>(Resource.Id.txtSenha);
            btnEsqueci = FindViewById<Button>(Resource.Id.btnEsqueci);
            btnFAQ = FindViewById<Button>(Resource.Id.btnFAQ);
            btnEntra = FindViewById<Button>(Resource.Id.btnEntrar);
            btnAmbiente = FindViewById<Button>(Resource.Id.teste1);
            // The keyboard's Done key on the password field submits the form, like the Entrar
            // button.
            txSenha.EditorAction += Pronto;
            progressBar = FindViewById<ProgressBar>(Resource.Id.progressBar);

            btnEntra.Click += (e, a) =>
            {
                VerificarLogin();
            };

            btnEsqueci.Click += (e, a) =>
           {
               LembrarSenha();
           };

            btnFAQ.Click += (e, a) =>
            {
                FAQ();
            };

            btnAmbiente.Click += (e, a) =>
            {
                Desenvolvimento();
            };

            // The environment toggle is hidden, so Desenvolvimento is unreachable unless this line
            // changes.
            btnAmbiente.Visibility = ViewStates.Gone;

            Console.WriteLine("DEBUG is not defined");
        }
        #endregion


        public void GetPushID()
        {
            try
            {
                firebaseService = new FirebaseService();
                // Firebase is initialised before the token is read, and the read happens only when
                // Play Services is present. Otherwise pushid stays null and the login paths fall
                // back to polling.
                Firebase.FirebaseApp.InitializeApp(this);

                if (IsPlayServicesAvailable())
                {
                    firebaseService.OnTokenRefresh();
                    pushid = Firebase.Iid.FirebaseInstanceId.Instance.Token;     
                }

            }
            catch (System.Exception ex)
            {
                // Failures are reported and swallowed, so OnCreate continues to AutoLogar with a
                // null token.
                new RavenClass(Constante.RAVENCONDOPRO).EnvioErro(ex, auxLib.ObtemDados());
            }
        }


        private void Pronto(object sender, TextView.EditorActionEventArgs e)
        {
            // Handled stays false on both paths, so the key event is never marked consumed here.
            e.Handled = false;
            if (e.ActionId == Android.Views.InputMethods.ImeAction.Done)
            {
                VerificarLogin();
                e.Handled = false;
            }
        }


        /// <summary>
        /// Async void, so it is used as a fire-and-forget handler. Exceptions must be caught
        /// inside, or they would escape to the UI thread.
        /// </summary>
        public async void VerificarLogin()
        {
            try
            {
                if (string.IsNullOrEmpty(txUsuario.Text) || string.IsNullOrEmpty(txSenha.Text))
                {
                    // The IsFinishing guard avoids showing a dialog on an activity that is
                    // closing.
                    if (!this.IsFinishing)
                    {
                        aux.ExibirMsg(Constante.ATENCAO, Constante.USUARIO_SENHA_INVALIDO, Constante.OK);
                    }
                    return;
                }

                await Logar();
            }
            catch (System.Exception ex)
            {
                new RavenClass(Constante.RAVENCONDOPRO).EnvioErro(ex, auxLib.ObtemDados());
            }
        }


        private void Desenvolvimento()
        {
            // The button starts hidden, so this toggle is reachable only if the button is made
            // visible. A press while the button text is "producao" switches to the development
            // hosts, and in that mode login results are not written to the local database; any
            // other text switches back to production.
            if (btnAmbiente.Text == "producao")
            {
                btnAmbiente.Text = "desenv";
                apphost = Constante.URL_APP_HOST_DESENV;
                servicehost = Constante.URL_SERVICO_HOST_DESENV;
                gravaDatabase = false;
            }
            else
            {
                btnAmbiente.Text = "producao";
                apphost = Constante.URL_APP_HOST;
                servicehost = Constante.URL_SERVICO_HOST;
                gravaDatabase = true;
            }
        }

        /// <summary>
        /// Runs one manual login. The outcome decides whether the user stays on this form, sees the
        /// connection-error screen, or is sent to the web app.
        /// </summary>
        public async Task Logar()
        {
            progressBar.Visibility = ViewStates.Visible;
            // Both fields are read before any await, so later edits do not affect this attempt.
            string usuario = txUsuario.Text;
            string senha = txSenha.Text;

            try
            {
                // Example: with no token and tentativa at 0, this waits 3 s up to three times, at
                // most 9 s, then logs in with whatever token it has, possibly null.
                while (pushid == null && tentativa < 3)
                {
                    tentativa++;
                    await Task.Delay(3000);
                    pushid = Firebase.Iid.FirebaseInstanceId.Instance.Token;
                }
                MainLib mainLib = new MainLib(this);
                ModelLogin result = await mainLib.Login(usuario, senha,servicehost,null, pushid, gravaDatabase, idLandevo, idLandevo,this.GetString(Resource.String.exemplo_de_url_para_backlog));

                if (result == null)
                {
                    progressBar.Visibility = ViewStates.Invisible;
                    aux.ExibirMsg(Constante.ATENCAO, Constante.ERROR_HTTP, Constante.OK);
                    return;
                }

                // Only a lost connection leaves the screen. CATCH and SEM_NIU show the generic
                // HTTP error and keep the form open for another try.
                if (result.Message == Constante.SEM_CONEXAO)
                {
                    progressBar.Visibility = ViewStates.Invisible;
                    aux.ChamarErrorConexao(login);
                    Finish();
                    return;
                }
                else if (result.Message == Constante.CATCH)
                {
                    progressBar.Visibility = ViewStates.Invisible;
                    aux.ExibirMsg(Constante.ATENCAO, Constante.ERROR_HTTP, Constante.OK);
                    return;
                }
                else
                {
                    if (result.Message == Constante.SEM_NIU)
                    {
                        progressBar.Visibility = ViewStates.Invisible;
                        aux.ExibirMsg(Constante.ATENCAO, Constante.ERROR_HTTP, Constante.OK);
                        return;
                    }

                    // For these two codes the server's own message is shown, so the user can
                    // correct the credentials.
                    if (result.errorCode == Constante.ERRO_USUARIO_INVALIDO || result.errorCode == Constante.ERRO_DADOS_INVALIDO)
                    {
                        progressBar.Visibility = ViewStates.Invisible;
                        aux.ExibirMsg(Constante.OPS, result.Message, Constante.OK);
                        return;
                    }
                    else
                    {
                        progressBar.Visibility = ViewStates.Invisible;
                        // Any other result counts as success, and its URL is opened in the web
                        // app.
                        aux.ChamarWebApp(result.URL);
                        Finish();
                        return;
                    }
                }
            }
            catch (Exception ex)
            {
                // An unexpected exception is treated like a lost connection: it opens the error
                // screen, reports the exception, and closes the form.
                progressBar.Visibility = ViewStates.Invisible;
                aux.ChamarErrorConexao(login);
                new RavenClass(Constante.RAVENCONDOPRO).EnvioErro(ex, auxLib.ObtemDados());
                Finish();
                return;
            }
        }

        private async void AutoLogar()
        {
            // Like Logar, this rereads the token up to three times, 3 seconds apart, while it is
            // still missing.
            while (pushid == null && tentativa < 3)
            {
                tentativa++;
                await Task.Delay(3000);
                pushid = Firebase.Iid.FirebaseInstanceId.Instance.Token;
            }            

            try
            {
                progressBar.Visibility = ViewStates.Visible;
                MainLib mainLib = new MainLib(this);
                // The result is a single string: either a status constant or the web app URL.
                string result = await mainLib.AutoLogin(servicehost, pushid,pushData,null,idLandevo, idLandevo);

                // SEM_NIU is checked first and ends silently, leaving the manual form usable.
                if (result == Constante.SEM_NIU)
                {
                    progressBar.Visibility = ViewStates.Invisible;
                    return;
                }

                // This must come before the Contains check below, which would throw on null.
                if (string.IsNullOrEmpty(result))
                {
                    progressBar.Visibility = ViewStates.Invisible;
                    aux.ExibirMsg(Constante.ATENCAO, Constante.ERROR_HTTP, Constante.OK);
                    return;
                }

                if (result == Constante.SEM_CONEXAO)
                {
                    progressBar.Visibility = ViewStates.Invisible;
                    aux.ChamarErrorConexao(login);
                    Finish();
                    return;
                }

                if (result == Constante.ERROR_HTTP)
                {
                    progressBar.Visibility = ViewStates.Invisible;
                    // Example: tentativaAutoLogin values 0, 1 and 2 pass this check, so up to
                    // three retries follow the first call before the error message is shown. The
                    // counter is raised only after the new call returns, which happens at its
                    // first await.
                    if (tentativaAutoLogin <= 2)
                    {
                        // The recursive call is not awaited. Its outcome is handled inside that
                        // call, not here.
                        AutoLogar();
                        tentativaAutoLogin = tentativaAutoLogin + 1;
                        return;
                    }
                    else
                    {
                        aux.ExibirMsg(Constante.ATENCAO, Constante.ERROR_HTTP, Constante.OK);
                        return;
                    }
                }

                // CATCH is matched as a substring, while ERROR_HTTP above must match exactly.
                if (result.Contains(Constante.CATCH))
                {
                    progressBar.Visibility = ViewStates.Invisible;
                    if(tentativaAutoLogin <= 2)
                    {
                        AutoLogar();
                        tentativaAutoLogin = tentativaAutoLogin + 1;
                        return;
                    }
                    else
                    {
                        aux.ExibirMsg(Constante.ATENCAO, Constante.ERROR_HTTP, Constante.OK);
                        return;
                    }                    
                }
                else
                {
                    progressBar.Visibility = ViewStates.Invisible;
                    // Any string that is not one of the status values is taken as the URL to open.
                    aux.ChamarWebApp(result);
                    Finish();
                    return;
                }
            }
            catch (Exception ex)
            {
                progressBar.Visibility = ViewStates.Invisible;
                aux.ChamarErrorConexao(login);
                new RavenClass(Constante.RAVENCONDOPRO).EnvioErro(ex, auxLib.ObtemDados());
                Finish();
                return;
            }
        }

        private void LembrarSenha()
        {
            // Without a connection, the password reminder is never opened, and this activity
            // closes in favour of the error screen.
            if (!auxLib.ValidarConexao())
            {
                aux.ChamarErrorConexao(login);
                Finish();
                return;
            }

            aux.ChamarLembrar();
        }
        private void FAQ()
        {
            aux.ChamarFAQ();
        }

        /// <summary>
        /// Returns true only when Play Services reports Success; any other outcome returns false.
        /// </summary>
        public bool IsPlayServicesAvailable()
        {
            try
            {
                int resultCode = Android.Gms.Common.GoogleApiAvailability.Instance.IsGooglePlayServicesAvailable(this);
                if (resultCode != Android.Gms.Common.ConnectionResult.Success)
                {
                    // A resolvable error is only logged, and the activity stays open. A
                    // non-resolvable one also finishes the activity.
                    if (Android.Gms.Common.GoogleApiAvailability.Instance.IsUserResolvableError(resultCode))
                        Console.WriteLine(Android.Gms.Common.GoogleApiAvailability.Instance.GetErrorString(resultCode));
                    else
                    {
                        Console.WriteLine("Sorry, this device is not supported");
                        Finish();
                    }
                    return false;
                }
                else
                {
                    Console.WriteLine("Google Play Services is available.");
                    return true;
                }
            }
            catch (Exception ex)
            {
                // An exception is reported and treated as unavailable, so no token is requested.
                new RavenClass(Constante.RAVENCONDOPRO).EnvioErro(ex, auxLib.ObtemDados());
                return false;
            }
        }

    }
}
