/*
 * Holds the device facts and push id, and turns them into string-keyed dictionaries whose keys
 * repeat the property names. A second class does the same for the NIU header. Both match the
 * Dictionary<string, object> body and headers that ConsumoApi takes.
 */
using System.Collections.Generic;

namespace ClassLibrary.Model
{
    /// <summary>
    /// Device facts and push id sent by the device registration, as its JSON body.
    /// </summary>
    public class ModelInfoCelular
    {
        public string SistemaOperacional { get; set; }
        public string versao { get; set; }
        public string fabricante { get; set; }
        public string modelo { get; set; }
        public string versaoaparelho { get; set; }
        public string Push { get; set; }

        /// <summary>
        /// Null properties stay in the dictionary as null values instead of being dropped, so the
        /// same six keys are always sent.
        /// </summary>
        public Dictionary<string, object> parametros()
        {
            return new Dictionary<string, object>
            {
                {"SistemaOperacional", SistemaOperacional},
                {"versao", versao},
                {"fabricante", fabricante},
                {"modelo", modelo},
                {"versaoaparelho", versaoaparelho},
                {"Push", Push}
            };
        }
    }

    /// <summary>
    /// Request headers of the device registration.
    /// </summary>
    public class HeaderInfoCelular
    {
        public string NIU { get; set; }

        public Dictionary<string, object> headers()
        {
            return new Dictionary<string, object>
            {
                {"NIU", NIU}
            };
        }
    }

    public class RetornoInfoCelular
    {
    }
}
