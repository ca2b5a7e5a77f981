/*
 * Two settable values: an integer Status and a DateTime ProximaDataExibicao.
 */
using System;

namespace ClassLibrary.Model
{
    public class ModelAvaliacao
    {
        public int Status { get; set; }
        public DateTime ProximaDataExibicao { get; set; }
    }
}
