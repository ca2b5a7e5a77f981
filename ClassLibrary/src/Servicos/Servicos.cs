/*
 * ServicoApi<T> fixes one endpoint address when it is built. Its Enviar hands that address, the
 * body and the optional headers to a new ConsumoApi for a POST that yields a T. Each subclass only
 * forms its address, either a path appended to a service host or a complete URL, and exposes one
 * method that forwards to Enviar. The caller picks T, so nothing here ties a service to a reply
 * model.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using RestSharp;

namespace ClassLibrary.Servicos
{
    // The back-end services that MainLib calls, each a POST through ConsumoApi. Where a call takes
    // two dictionaries the first is the JSON body and the second the request headers.

    public abstract class ServicoApi<T>
    {
        private readonly string url;

        protected ServicoApi(string url)
        {
            this.url = url;
        }

        protected Task<T> Enviar(Dictionary<string, object> corpo, Dictionary<string, object> cabecalhos = null)
        {
            // A new ConsumoApi is created for every call, so requests share no client object here.
            return new ConsumoApi().RequestAsync<T>(url, Method.POST, corpo, cabecalhos);
        }
    }

    public class LoginService<T> : ServicoApi<T>
    {
        /// <summary>
        /// servicehost is joined to the path as it is, so it needs its trailing slash. Without one,
        /// the host would run straight into the "api" segment.
        /// </summary>
        public LoginService(string servicehost) : base(servicehost + "api/Login/Autenticar") { }

        /// <summary>
        /// This is the same endpoint as the other constructor, with administradora added as a query
        /// parameter.
        /// </summary>
        public LoginService(string servicehost, string administradora) : base(servicehost + "api/Login/Autenticar?administradora=" + administradora) { }

        public Task<T> Logar(Dictionary<string, object> corpo, Dictionary<string, object> cabecalhos) => Enviar(corpo, cabecalhos);
    }

    public class RedirecionaService<T> : ServicoApi<T>
    {
        public RedirecionaService(string servicehost) : base(servicehost + "api/Login/Redireciona") { }

        public Task<T> Redirecionar(Dictionary<string, object> corpo, Dictionary<string, object> cabecalhos) => Enviar(corpo, cabecalhos);
    }

    public class InfoCelularService<T> : ServicoApi<T>
    {
        public InfoCelularService(string servicehost) : base(servicehost + "api/Dispositivo/Registrar") { }

        public Task<T> InformacaoCel(Dictionary<string, object> corpo, Dictionary<string, object> cabecalhos) => Enviar(corpo, cabecalhos);
    }

    public class EmailService<T> : ServicoApi<T>
    {
        public EmailService(string servicehost) : base(servicehost + "api/Login/LembrarSenha") { }

        public Task<T> LembrarSenha(Dictionary<string, object> corpo, Dictionary<string, object> cabecalhos) => Enviar(corpo, cabecalhos);
    }

    public class ServicoNIU<T> : ServicoApi<T>
    {
        public ServicoNIU(string servicehost) : base(servicehost + "api/Login/DesativarNIU") { }

        public Task<T> DesativaNIU(Dictionary<string, object> corpo, Dictionary<string, object> cabecalhos) => Enviar(corpo, cabecalhos);
    }

    public class CondominioInfo<T> : ServicoApi<T>
    {
        /// <summary>
        /// This service and the two below take a complete address instead of a host, and they call
        /// Enviar without headers, so cabecalhos stays null.
        /// </summary>
        public CondominioInfo(string url) : base(url) { }

        public Task<T> ObtemDadosCondominio(Dictionary<string, object> corpo) => Enviar(corpo);
    }

    public class TrackingService<T> : ServicoApi<T>
    {
        public TrackingService(string url) : base(url) { }

        public Task<T> Tracking(Dictionary<string, object> corpo) => Enviar(corpo);
    }

    public class AvalicaoService<T> : ServicoApi<T>
    {
        public AvalicaoService(string url) : base(url) { }

        public Task<T> Avaliar(Dictionary<string, object> corpo) => Enviar(corpo);
    }
}
