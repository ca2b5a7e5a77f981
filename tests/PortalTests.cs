/*
 * Tests the web-app screen reached after sign-in, and each test starts from an app the constructor
 * has already opened. Reopening with Ambiente.Abrir keeps the same data folder, which lets a
 * stored session and the rating prompt be tested across launches. The rating state lives in the
 * stub's Avaliacoes. StatusAvaliacao reads it, and the test writes to it directly to make a
 * postponed prompt come due.
 */
using System;
using Newtonsoft.Json.Linq;
using Xunit;

namespace Landevo.Tests
{
    /// <summary>The web app screen: auto sign-in, the rating prompt, push notifications and a page that fails.</summary>
    public class PortalTests : IDisposable
    {
        private readonly Ambiente a = new Ambiente();

        public PortalTests()
        {
            a.Abrir();
        }

        public void Dispose() => a.Dispose();

        /// <summary>
        /// This throws if NIU 1001 has no rating record, so it is read only after the prompt has
        /// been answered.
        /// </summary>
        private int StatusAvaliacao => (int)a.Servidor.Avaliacoes["1001"]["Status"];

        [Fact]
        public void ReabrirComSessaoEntraSozinho()
        {
            a.Fazer("digitar txtUsuario joao", "digitar txtSenha senha123", "concluir txtSenha", "botao Agora não");
            var reaberto = a.Abrir();
            Assert.Contains("[tela] WebViewActivity", reaberto);
            Assert.Contains(a.Portal, reaberto);
        }

        [Fact]
        public void AvaliacaoPerguntaSemRegistroOuQuandoAgoraNaoVenceHoje()
        {
            // With no rating record the "Curtindo" prompt appears. "Não quero" stores code 3, and
            // after that a reopen shows no dialog.
            Assert.Contains("[dialogo] Curtindo", a.Entrar());
            a.Fazer("botao Não quero");
            Assert.Equal(3, StatusAvaliacao);
            Assert.DoesNotContain("[dialogo]", a.Abrir());

            // A status of 2 dated today makes the prompt due again. "Avaliar" then opens the store
            // link and changes the status to 1.
            a.Servidor.Avaliacoes["1001"] = new JObject { ["Status"] = 2, ["ProximaDataExibicao"] = DateTime.Today };
            Assert.Contains("[dialogo] Curtindo", a.Abrir());
            Assert.Contains("[link externo] market://details?id=", a.Fazer("botao Avaliar"));
            Assert.Equal(1, StatusAvaliacao);
        }

        [Fact]
        public void NotificacaoDePushAbreOItemNoPortal()
        {
            a.Entrar();
            Assert.Contains("[notificacao] Landevo: Aviso", a.Fazer("botao Não quero", "push 12 34 Aviso"));
            var aberto = a.Fazer("notificacao");
            Assert.Contains("[tela] WebViewActivity", aberto);
            // The notification's 12 and 34 reach the portal URL the same way push data does in
            // AutoLogin.
            Assert.Contains(a.Portal + "&recurso=12&controle=34", aberto);
        }

        [Fact]
        public void PaginaSemRedeAbreErroDeConexaoQueRecarregaOEndereco()
        {
            a.Entrar();
            Assert.Contains("[tela] ErroConexaoActivity", a.Fazer("botao Não quero", "rede off", "link http://app.portal.example/Boletos"));
            // The retry loads the link that failed, not the portal's start address.
            Assert.Contains("webView: http://app.portal.example/Boletos", a.Fazer("rede on", "tocar tentenovamente"));
        }
    }
}
