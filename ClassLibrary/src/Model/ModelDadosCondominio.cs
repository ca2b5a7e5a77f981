/*
 * Three plain shapes. DadosCondominio wraps, under Result, a DadosCondominioResult that carries
 * Nome and Endereco, and ListaDominiosAthos holds a list of domain strings.
 */
using System.Collections.Generic;

namespace ClassLibrary.Model
{
    public class ModelDadosCondominio
    {
        public class DadosCondominio
        {
            public DadosCondominioResult Result { get; set; }
        }

        public class DadosCondominioResult
        {
            public string Nome { get; set; }
            public string Endereco { get; set; }
        }

        public class ListaDominiosAthos
        {
            public List<string> Dominios { get; set; }
        }
    }
}
