/*
 * Signs in and asks for a new password through the simulated device's screens, then checks the
 * text the device prints and the state the stub server and the device database hold afterwards.
 * Each test builds its own Ambiente, so the port, the sessions and the data folder start fresh and
 * Dispose removes them.
 */
using System.Linq;
using ClassLibrary.Dao;
using ClassLibrary.Gerenciar;
using Xunit;

namespace Landevo.Tests
{
    /// <summary>Sign-in and password recovery on the device, against the stub server.</summary>
    public class EntrarTests : System.IDisposable
    {
        private readonly Ambiente a = new Ambiente();

        public void Dispose() => a.Dispose();

        [Fact]
        public void EntrarAbreOPortalGuardaASessaoERegistraOAparelho()
        {
            a.Abrir();
            var saida = a.Entrar();
            Assert.Contains("[tela] WebViewActivity", saida);
            Assert.Contains(a.Portal, saida);
            var db = new Database();
            db.CriarDatabase("Autologin");
            var cursor = db.GetRecordCursor();
            cursor.MoveToFirst();
            // Column 1 holds the NIU and column 2 the token, and the token must equal the new Guid
            // the stub issued at this sign-in.
            Assert.Equal(new[] { "1001", a.Servidor.Sessoes["1001"] }, new[] { cursor.GetString(1), cursor.GetString(2) });
            // The stub keeps the whole registration body under the NIU header, so "Push" is the
            // value the device sent.
            Assert.Equal(a.Aparelho.Token, (string)a.Servidor.Dispositivos["1001"]["Push"]);
        }

        [Fact]
        public void EntrarComSenhaErradaSemRedeOuSemServidor()
        {
            a.Abrir();
            Assert.Contains("[dialogo] Ops!: Usuário ou senha incorretos.", a.Fazer("digitar txtUsuario joao", "digitar txtSenha errada", "concluir txtSenha"));
            Assert.Contains("[tela] ErroConexaoActivity", a.Fazer("botao Ok", "rede off", "tocar btnEntrar"));
            Assert.Contains("[tela] MainActivity", a.Fazer("rede on", "tocar tentenovamente"));
            // With the listener closed the request cannot connect, and the screen reports
            // ERROR_HTTP instead of a refused login.
            a.Servidor.Parar();
            Assert.Contains("[dialogo] Atenção: " + Constante.ERROR_HTTP, a.Entrar());
        }

        [Fact]
        public void LembrarSenhaConheceSoOsEmailsCadastrados()
        {
            a.Abrir();
            a.Fazer("tocar btnEsqueci");
            Assert.Contains("[dialogo] Atenção: " + Constante.EMAIL_INEXISTENTE, a.Fazer("digitar email ninguem@exemplo.com", "tocar btnReceberSenha"));
            var enviado = a.Fazer("botao Ok", "digitar email joao@exemplo.com", "tocar btnReceberSenha");
            Assert.Contains("[tela] SenhaSucessoActivity", enviado);
            Assert.Contains(string.Format(Constante.RECEBERA_EMAIL, "joao@exemplo.com"), enviado);
            // Both attempts reach the stub, which replies with the number of users whose e-mail
            // matches (0, then 1), so the device asks the server about the unknown address too.
            Assert.Equal(2, a.Servidor.Pedidos.Count(p => p.Contains("LembrarSenha")));
        }
    }
}
