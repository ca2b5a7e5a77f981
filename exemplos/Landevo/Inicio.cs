// The start: does what the Android host does for the app. It points Constante's hosts and DSNs at
// the server address given, then launches MainActivity on the stand-in device, whose data folder is
// kept between runs, and reads the device's console commands.
using System;
using System.IO;
using System.Text.RegularExpressions;
using ClassLibrary.Gerenciar;
using Dispositivo;
using Landevo.ClassActivity;

namespace Landevo.Inicio
{
    public static class Inicio
    {
        public static void Main(string[] args)
        {
            Apontar(args[0]);
            var pasta = args.Length > 1 ? args[1] : Path.Combine(Path.GetTempPath(), "landevo-aparelho");
            var aparelho = new Aparelho(Path.GetFullPath(pasta), typeof(MainActivity).Assembly);
            Console.Write(aparelho.Abrir(typeof(MainActivity)));
            aparelho.Atender(Console.In, Console.Out);
        }

        /// <summary>Every host, URL and DSN of Constante keeps its path and key, on the given server.</summary>
        public static void Apontar(string servidor)
        {
            var endereco = new Uri(servidor);
            foreach (var campo in typeof(Constante).GetFields())
            {
                if (campo.GetValue(null) is string valor && Regex.IsMatch(valor, "^https?://") && !campo.IsLiteral)
                {
                    campo.SetValue(null, Regex.Replace(valor, @"^https?://([^@/]+@)?[^/]+", m => "http://" + m.Groups[1].Value + endereco.Authority));
                }
            }
        }
    }
}
