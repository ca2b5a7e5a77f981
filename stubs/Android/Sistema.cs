// Stand-in of Android.OS, Android.Database (SQLite handed on to Microsoft.Data.Sqlite), Preferences,
// Net, Util, Manifest, Resource and Runtime, of Support v4's permission helpers, of Firebase and of
// Play Services, as far as the project calls them, with the stand-in device's state behind them.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using Android.Content;
using Android.Content.PM;
using Dispositivo;
using Microsoft.Data.Sqlite;

namespace Android
{
    public static class Manifest
    {
        public static class Permission
        {
            public const string PostNotifications = "android.permission.POST_NOTIFICATIONS";
            public const string ReadExternalStorage = "android.permission.READ_EXTERNAL_STORAGE";
            public const string WriteExternalStorage = "android.permission.WRITE_EXTERNAL_STORAGE";
            public const string ReadMediaImages = "android.permission.READ_MEDIA_IMAGES";
            public const string ReadMediaVideo = "android.permission.READ_MEDIA_VIDEO";
            public const string ReadMediaAudio = "android.permission.READ_MEDIA_AUDIO";
            public const string Camera = "android.permission.CAMERA";
        }
    }

    public static class Resource
    {
        public static class Id
        {
            public const int Home = 16908332;
        }

        public static class Drawable
        {
            public const int IcDialogInfo = 17301659;
        }
    }
}

namespace Android.Runtime
{
    [AttributeUsage(AttributeTargets.Assembly)]
    public sealed class ResourceDesignerAttribute : Attribute
    {
        public ResourceDesignerAttribute(string fullName)
        {
            FullName = fullName;
        }

        public string FullName { get; }
        public bool IsApplication { get; set; }
    }
}

namespace Android.OS
{
    public class Bundle : Java.Lang.Object
    {
        private readonly Dictionary<string, string> valores = new Dictionary<string, string>();

        public void PutString(string key, string value) => valores[key] = value;

        public string GetString(string key) => valores.GetValueOrDefault(key);
    }

    public enum BuildVersionCodes
    {
        N = 24
    }

    /// <summary>The stand-in device's facts; a test may change them.</summary>
    public static class Build
    {
        public static string Manufacturer = "Samsung";
        public static string Brand = "samsung";
        public static string Model = "SM-G930F";

        public static class VERSION
        {
            public static string Release = "7.0";
            public static BuildVersionCodes SdkInt = BuildVersionCodes.N;
        }
    }
}

namespace Android.Database
{
    public interface ICursor
    {
        int Count { get; }
        bool MoveToFirst();
        int GetInt(int columnIndex);
        string GetString(int columnIndex);
        void Close();
    }
}

namespace Android.Database.Sqlite
{
    public enum DatabaseOpenFlags
    {
        OpenReadwrite = 0
    }

    public class SQLiteException : Exception
    {
        public SQLiteException(string message) : base(message)
        {
        }
    }

    /// <summary>Hands on to Microsoft.Data.Sqlite; Android's bare ? parameters become SQLite's numbered ?1, ?2.</summary>
    public class SQLiteDatabase : Java.Lang.Object
    {
        private readonly SqliteConnection conexao;

        private SQLiteDatabase(string path, SqliteOpenMode modo)
        {
            conexao = new SqliteConnection(new SqliteConnectionStringBuilder { DataSource = path, Mode = modo }.ToString());
            Executar(conexao.Open);
        }

        public static SQLiteDatabase OpenOrCreateDatabase(string path, object factory) =>
            new SQLiteDatabase(path, SqliteOpenMode.ReadWriteCreate);

        public static SQLiteDatabase OpenDatabase(string path, object factory, DatabaseOpenFlags flags) =>
            new SQLiteDatabase(path, SqliteOpenMode.ReadWrite);

        public void ExecSQL(string sql) => ExecSQL(sql, new Java.Lang.Object[0]);

        public void ExecSQL(string sql, Java.Lang.Object[] bindArgs) =>
            Executar(() => Comando(sql, bindArgs.Select(a => a?.ToString()).ToArray()).ExecuteNonQuery());

        public void Close() => conexao.Close();

        public ICursor RawQuery(string sql, string[] selectionArgs)
        {
            var linhas = new List<object[]>();
            Executar(() =>
            {
                using var leitor = Comando(sql, selectionArgs ?? new string[0]).ExecuteReader();
                while (leitor.Read())
                {
                    var linha = new object[leitor.FieldCount];
                    leitor.GetValues(linha);
                    linhas.Add(linha);
                }
            });
            return new Cursor(linhas);
        }

        private SqliteCommand Comando(string sql, string[] args)
        {
            var comando = conexao.CreateCommand();
            int n = 0;
            comando.CommandText = Regex.Replace(sql, @"\?", m => "?" + ++n);
            for (int i = 0; i < args.Length; i++)
            {
                comando.Parameters.AddWithValue("?" + (i + 1), (object)args[i] ?? DBNull.Value);
            }
            return comando;
        }

        private static void Executar(Action acao)
        {
            try
            {
                acao();
            }
            catch (SqliteException erro)
            {
                throw new SQLiteException(erro.Message);
            }
        }

