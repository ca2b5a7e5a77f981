/*
 * Helper bound to one Context that starts the app's screens through Intents, shows alert dialogs
 * and runs the in-app rating prompt. Exceptions thrown while building a dialog are caught and sent
 * to RavenClass, along with device data from AuxiliarLib. AvaliarApp reads the first stored record
 * from the local "Autologin" database and asks MainLib whether rating data exists for it. It may
 * then show a prompt, and the user's choice is kept in a closure variable that the dismiss
 * listener sends back to MainLib.
 */
using System;
using System.Text;
using Android.App;
using Android.Content;
using Android.OS;
using Android.Runtime;
using Android.Views;
using Android.Widget;
using Android.Net;
using System.Net.Mail;
using ClassLibrary.Gerenciar;
using Android.Database;
using Database = ClassLibrary.Dao.Database;
using ClassLibrary.Model;

namespace Landevo.ClassActivity
{
    public class Auxiliar
    {
        /// <summary>
        /// Every screen launch and dialog in this class goes through this context.
        /// </summary>
        Context context;
        AuxiliarLib auxLib;
        /// <summary>
        /// Stays null until AvaliarApp creates it.
        /// </summary>
        MainLib mainLib;
        public Auxiliar(Context context)
        {
            this.context = context;
            auxLib = new AuxiliarLib(context);
        }

        /// <summary>
        /// ErroConexaoActivity reads the URL extra as the target to reopen on retry. The value
        /// "Login" makes it open the login screen instead of a web page.
        /// </summary>
        public void ChamarErrorConexao(string url)
        {
            Intent nextActivity = new Intent(context, typeof(ErroConexaoActivity));
            nextActivity.PutExtra("URL", url);
            context.StartActivity(nextActivity);
        }

        public void ChamarLogin()
        {
            Intent nextActivity = new Intent(context, typeof(MainActivity));
            // ClearTop closes any activities above an existing MainActivity in the task, so login
            // comes to the front instead of stacking on top of them.
            nextActivity.SetFlags(ActivityFlags.ClearTop);
            context.StartActivity(nextActivity);
        }

        public void ChamarWebApp(string url)
        {
            Intent nextActivity = new Intent(context, typeof(WebViewActivity));
            nextActivity.PutExtra("URL", url);
            context.StartActivity(nextActivity);
        }

        public void ChamarLembrar()
        {
            Intent nextActivity = new Intent(context, typeof(LembrarSenhaActivity));
            context.StartActivity(nextActivity);
        }

        public void ChamarLembrarSucesso(string msgEmail)
        {
            Intent nextActivity = new Intent(context, typeof(SenhaSucessoActivity));
            nextActivity.PutExtra("msgEmail", msgEmail);
            context.StartActivity(nextActivity);
        }

        public void ChamarFAQ()
        {
            Intent nextActivity = new Intent(context, typeof(FAQActivity));
            context.StartActivity(nextActivity);
        }

        /// <summary>
        /// botao is both the button label and the selector. Only Constante.IRLOGIN yields a button
        /// that opens login; Constante.TENTENOV and any other label give a button that just closes
        /// the dialog.
        /// </summary>
        public void ExibirMsg(string titulo, string mensagem, string botao)
        {
            try
            {
                var builder = new Android.App.AlertDialog.Builder(context);
                builder.SetTitle(titulo);
                builder.SetMessage(mensagem);

                if (botao == Constante.IRLOGIN) {
                    builder.SetPositiveButton(botao, (senderAlert, args) => {
                        ChamarLogin();
                    });
                }else if (botao == Constante.TENTENOV) {
                    builder.SetPositiveButton(botao, (senderAlert, args) => {
                    });
                }
                else{
                    builder.SetPositiveButton(botao, (senderAlert, args) => {
                    });
                }

                var alerta = builder.Create();
                alerta.Show();

            }
            catch (Exception ex)
            {
                // The exception is reported rather than rethrown, so the caller continues as if
                // the dialog had been shown.
                new RavenClass(Constante.RAVENICONDOMINIO).EnvioErro(ex, auxLib.ObtemDados());
            }
        }

        public void MostrarMensagemEmail(string titulo, string mensagem, string btn)
        {
            try
            {
                var builder = new Android.App.AlertDialog.Builder(context);
                builder.SetTitle(titulo);
                builder.SetMessage(mensagem);

                // btn is matched against the literals "Login" and "Ok", while the button label is
                // always Constante.OK. Any other value adds no positive button, so the dialog
                // shows only its title and message.
                switch(btn)
                {
                    case "Login":
                        builder.SetPositiveButton(Constante.OK, (senderAlert, args) => {
                            ChamarLogin();
                        });
                        break;
                    case "Ok":
                        builder.SetPositiveButton(Constante.OK, (senderAlert, args) => {
                        });
                        break;
                }

                var alerta = builder.Create();
                alerta.Show();

            }
            catch (Exception ex)
            {
                new RavenClass(Constante.RAVENCONDOPRO).EnvioErro(ex, auxLib.ObtemDados());
            }
        }

