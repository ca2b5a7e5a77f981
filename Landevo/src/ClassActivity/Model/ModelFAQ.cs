/*
 * The two strings that RecyclerAdapter puts into one itemfaq row.
 */
namespace Landevo.ClassActivity.Model
{
    public class ModelFAQ
    {
        public string Texto { get; set; }
        public string Descricao { get; set; }
    }
}
