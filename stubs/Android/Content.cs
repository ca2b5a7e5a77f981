// Stand-in of Android.Content and Android.Content.PM: contexts, intents, shared preferences, dialog
// callbacks and the package manager, working on the stand-in device (Dispositivo.Aparelho).
using System;
using System.Collections.Generic;
using System.IO;
using System.Text.Json;
using Android.Content.PM;
using Dispositivo;

namespace Android.Content
{
    public class Context : Java.Lang.Object
    {
        public const string InputMethodService = "input_method";
        public const string ConnectivityService = "connectivity";
        public const string NotificationService = "notification";

        public string PackageName => Aparelho.Atual.Pacote;

        public PackageManager PackageManager => new PackageManager();

        public void StartActivity(Intent intent) => Aparelho.Atual.Iniciar(intent);

        public string GetString(int resId) => Aparelho.Atual.Texto(resId);

        public ISharedPreferences GetSharedPreferences(string name, FileCreationMode mode) =>
            new Preferencias(Path.Combine(Aparelho.Atual.Pasta, "shared_prefs", name + ".json"));

        public Java.Lang.Object GetSystemService(string name) => name switch
        {
            InputMethodService => new Android.Views.InputMethods.InputMethodManager(),
            ConnectivityService => new Android.Net.ConnectivityManager(),
            NotificationService => new Android.App.NotificationManager(),
            _ => null
        };
    }

    public enum FileCreationMode
    {
        Private = 0
    }

    [Flags]
    public enum ActivityFlags
    {
        ClearTop = 0x04000000
    }

    public class Intent : Java.Lang.Object
    {
        public const string ActionView = "android.intent.action.VIEW";
        private readonly Dictionary<string, object> extras = new Dictionary<string, object>();

        public Intent(Context packageContext, Type type)
        {
            Classe = type;
        }

        /// <summary>
        /// The action is dropped and only the URI is kept, unlike Android's Intent, which stores
        /// the action.
        /// </summary>
        public Intent(string action, Android.Net.Uri uri)
        {
            Dados = uri;
        }

        internal Type Classe { get; }
        internal Android.Net.Uri Dados { get; }
        internal ActivityFlags Flags { get; private set; }

        public Intent SetFlags(ActivityFlags flags)
        {
            Flags = flags;
            return this;
        }

        public Intent PutExtra(string name, string value)
        {
            extras[name] = value;
            return this;
        }

        public Intent PutExtra(string name, Android.OS.Bundle value)
        {
            extras[name] = value;
            return this;
        }

        public string GetStringExtra(string name) => extras.GetValueOrDefault(name) as string;

        public Android.OS.Bundle GetBundleExtra(string name) => extras.GetValueOrDefault(name) as Android.OS.Bundle;
    }

    public interface ISharedPreferences
    {
        string GetString(string key, string defValue);
        bool GetBoolean(string key, bool defValue);
        ISharedPreferencesEditor Edit();
    }

    public interface ISharedPreferencesEditor
    {
        ISharedPreferencesEditor PutString(string key, string value);
        ISharedPreferencesEditor PutBoolean(string key, bool value);
        bool Commit();
        void Apply();
    }

    /// <summary>Shared preferences kept as one JSON file in the app's data folder.</summary>
    internal class Preferencias : ISharedPreferences, ISharedPreferencesEditor
    {
        private readonly string arquivo;
        private readonly Dictionary<string, string> pendentes = new Dictionary<string, string>();

        public Preferencias(string arquivo)
        {
            this.arquivo = arquivo;
        }

        private Dictionary<string, string> Ler() => File.Exists(arquivo)
            ? JsonSerializer.Deserialize<Dictionary<string, string>>(File.ReadAllText(arquivo))
            : new Dictionary<string, string>();

        public string GetString(string key, string defValue) => Ler().GetValueOrDefault(key, defValue);

        /// <summary>
        /// All values are kept as text, so reading a key written by PutString as a boolean parses
        /// that text: "true" gives true and other text throws FormatException. Android throws
        /// ClassCastException for a key of the wrong type.
        /// </summary>
        public bool GetBoolean(string key, bool defValue) => Ler().TryGetValue(key, out var v) ? bool.Parse(v) : defValue;

        public ISharedPreferencesEditor Edit() => new Preferencias(arquivo);

        public ISharedPreferencesEditor PutString(string key, string value)
        {
            pendentes[key] = value;
            return this;
        }

        public ISharedPreferencesEditor PutBoolean(string key, bool value) => PutString(key, value.ToString());

        public bool Commit()
        {
            var valores = Ler();
            foreach (var par in pendentes)
            {
                valores[par.Key] = par.Value;
            }
            pendentes.Clear();
            Directory.CreateDirectory(Path.GetDirectoryName(arquivo));
            File.WriteAllText(arquivo, JsonSerializer.Serialize(valores));
            return true;
        }

        /// <summary>
        /// Apply writes the file at once, as Commit does, while Android's Apply writes to disk in
        /// the background.
        /// </summary>
        public void Apply() => Commit();
    }

    public interface IDialogInterface
    {
    }

    public interface IDialogInterfaceOnDismissListener
    {
        void OnDismiss(IDialogInterface dialog);
    }

    public class DialogClickEventArgs : EventArgs
    {
    }
}

namespace Android.Content.PM
{
    public enum Permission
    {
        Denied = -1,
        Granted = 0
    }

    public enum ScreenOrientation
    {
        Portrait = 1
    }

    [Flags]
    public enum PackageInfoFlags
    {
        Activities = 1
    }

    public class PackageInfo : Java.Lang.Object
    {
        public string VersionName { get; internal set; }
    }

    public class PackageManager : Java.Lang.Object
    {
        /// <summary>Throws NameNotFoundException when the package is not installed on the device.</summary>
        public PackageInfo GetPackageInfo(string packageName, PackageInfoFlags flags)
        {
            var aparelho = Aparelho.Atual;
            if (!aparelho.Instalados.Contains(packageName))
            {
                throw new NameNotFoundException(packageName);
            }
            // Any installed package other than the device's own reports the fixed version "1.0"
            // here.
            return new PackageInfo { VersionName = packageName == aparelho.Pacote ? aparelho.Versao : "1.0" };
        }

        public class NameNotFoundException : Exception
        {
            public NameNotFoundException(string nome) : base(nome)
            {
            }
        }
    }
}
