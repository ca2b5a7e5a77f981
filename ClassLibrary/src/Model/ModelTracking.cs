/*
 * RetornoDTO wraps one DadosDTO under Retorno, and DadosDTO carries Codigo, Descricao and Status
 * as strings.
 */
namespace ClassLibrary.Model
{
    public class ModelTracking
    {
        public class RetornoDTO
        {
            public DadosDTO Retorno { get; set; }
        }

        public class DadosDTO
        {
            public string Codigo { get; set; }
            public string Descricao { get; set; }
            public string Status { get; set; }
        }
    }
}
