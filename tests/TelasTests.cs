/*
 * Covers screens and helpers that need no server reply: first-launch permissions, input checks on
 * sign-in and password recovery, the FAQ, the offline retry screen, the local session table and
 * the installed-package check. Several tests assert that Servidor.Pedidos stays empty, which shows
 * the checks run on the device before any request is made. Tests that only need the Android
 * context call Ligar without opening a screen.
 */
using Android.App;
using ClassLibrary.Dao;
using ClassLibrary.Gerenciar;
using ClassLibrary.Model;
using Landevo.ClassActivity;
using Xunit;

namespace Landevo.Tests
{
    /// <summary>The screens that work with no server, driven through the device as a user would.</summary>
    public class TelasTests : System.IDisposable
    {
        private readonly Ambiente a = new Ambiente();

        public void Dispose() => a.Dispose();

        [Fact]
        public void PrimeiraAberturaPedePermissoesUmaVezESemDialogo()
        {
            var primeira = a.Abrir();
            Assert.Contains("[permissoes] " + Android.Manifest.Permission.PostNotifications, primeira);
            Assert.Contains(Android.Manifest.Permission.Camera, primeira);
            Assert.DoesNotContain("[dialogo]", primeira);
            Assert.Contains("txtUsuario", primeira);
            // The second opening uses the same data folder and asks for no permissions, so the
            // request is made only once per folder.
            Assert.DoesNotContain("[permissoes]", a.Abrir());
        }

        [Fact]
        public void EntrarSemUsuarioOuSenhaAvisaSemPedirAoServidor()
        {
            a.Abrir();
            Assert.Contains("[dialogo] Atenção: " + Constante.USUARIO_SENHA_INVALIDO, a.Fazer("tocar btnEntrar"));
            // Both fields empty and a missing password alone give the same warning, and neither
            // one sends a request.
            Assert.Contains("[dialogo] Atenção: " + Constante.USUARIO_SENHA_INVALIDO, a.Fazer("botao Ok", "digitar txtUsuario joao", "tocar btnEntrar"));
            Assert.Empty(a.Servidor.Pedidos);
        }

        [Fact]
        public void FAQMostraAsEntradasEFechaComVoltarESubir()
        {
            a.Abrir();
            var faq = a.Fazer("tocar btnFAQ");
            Assert.Contains("[tela] FAQActivity", faq);
            Assert.Contains("- Carla | 5550000001", faq);
            Assert.Contains("- Paulo | 5550000002", faq);
            Assert.Contains("[tela] MainActivity", a.Fazer("voltar"));
            a.Fazer("tocar btnFAQ");
            // Back ("voltar") and up ("subir") both return to the sign-in screen.
            Assert.Contains("[tela] MainActivity", a.Fazer("subir"));
        }

        [Fact]
        public void EsqueciValidaOEmailAntesDePedir()
        {
            a.Abrir();
            Assert.Contains("[tela] LembrarSenhaActivity", a.Fazer("tocar btnEsqueci"));
            Assert.Contains("[dialogo] Atenção: " + Constante.INFORMA_EMAIL, a.Fazer("tocar btnReceberSenha"));
            // "joao@exemplo" has no suffix after the domain, so it fails the format check. This
            // dialog's title is "Ops!", not "Atenção".
            Assert.Contains("[dialogo] Ops!: " + Constante.FORMATOINVALIDO, a.Fazer("botao Ok", "digitar email joao@exemplo", "tocar btnReceberSenha"));
            Assert.Empty(a.Servidor.Pedidos);
        }

        [Fact]
        public void SemRedeEsqueciAbreErroDeConexaoQueSoVoltaComRede()
        {
            a.Abrir();
            Assert.Contains("[tela] ErroConexaoActivity", a.Fazer("rede off", "tocar btnEsqueci"));
            // Retrying while the network is still off prints nothing, so the error screen stays
            // open.
            Assert.Equal("", a.Fazer("tocar tentenovamente"));
            Assert.Contains("[tela] MainActivity", a.Fazer("rede on", "tocar tentenovamente"));
        }

        [Fact]
        public void DatabaseGuardaUmaSessaoAlteraProcuraPorPrefixoEApaga()
        {
            a.Ligar();
            var db = new Database();
            db.CriarDatabase("Autologin");
            db.AddRegistro(new ModelLogin { NIU = "1001", Token = "t1" });
            db.AddRegistro(new ModelLogin { NIU = "1002", Token = "t2" });
            var cursor = db.GetRecordCursor();
            // Two additions leave one row, and the one kept is the later session (1002), so the
            // table holds a single session.
            Assert.Equal(1, cursor.Count);
            cursor.MoveToFirst();
            int id = cursor.GetInt(0);
            Assert.Equal("1002", cursor.GetString(1));

            // AlterarRegistro finds the row by IDBanco and replaces both the NIU and the token.
            db.AlterarRegistro(new ModelLogin { IDBanco = id, NIU = "1234", Token = "t3" });
            cursor = db.GetRecordCursor("NIU", "12");
            Assert.Equal(1, cursor.Count);
            cursor.MoveToFirst();
            Assert.Equal("t3", cursor.GetString(2));
            // "12" matches "1234" but "23" does not, so the search matches the start of the value
            // and not any part of it.
            Assert.Equal(0, db.GetRecordCursor("NIU", "23").Count);

            db.DeletarRegistro(id);
            Assert.Equal(0, db.GetRecordCursor().Count);
        }

        [Fact]
        public void IsAppInstalledConheceSoOsPacotesDoAparelho()
        {
            a.Ligar();
            var aux = new Auxiliar(Application.Context);
            Assert.True(aux.IsAppInstalled(Application.Context.PackageName));
            Assert.False(aux.IsAppInstalled("com.exemplo.naoinstalado"));
        }
    }
}