        private class Cursor : ICursor
        {
            private readonly List<object[]> linhas;
            private int posicao = -1;

            public Cursor(List<object[]> linhas)
            {
                this.linhas = linhas;
            }

            public int Count => linhas.Count;

            public bool MoveToFirst()
            {
                posicao = 0;
                return linhas.Count > 0;
            }

            public int GetInt(int columnIndex) => Convert.ToInt32(linhas[posicao][columnIndex]);

            public string GetString(int columnIndex) =>
                linhas[posicao][columnIndex] is DBNull ? null : Convert.ToString(linhas[posicao][columnIndex]);

            /// <summary>The rows were read when the query ran, so nothing is left open.</summary>
            public void Close()
            {
            }
        }
    }
}

namespace Android.Preferences
{
    public static class PreferenceManager
    {
        public static ISharedPreferences GetDefaultSharedPreferences(Context context) =>
            context.GetSharedPreferences(context.PackageName + "_preferences", FileCreationMode.Private);
    }
}

namespace Android.Net
{
    public class Uri : Java.Lang.Object
    {
        private readonly string texto;

        private Uri(string texto)
        {
            this.texto = texto;
        }

        public static Uri Parse(string uriString) => new Uri(uriString);

        public override string ToString() => texto;
    }

    public class NetworkInfo : Java.Lang.Object
    {
        /// <summary>
        /// This is always true here; the device's network state only decides, in
        /// ConnectivityManager, whether the object exists at all. Android reports the real
        /// connection state.
        /// </summary>
        public bool IsConnected => true;
    }

    public class ConnectivityManager : Java.Lang.Object
    {
        /// <summary>Null while the device has no network, as on Android.</summary>
        public NetworkInfo ActiveNetworkInfo => Aparelho.Atual.Rede ? new NetworkInfo() : null;
    }
}

namespace Android.Util
{
    public static class Patterns
    {
        public static readonly Java.Util.Regex.Pattern EmailAddress = new Java.Util.Regex.Pattern(
            @"[a-zA-Z0-9\+\._%\-]{1,256}@[a-zA-Z0-9][a-zA-Z0-9\-]{0,64}(\.[a-zA-Z0-9][a-zA-Z0-9\-]{0,25})+");
    }

    public static class Log
    {
        public static int Debug(string tag, string msg)
        {
            // Android's Log.d writes to the system log and returns the number of bytes written;
            // this one prints to the console and returns 0.
            Console.WriteLine("D/" + tag + ": " + msg);
            return 0;
        }
    }
}

namespace Android.Support.V4.Content
{
    public static class ContextCompat
    {
        public static Permission CheckSelfPermission(Context context, string permission) =>
            Aparelho.Atual.Permitida(permission) ? Permission.Granted : Permission.Denied;
    }
}

namespace Android.Support.V4.App
{
    public static class ActivityCompat
    {
        /// <summary>
        /// The request code is not passed on to the device, while Android hands it back with the
        /// result.
        /// </summary>
        public static void RequestPermissions(Android.App.Activity activity, string[] permissions, int requestCode) =>
            Aparelho.Atual.PedirPermissoes(permissions);
    }
}

namespace Android.Gms.Common
{
    public static class ConnectionResult
    {
        public const int Success = 0;
    }

    public class GoogleApiAvailability : Java.Lang.Object
    {
        public static GoogleApiAvailability Instance { get; } = new GoogleApiAvailability();

        public int IsGooglePlayServicesAvailable(Context context) => Aparelho.Atual.ServicosPlay;

        /// <summary>
        /// Any code other than Success counts as resolvable here, while Google's method says true
        /// only for some error codes.
        /// </summary>
        public bool IsUserResolvableError(int errorCode) => errorCode != ConnectionResult.Success;

        /// <summary>
        /// Google's method returns the code's constant name, such as SERVICE_MISSING; this one
        /// gives a fixed prefix followed by the number.
        /// </summary>
        public string GetErrorString(int errorCode) => "Google Play Services: erro " + errorCode;
    }
}

namespace Firebase
{
    public class FirebaseApp : Java.Lang.Object
    {
        public static FirebaseApp InitializeApp(Context context) => new FirebaseApp();
    }
}

namespace Firebase.Iid
{
    public class FirebaseInstanceId : Java.Lang.Object
    {
        public static FirebaseInstanceId Instance { get; } = new FirebaseInstanceId();

        public string Token => Aparelho.Atual.Token;
    }

    public class FirebaseInstanceIdService : Android.App.Service
    {
        public virtual void OnTokenRefresh()
        {
        }
    }
}

namespace Firebase.Messaging
{
    public class FirebaseMessagingService : Android.App.Service
    {
        public virtual void OnMessageReceived(RemoteMessage message)
        {
        }
    }

    public class RemoteMessage : Java.Lang.Object
    {
        private readonly Notification notificacao;

        internal RemoteMessage(IDictionary<string, string> data, string texto)
        {
            Data = data;
            notificacao = texto == null ? null : new Notification { Body = texto };
        }

        public IDictionary<string, string> Data { get; }

        public Notification GetNotification() => notificacao;

        public class Notification
        {
            public string Body { get; internal set; }
        }
    }
}
