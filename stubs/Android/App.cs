// Stand-in of Android.App: activities, services, the application context, alert dialogs and
// notifications, shown and run by the stand-in device (Dispositivo.Aparelho).
using System;
using System.Collections.Generic;
using Android.Content;
using Android.Content.PM;
using Android.OS;
using Android.Views;
using Dispositivo;

namespace Android.App
{
    [AttributeUsage(AttributeTargets.Class)]
    public sealed class ActivityAttribute : Attribute
    {
        public string Theme { get; set; }
        public ScreenOrientation ScreenOrientation { get; set; }
        public bool NoHistory { get; set; }
    }

    [AttributeUsage(AttributeTargets.Class)]
    public sealed class ServiceAttribute : Attribute
    {
    }

    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
    public sealed class IntentFilterAttribute : Attribute
    {
        public IntentFilterAttribute(string[] actions)
        {
            Actions = actions;
        }

        public string[] Actions { get; }
    }

    public class Application : Context
    {
        public static Context Context { get; internal set; }
    }

    public class Service : Context
    {
    }

    public class Activity : Context
    {
        public Intent Intent { get; internal set; }
        public Window Window { get; } = new Window();
        public bool IsFinishing { get; internal set; }
        internal View Conteudo { get; private set; }

        protected virtual void OnCreate(Bundle savedInstanceState)
        {
        }

        internal void Criar() => OnCreate(null);

        public void SetContentView(int layoutResID) => Conteudo = Aparelho.Atual.Inflar(this, layoutResID);

        public T FindViewById<T>(int id) where T : View => Conteudo.FindViewById<T>(id);

        public void Finish() => Aparelho.Atual.Finalizar(this);

        public virtual bool OnOptionsItemSelected(IMenuItem item) => false;

        /// <summary>Back finishes the activity, as Android's default does.</summary>
        public virtual bool OnKeyDown(Keycode keyCode, KeyEvent e)
        {
            if (keyCode == Keycode.Back)
            {
                Finish();
                return true;
            }
            return false;
        }
    }

    public class AlertDialog : Java.Lang.Object, IDialogInterface
    {
        internal string Titulo;
        internal string Mensagem;
        internal readonly List<KeyValuePair<string, EventHandler<DialogClickEventArgs>>> Botoes =
            new List<KeyValuePair<string, EventHandler<DialogClickEventArgs>>>();
        internal IDialogInterfaceOnDismissListener AoFechar;

        public void Show() => Aparelho.Atual.MostrarDialogo(this);

        public class Builder : Java.Lang.Object
        {
            private readonly AlertDialog dialogo = new AlertDialog();

            public Builder(Context context)
            {
            }

            public Builder SetTitle(string title)
            {
                dialogo.Titulo = title;
                return this;
            }

            public Builder SetMessage(string message)
            {
                dialogo.Mensagem = message;
                return this;
            }

            /// <summary>
            /// Positive, neutral and negative buttons all go into one list in the order they are
            /// added, and a second call adds a second button. Android keeps one button of each
            /// kind, places it by kind and lets a later call replace it.
            /// </summary>
            public Builder SetPositiveButton(string text, EventHandler<DialogClickEventArgs> handler) => Botao(text, handler);

            public Builder SetNeutralButton(string text, EventHandler<DialogClickEventArgs> handler) => Botao(text, handler);

            public Builder SetNegativeButton(string text, EventHandler<DialogClickEventArgs> handler) => Botao(text, handler);

            private Builder Botao(string text, EventHandler<DialogClickEventArgs> handler)
            {
                dialogo.Botoes.Add(new KeyValuePair<string, EventHandler<DialogClickEventArgs>>(text, handler));
                return this;
            }

            public Builder SetOnDismissListener(IDialogInterfaceOnDismissListener listener)
            {
                dialogo.AoFechar = listener;
                return this;
            }

            /// <summary>
            /// Create hands back the dialog this builder fills, so every call gives the same
            /// object. Android's create builds a new dialog.
            /// </summary>
            public AlertDialog Create() => dialogo;

            public AlertDialog Show()
            {
                dialogo.Show();
                return dialogo;
            }

            public void Dispose()
            {
            }
        }
    }

    public class Notification : Java.Lang.Object
    {
        internal string Titulo;
        internal string Texto;
        internal bool Cancelar;
        internal PendingIntent Acao;

        public class Builder : Java.Lang.Object
        {
            private readonly Notification notificacao = new Notification();

            public Builder(Context context)
            {
            }

            public Builder SetSmallIcon(int icon) => this;

            public Builder SetContentTitle(string title)
            {
                notificacao.Titulo = title;
                return this;
            }

            public Builder SetContentText(string text)
            {
                notificacao.Texto = text;
                return this;
            }

            public Builder SetAutoCancel(bool autoCancel)
            {
                notificacao.Cancelar = autoCancel;
                return this;
            }

            public Builder SetContentIntent(PendingIntent intent)
            {
                notificacao.Acao = intent;
                return this;
            }

            public Notification Build() => notificacao;
        }
    }

    public class NotificationManager : Java.Lang.Object
    {
        /// <summary>
        /// The id is ignored, so notifying twice with one id does not replace the first
        /// notification as it does on Android.
        /// </summary>
        public void Notify(int id, Notification notification) => Aparelho.Atual.Notificar(notification);
    }

    [Flags]
    public enum PendingIntentFlags
    {
        OneShot = 0x40000000
    }

    public class PendingIntent : Java.Lang.Object
    {
        internal Intent Intent;

        public static PendingIntent GetActivity(Context context, int requestCode, Intent intent, PendingIntentFlags flags) =>
            new PendingIntent { Intent = intent };
    }
}
