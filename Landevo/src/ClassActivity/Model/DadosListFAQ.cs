using System.Collections.Generic;

namespace Landevo.ClassActivity.Model
{
    /// <summary>
    /// The entries that the FAQ list shows, in order.
    /// </summary>
    public class DadosListFAQ<T> : List<T>
    {
    }
}