        /// <summary>
        /// GetPackageInfo throws NameNotFoundException for a package that isn't installed; the
        /// catch turns that into false.
        /// </summary>
        public bool IsAppInstalled(string packageName)
        {
            var pm = context.PackageManager;
            bool installed;
            try
            {
                pm.GetPackageInfo(packageName, Android.Content.PM.PackageInfoFlags.Activities);
                installed = true;
            }
            catch (Android.Content.PM.PackageManager.NameNotFoundException)
            {
                installed = false;
            }
            return installed;
        }

        /// <summary>
        /// Being async void, this returns to the caller at the first await, and the rest runs later
        /// on the captured context.
        /// </summary>
        public async void AvaliarApp()
        {
            // Stays empty when the Autologin table has no rows, and the empty value is what gets
            // sent to MainLib.
            string niu = "";
            mainLib = new MainLib(context);

            ModelAvaliacao avaliacaoDados = new ModelAvaliacao();

            Database db = new Database();
            db.CriarDatabase("Autologin");
            ICursor cur = db.GetRecordCursor();

            if (cur.Count > 0)
            {
                cur.MoveToFirst();
                // Takes column index 1 of the first row as the identifier.
                niu = cur.GetString(1);
            }
            // Cursor and connection are closed before the network awaits, so no database handle is
            // held across them.
            cur.Close();
            db.sqldb.Close();

            bool avaliacaoInfo = await mainLib.ConfereAvaliacao(niu);

            if (avaliacaoInfo)
            {
                // When avaliacaoInfo is false, avaliacaoDados keeps the freshly constructed model.
                avaliacaoDados = await mainLib.ObtemAvaliacaoApp(niu);
            }

            // The prompt appears when no rating data exists, or when Status is 2 and the next
            // display date equals today. DateTime.Equals compares exact ticks, so a stored date
            // carrying a time of day other than midnight never matches DateTime.Today.
            if (!avaliacaoInfo || (avaliacaoDados.Status == 2 && avaliacaoDados.ProximaDataExibicao.Equals(DateTime.Today)))        
            {
                AlertDialog.Builder alerta = new AlertDialog.Builder(context);
                // Starts as "AgoraNao", so dismissing the dialog without a button records the same
                // status as the "Agora não" button.
                string status = "AgoraNao";
                alerta.SetTitle("Curtindo o iCondominio?");
                alerta.SetMessage("Avalie-nos na Google Play!");
                alerta.SetPositiveButton("Avaliar", (senderAlert, args) =>
                {
                    context.StartActivity(new Intent(Intent.ActionView, Android.Net.Uri.Parse("market://details?id=com.Elberio.iCondominio")));
                    // Android calls the button handler before it dismisses the dialog, so the
                    // dismiss listener already sees "Avaliado".
                    status = "Avaliado";
                });
                alerta.SetNeutralButton("Agora não", (senderAlert, args) =>
                {
                    alerta.Dispose();
                    status = "AgoraNao";
                });

                alerta.SetNegativeButton("Não quero", (senderAlert, args) =>
                {
                    alerta.Dispose();
                    status = "Recusado";
                });

                // Dismissal follows every button press and every cancel, so the status is sent
                // exactly once per shown prompt. A next date left at DateTime.MinValue is replaced
                // by today.
                alerta.SetOnDismissListener(new OnDismissListener(() =>
                {
                    mainLib.AvaliarApp(niu, status, avaliacaoDados.ProximaDataExibicao != DateTime.MinValue ? avaliacaoDados.ProximaDataExibicao : DateTime.Today);
                }));

                alerta.Show();
            }        
            
        }

        /// <summary>
        /// Wraps a C# Action in Android's dismiss-listener interface. Deriving from
        /// Java.Lang.Object gives it the Java peer needed to hand it to the dialog.
        /// </summary>
        private sealed class OnDismissListener : Java.Lang.Object, IDialogInterfaceOnDismissListener
        {
            readonly Action action;

            public OnDismissListener(Action action)
            { 
                this.action = action; 
            }

            public void OnDismiss(IDialogInterface dialog)
            {
                action.Invoke();
            }
        }
    }
}
