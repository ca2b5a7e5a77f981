using System.Collections.Generic;
using System.Threading.Tasks;
using RestSharp;

namespace ClassLibrary.Servicos
{
    // The back-end services that MainLib calls, each a POST through ConsumoApi. Where a call takes
    // two dictionaries the first is the JSON body and the second the request headers.

    public class LoginService<T>
    {
        private readonly string url;

        public LoginService(string servicehost)
        {
            url = servicehost + "api/Login/Autenticar";
        }

        public LoginService(string servicehost, string administradora) : this(servicehost)
        {
            url += "?administradora=" + administradora;
        }

        public Task<T> Logar(Dictionary<string, object> corpo, Dictionary<string, object> cabecalhos)
        {
            return new ConsumoApi().RequestAsync<T>(url, Method.POST, corpo, cabecalhos);
        }
    }

    public class RedirecionaService<T>
    {
        private readonly string url;

        public RedirecionaService(string servicehost)
        {
            url = servicehost + "api/Login/Redireciona";
        }

        public Task<T> Redirecionar(Dictionary<string, object> corpo, Dictionary<string, object> cabecalhos)
        {
            return new ConsumoApi().RequestAsync<T>(url, Method.POST, corpo, cabecalhos);
        }
    }

    public class InfoCelularService<T>
    {
        private readonly string url;

        public InfoCelularService(string servicehost)
        {
            url = servicehost + "api/Dispositivo/Registrar";
        }

        public Task<T> InformacaoCel(Dictionary<string, object> corpo, Dictionary<string, object> cabecalhos)
        {
            return new ConsumoApi().RequestAsync<T>(url, Method.POST, corpo, cabecalhos);
        }
    }

    public class EmailService<T>
    {
        private readonly string url;

        public EmailService(string servicehost)
        {
            url = servicehost + "api/Login/LembrarSenha";
        }

        public Task<T> LembrarSenha(Dictionary<string, object> corpo, Dictionary<string, object> cabecalhos)
        {
            return new ConsumoApi().RequestAsync<T>(url, Method.POST, corpo, cabecalhos);
        }
    }

    public class ServicoNIU<T>
    {
        private readonly string url;

        public ServicoNIU(string servicehost)
        {
            url = servicehost + "api/Login/DesativarNIU";
        }

        public Task<T> DesativaNIU(Dictionary<string, object> corpo, Dictionary<string, object> cabecalhos)
        {
            return new ConsumoApi().RequestAsync<T>(url, Method.POST, corpo, cabecalhos);
        }
    }

    public class CondominioInfo<T>
    {
        private readonly string url;

        public CondominioInfo(string url)
        {
            this.url = url;
        }

        public Task<T> ObtemDadosCondominio(Dictionary<string, object> corpo)
        {
            return new ConsumoApi().RequestAsync<T>(url, Method.POST, corpo, null);
        }
    }

    public class TrackingService<T>
    {
        private readonly string url;

        public TrackingService(string url)
        {
            this.url = url;
        }

        public Task<T> Tracking(Dictionary<string, object> corpo)
        {
            return new ConsumoApi().RequestAsync<T>(url, Method.POST, corpo, null);
        }
    }

    public class AvalicaoService<T>
    {
        private readonly string url;

        public AvalicaoService(string url)
        {
            this.url = url;
        }

        public Task<T> Avaliar(Dictionary<string, object> corpo)
        {
            return new ConsumoApi().RequestAsync<T>(url, Method.POST, corpo, null);
        }
    }
}
