using System;
using System.IO;
using System.Linq;
using Android.App;
using Android.OS;
using ClassLibrary.Gerenciar;
using Dispositivo;
using Landevo.ClassActivity;
using Servidor;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Landevo.Tests
{
    /// <summary>
    /// One test's world: the stub server on a free port, Constante pointed at it as the start does,
    /// and a device with a fresh data folder.
    /// </summary>
    public sealed class Ambiente : IDisposable
    {
        public const string APP = Constante.APPIDCONDOPRO;
        public readonly ServidorHttp Servidor = new ServidorHttp();
        private readonly string pasta = Path.Combine(Path.GetTempPath(), "landevo-teste-" + Guid.NewGuid().ToString("N"));

        public Ambiente()
        {
            Inicio.Inicio.Apontar(Servidor.Endereco);
            Constante.tentativaAutoLogin = 0;
            Build.Manufacturer = "Samsung";
        }

        public Aparelho Aparelho { get; private set; }

        /// <summary>Turns the device on, on this test's data folder, without opening the app.</summary>
        public MainLib Ligar()
        {
            Aparelho = new Aparelho(pasta, typeof(MainActivity).Assembly);
            return new MainLib(Application.Context);
        }

        /// <summary>Opens the app as the launcher does; a second call reopens it on the same data.</summary>
        public string Abrir()
        {
            Ligar();
            return Aparelho.Abrir(typeof(MainActivity));
        }

        public string Fazer(params string[] comandos) => string.Concat(comandos.Select(Aparelho.Executar));

        public string Entrar(string senha = "senha123") =>
            Fazer("digitar txtUsuario joao", "digitar txtSenha " + senha, "tocar btnEntrar");

        public string Portal => "webView: http://app.portal.example/Account/Autentica?template=condopro&id=" + Servidor.Sessoes["1001"];

        public void Dispose()
        {
            Servidor.Parar();
            Directory.Delete(pasta, true);
        }
    }
}
