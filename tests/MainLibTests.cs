/*
 * Calls MainLib directly, with no screens, against the stub server on a device that the
 * constructor turns on through Ambiente.Ligar. Login and AutoLogin wrap the library calls with
 * fixed app ids, push token and service host, so a test varies only what it is checking. Sessoes
 * counts rows in the device's Autologin table to show what the library keeps. The tests then read
 * the stub's public dictionaries and request log to confirm which calls arrived and what they
 * carried.
 */
using System;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Android.App;
using Android.OS;
using ClassLibrary.Dao;
using ClassLibrary.Gerenciar;
using ClassLibrary.Model;
using Xunit;

namespace Landevo.Tests
{
    /// <summary>MainLib's calls as the app and the library example make them, against the stub server.</summary>
    public class MainLibTests : IDisposable
    {
        private readonly Ambiente a = new Ambiente();
        private readonly MainLib lib;

        public MainLibTests()
        {
            lib = a.Ligar();
        }

        public void Dispose() => a.Dispose();

        private Task<ModelLogin> Login() =>
            lib.Login("joao", "senha123", Constante.URL_SERVICO_HOST, null, "push", true, Ambiente.APP, Ambiente.APP, "condopro");

        private Task<string> AutoLogin(Bundle pushData = null) =>
            lib.AutoLogin(Constante.URL_SERVICO_HOST, "push", pushData, null, Ambiente.APP, Ambiente.APP);

        /// <summary>
        /// A new Database is opened on each call, so the count shows what has been written to the
        /// device up to that point.
        /// </summary>
        private static int Sessoes()
        {
            var db = new Database();
            db.CriarDatabase("Autologin");
            return db.GetRecordCursor().Count;
        }

        [Fact]
        public async Task AutoLoginUsaASessaoGuardadaEApagaDepoisDeQuatroRecusas()
        {
            var login = await Login();
            // The stub builds the redirect URL from the session token, so AutoLogin with the
            // stored session gives the same URL as the sign-in did.
            Assert.Equal(login.URL, await AutoLogin());
            var push = new Bundle();
            push.PutString("Tip", "12");
            push.PutString("Cont", "34");
            // The push Bundle's Tip and Cont are appended as recurso and controle. For example,
            // Tip 12 and Cont 34 give "&recurso=12&controle=34".
            Assert.Equal(login.URL + "&recurso=12&controle=34", await AutoLogin(push));

            // The stub adds the NIU to Inativos, so SessaoValida fails and every later redirect is
            // refused.
            await lib.InativarNIU();
            // The first three refusals leave the stored row in place. The fourth removes it, and
            // after that AutoLogin has no NIU to send and returns SEM_NIU.
            for (int i = 0; i < 3; i++)
            {
                Assert.Equal(Constante.ERROR_HTTP, await AutoLogin());
                Assert.Equal(1, Sessoes());
            }
            Assert.Equal(Constante.ERROR_HTTP, await AutoLogin());
            Assert.Equal(0, Sessoes());
            Assert.Equal(Constante.SEM_NIU, await AutoLogin());
        }

        [Fact]
        public async Task ChamadasDoPortalDevolvemOQueOServidorTem()
        {
            // Before any sign-in the call gives null. After Login the stub finds user 1001 in
            // dados.json and returns its Condominio as the name.
            Assert.Null(await lib.DadosCondominio());
            await Login();
            Assert.Equal("Residencial Aurora", (await lib.DadosCondominio()).Nome);
            Assert.Equal("Aguardando retirada na portaria", (await lib.Tracking()).Status);
            Assert.Contains("condopro.portal.example", lib.ListaDominios().Dominios);

            Assert.False(await lib.ConfereAvaliacao("1001"));
            // AvaliarApp is not awaited, so the test polls the stub's Avaliacoes for up to 5
            // seconds before reading the rating back.
            lib.AvaliarApp("1001", "AgoraNao", DateTime.Today.AddDays(3));
            Assert.True(SpinWait.SpinUntil(() => a.Servidor.Avaliacoes.ContainsKey("1001"), 5000));
            Assert.True(await lib.ConfereAvaliacao("1001"));
            var avaliacao = await lib.ObtemAvaliacaoApp("1001");
            // The stub stores "AgoraNao" as code 2, and the date comes back as it was sent.
            Assert.Equal(2, avaliacao.Status);
            Assert.Equal(DateTime.Today.AddDays(3), avaliacao.ProximaDataExibicao);
        }

        [Fact]
        public async Task AndroidInfoReenviaSoOQueMudouOuFalhou()
        {
            int Registros() => a.Servidor.Pedidos.Count(p => p.Contains("Dispositivo/Registrar"));
            // Nothing answers at port 1, and that call returns true, while calls to the stub host
            // return false. Across these three calls only one registration reaches the stub.
            Assert.True(await lib.AndroidInfo("1001", "http://127.0.0.1:1/", "push"));
            Assert.False(await lib.AndroidInfo("1001", Constante.URL_SERVICO_HOST, "push"));
            Assert.False(await lib.AndroidInfo("1001", Constante.URL_SERVICO_HOST, "push"));
            Assert.Equal(1, Registros());

            // A new manufacturer, then a new push token, then a new NIU each count as a change, so
            // each call registers again: 1 + 3 = 4.
            Build.Manufacturer = "Motorola";
            await lib.AndroidInfo("1001", Constante.URL_SERVICO_HOST, "push");
            await lib.AndroidInfo("1001", Constante.URL_SERVICO_HOST, "outro");
            await lib.AndroidInfo("1002", Constante.URL_SERVICO_HOST, "outro");
            Assert.Equal(4, Registros());
            // Dispositivos keeps only the last body for each NIU, so 1001 shows the Motorola call
            // followed by the "outro" token.
            Assert.Equal("Motorola", (string)a.Servidor.Dispositivos["1001"]["fabricante"]);
            Assert.Equal("outro", (string)a.Servidor.Dispositivos["1001"]["Push"]);
        }

        [Fact]
        public void EnvioErroChegaAoSentry()
        {
            new RavenClass(Constante.RAVENICONDOMINIO).EnvioErro(new InvalidOperationException("falha de teste"), new AuxiliarLib(Application.Context).ObtemDados());
            // The stub records each event as "type: value" followed by the event's extra data as
            // compact JSON. That is why the entry starts with " {" after the message and includes
            // Pacote from ObtemDados.
            Assert.Contains(a.Servidor.Erros, e => e.StartsWith("System.InvalidOperationException: falha de teste {") && e.Contains("\"Pacote\":\"com.landevo.app\""));
        }
    }
}
