// Replacement of the back-end HTTP services that MainLib calls (sign-in, redirect to the portal,
// device registration, password recovery, NIU deactivation, condominium data, correspondence, domain
// list, app rating) and of Sentry's event intake. State lives in memory, seeded from dados.json; every
// reply is computed from the request and that state. One printed line per request.
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace Servidor
{
    public class ServidorHttp
    {
        private const string PORTAL = "http://app.portal.example/Account/Autentica";
        private static readonly Dictionary<string, int> STATUS_AVALIACAO = new Dictionary<string, int>
        {
            { "Avaliado", 1 }, { "AgoraNao", 2 }, { "Recusado", 3 }
        };

        private readonly HttpListener ouvinte = new HttpListener();
        private readonly JObject dados;

        /// <summary>Current session token of each NIU.</summary>
        public Dictionary<string, string> Sessoes { get; } = new Dictionary<string, string>();
        public HashSet<string> Inativos { get; } = new HashSet<string>();
        /// <summary>Last device registration of each NIU.</summary>
        public Dictionary<string, JObject> Dispositivos { get; } = new Dictionary<string, JObject>();
        /// <summary>Rating record of each niu: Status and ProximaDataExibicao.</summary>
        public Dictionary<string, JObject> Avaliacoes { get; } = new Dictionary<string, JObject>();
        /// <summary>Each Sentry event received, as "type: message".</summary>
        public List<string> Erros { get; } = new List<string>();
        /// <summary>Each request, as "METHOD path status".</summary>
        public List<string> Pedidos { get; } = new List<string>();
        public int Porta { get; }
        public string Endereco => "http://127.0.0.1:" + Porta + "/";

        public ServidorHttp(int porta = 0)
        {
            if (porta == 0)
            {
                var livre = new TcpListener(IPAddress.Loopback, 0);
                livre.Start();
                porta = ((IPEndPoint)livre.LocalEndpoint).Port;
                livre.Stop();
            }
            Porta = porta;
            dados = JObject.Parse(File.ReadAllText(Path.Combine(AppContext.BaseDirectory, "dados.json")));
            ouvinte.Prefixes.Add(Endereco);
            ouvinte.Start();
            Task.Run(Atender);
        }

        public static void Main(string[] args)
        {
            var servidor = new ServidorHttp(int.Parse(args[0]));
            Console.WriteLine("servidor em " + servidor.Endereco);
            Thread.Sleep(Timeout.Infinite);
        }

        public void Parar() => ouvinte.Close();

        private async Task Atender()
        {
            while (ouvinte.IsListening)
            {
                HttpListenerContext contexto;
                try
                {
                    contexto = await ouvinte.GetContextAsync();
                }
                catch (Exception) when (!ouvinte.IsListening)
                {
                    return;
                }
                var pedido = contexto.Request;
                var corpo = Ler(pedido);
                int status = 200;
                JToken resposta;
                lock (this)
                {
                    resposta = Responder(pedido, corpo, ref status);
                    var linha = pedido.HttpMethod + " " + pedido.Url.AbsolutePath + " " + status;
                    Pedidos.Add(linha);
                    Console.WriteLine("[servidor] " + linha);
                }
                var bytes = Encoding.UTF8.GetBytes(resposta?.ToString(Formatting.None) ?? "");
                contexto.Response.StatusCode = status;
                contexto.Response.ContentType = "application/json";
                contexto.Response.OutputStream.Write(bytes, 0, bytes.Length);
                contexto.Response.Close();
            }
        }

        private static string Ler(HttpListenerRequest pedido)
        {
            Stream fluxo = pedido.InputStream;
            if (pedido.Headers["Content-Encoding"] == "gzip")
            {
                fluxo = new GZipStream(fluxo, CompressionMode.Decompress);
            }
            using var leitor = new StreamReader(fluxo, Encoding.UTF8);
            return leitor.ReadToEnd();
        }

        private JToken Responder(HttpListenerRequest pedido, string texto, ref int status)
        {
            var caminho = pedido.Url.AbsolutePath.TrimEnd('/');
            if (caminho.EndsWith("/envelope"))
            {
                return Sentry(texto);
            }
            var corpo = texto.Length > 0 ? JObject.Parse(texto) : new JObject();
            string niu = pedido.Headers["NIU"];
            string token = pedido.Headers["Token"];
            JToken resposta = caminho switch
            {
                "/api/Login/Autenticar" => Login(corpo),
                "/api/Login/Redireciona" => SessaoValida(niu, token)
                    ? new JObject { ["URL"] = PORTAL + "?template=" + corpo["Id"] + "&id=" + token }
                    : Recusa("Sessão inválida ou encerrada."),
                "/api/Dispositivo/Registrar" => string.IsNullOrEmpty(niu) ? null : Dispositivos[niu] = corpo,
                "/api/Login/LembrarSenha" => new JObject { ["enviados"] = Usuarios().Count(u => string.Equals((string)u["Email"], (string)corpo["Email"], StringComparison.OrdinalIgnoreCase)) },
                "/api/Login/DesativarNIU" => SessaoValida(niu, token) && Inativos.Add(niu) ? new JObject { ["NIU"] = niu } : Recusa("Sessão inválida ou encerrada."),
                "/api/Condominio/Dados" => Usuario("NIU", (string)corpo["NIU"]) is JObject u
                    ? new JObject { ["Result"] = new JObject { ["Nome"] = u["Condominio"], ["Endereco"] = u["Endereco"] } }
                    : null,
                "/api/Correspondencia/Detalhes/CodigoBarra" => SessaoValida(Sessoes.FirstOrDefault(s => s.Value == (string)corpo["Token"]).Key, (string)corpo["Token"])
                    ? dados["Correspondencias"].FirstOrDefault(c => (string)c["Codigo"] == pedido.QueryString["codigo"]) is JToken c ? new JObject { ["Retorno"] = c } : null
                    : null,
                "/Dominios/ListaDominios" => new JObject { ["Dominios"] = dados["Dominios"] },
                "/api/avaliacao/confere" => Avaliacoes.ContainsKey((string)corpo["niu"] ?? ""),
                "/api/avaliacao/obtemStatus" => Avaliacoes.GetValueOrDefault((string)corpo["niu"] ?? ""),
                "/api/avaliacao/modificar" => Avaliar(corpo),
                _ => null
            };
            if (resposta == null)
            {
                status = 404;
            }
            return resposta;
        }

        private JObject Login(JObject corpo)
        {
            if (new[] { "APP", "Login", "Senha", "Administradora" }.Any(c => string.IsNullOrEmpty((string)corpo[c])))
            {
                return new JObject { ["errorCode"] = "DADOS_INVALIDOS", ["message"] = "Informe o aplicativo, o usuário, a senha e a administradora." };
            }
            var usuario = Usuario("Login", (string)corpo["Login"]);
            if (usuario == null || (string)usuario["Senha"] != (string)corpo["Senha"])
            {
                return Recusa("Usuário ou senha incorretos.");
            }
            var niu = (string)usuario["NIU"];
            Sessoes[niu] = Guid.NewGuid().ToString("N");
            return new JObject { ["NIU"] = niu, ["Token"] = Sessoes[niu] };
        }

        /// <summary>Stores the status (Avaliado 1, AgoraNao 2, Recusado 3) and the date sent.</summary>
        private JToken Avaliar(JObject corpo)
        {
            if (!STATUS_AVALIACAO.TryGetValue((string)corpo["status"] ?? "", out int codigo))
            {
                return null;
            }
            Avaliacoes[(string)corpo["niu"]] = new JObject { ["Status"] = codigo, ["ProximaDataExibicao"] = corpo["proximaDataExibicao"] };
            return true;
        }

        private bool SessaoValida(string niu, string token) =>
            niu != null && token != null && Sessoes.GetValueOrDefault(niu) == token && !Inativos.Contains(niu);

        private static JObject Recusa(string mensagem) => new JObject { ["errorCode"] = "USUARIO_INVALIDO", ["message"] = mensagem };

        private IEnumerable<JToken> Usuarios() => dados["Usuarios"];

        private JToken Usuario(string campo, string valor) => Usuarios().FirstOrDefault(u => (string)u[campo] == valor);

        /// <summary>Sentry's envelope: a header line, then item header and payload lines.</summary>
        private JToken Sentry(string envelope)
        {
            foreach (var linha in envelope.Split('\n').Where(l => l.StartsWith("{")))
            {
                var evento = JObject.Parse(linha);
                foreach (var excecao in evento.SelectTokens("exception.values[*]"))
                {
                    var erro = excecao["type"] + ": " + excecao["value"] + " " + evento["extra"]?.ToString(Formatting.None);
                    Erros.Add(erro);
                    Console.WriteLine("[sentry] " + erro);
                }
            }
            return new JObject();
        }
    }
}
