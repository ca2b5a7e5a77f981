/*
 * Sends HTTP requests through RestSharp with a new client per call. Montar builds each request and
 * Conteudo reduces each response to its content string. Request returns that string as is, while
 * RequestAsync awaits the response and deserializes the string with Json.NET.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Newtonsoft.Json;
using RestSharp;

namespace ClassLibrary.Servicos
{
    /// <summary>
    /// Every HTTP call of the library: a JSON body and request headers, both optional. A reply that
    /// is not a success gives null content, and the typed call then gives default(T).
    /// </summary>
    public class ConsumoApi
    {
        public string Request(string url, Method metodo, Dictionary<string, object> corpo = null, Dictionary<string, object> cabecalhos = null)
        {
            return Conteudo(new RestClient(url).Execute(Montar(metodo, corpo, cabecalhos)));
        }

        public async Task<T> RequestAsync<T>(string url, Method metodo, Dictionary<string, object> corpo, Dictionary<string, object> cabecalhos)
        {
            var resposta = await new RestClient(url).ExecuteAsync(Montar(metodo, corpo, cabecalhos));
            var conteudo = Conteudo(resposta);
            // A successful reply with an empty body also yields default(T), such as null for a
            // class or 0 for int.
            return string.IsNullOrEmpty(conteudo) ? default(T) : JsonConvert.DeserializeObject<T>(conteudo);
        }

        private static RestRequest Montar(Method metodo, Dictionary<string, object> corpo, Dictionary<string, object> cabecalhos)
        {
            var request = new RestRequest(metodo);
            if (corpo != null)
            {
                // The body is serialized once into one JSON string and sent raw with that content
                // type; a null corpo sends no body.
                request.AddParameter("application/json", JsonConvert.SerializeObject(corpo), ParameterType.RequestBody);
            }
            // A null header dictionary counts as empty. Each value is converted to a string, and a
            // null value becomes an empty string.
            foreach (var cabecalho in cabecalhos ?? new Dictionary<string, object>())
            {
                request.AddHeader(cabecalho.Key, Convert.ToString(cabecalho.Value));
            }
            return request;
        }

        private static string Conteudo(IRestResponse resposta)
        {
            return resposta.IsSuccessful ? resposta.Content : null;
        }
    }
}
