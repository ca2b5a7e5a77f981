/*
 * Both methods read through the Context handed to the constructor. ValidarConexao asks the
 * ConnectivityManager for the active network, and ObtemDados builds a new five-entry map from the
 * package info and the Build fields on each call.
 */
using System.Collections.Generic;
using Android.Content;
using Android.Net;
using Android.OS;

namespace ClassLibrary.Gerenciar
{
    /// <summary>
    /// Device checks for the library: the network state and the facts sent with error reports.
    /// </summary>
    public class AuxiliarLib
    {
        Context context;
        public AuxiliarLib(Context context)
        {
            this.context = context;
        }

        public bool ValidarConexao()
        {
            var conexao = (ConnectivityManager)context.GetSystemService(Context.ConnectivityService);
            // ActiveNetworkInfo is null when there is no default network, so the null test gives
            // false before IsConnected is read.
            return conexao.ActiveNetworkInfo != null && conexao.ActiveNetworkInfo.IsConnected;
        }

        public Dictionary<string, string> ObtemDados()
        {
            return new Dictionary<string, string>
            {
                {"Pacote", context.PackageName},
                {"VersaoApp", context.PackageManager.GetPackageInfo(context.PackageName, 0).VersionName},
                {"Fabricante", Build.Manufacturer},
                {"Modelo", Build.Model},
                {"VersaoAndroid", Build.VERSION.Release}
            };
        }
    }
}
