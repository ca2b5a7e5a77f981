// The library's example: signs in through MainLib on the given server (the stub server), then asks
// for the condominium data, the correspondence item and the domain list, deactivates the NIU and
// prints what each call returned. Arguments: server address, login, password.
using System;
using System.IO;
using System.Threading.Tasks;
using Android.App;
using ClassLibrary.Gerenciar;
using Dispositivo;
using Landevo;
using Landevo.ClassActivity;

namespace ClassLibrary.Exemplo
{
    public static class Exemplo
    {
        public static async Task Main(string[] args)
        {
            Landevo.Inicio.Inicio.Apontar(args[0]);
            new Aparelho(Path.Combine(Path.GetTempPath(), "landevo-exemplo"), typeof(MainActivity).Assembly);
            var lib = new MainLib(Application.Context);
            var administradora = Application.Context.GetString(Resource.String.exemplo_de_url_para_backlog);
            var login = await lib.Login(args[1], args[2], Constante.URL_SERVICO_HOST, "1.0", null, true, Constante.APPIDCONDOPRO, Constante.APPIDCONDOPRO, administradora);
            Console.WriteLine("Login: " + (login == null ? "sem resposta" : login.URL ?? login.Message));
            var condominio = await lib.DadosCondominio();
            Console.WriteLine("Condomínio: " + condominio?.Nome + ", " + condominio?.Endereco);
            var item = await lib.Tracking();
            Console.WriteLine("Correspondência " + item?.Codigo + ": " + item?.Descricao + " (" + item?.Status + ")");
            Console.WriteLine("Domínios: " + string.Join(", ", lib.ListaDominios().Dominios));
            await lib.InativarNIU();
            Console.WriteLine("NIU inativado; entrada automática: " + await lib.AutoLogin(Constante.URL_SERVICO_HOST, null, null, "1.0", Constante.APPIDCONDOPRO, Constante.APPIDCONDOPRO));
        }
    }
}
