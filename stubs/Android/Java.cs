// Stand-in of the Java side of Mono.Android: the base of Java objects and java.util.regex, as far as
// the project calls them.
namespace Java.Lang
{
    /// <summary>Base of every Java object; a string converts to it as in Xamarin.</summary>
    public class Object
    {
        private readonly object valor;

        public Object()
        {
        }

        private Object(object valor)
        {
            this.valor = valor;
        }

        public static implicit operator Object(string texto) => new Object(texto);

        public override string ToString() => valor?.ToString() ?? base.ToString();
    }
}

namespace Java.Util.Regex
{
    public class Pattern : Java.Lang.Object
    {
        private readonly System.Text.RegularExpressions.Regex regex;

        public Pattern(string expressao)
        {
            regex = new System.Text.RegularExpressions.Regex("^(?:" + expressao + ")$");
        }

        public Matcher Matcher(string texto) => new Matcher(regex.IsMatch(texto ?? ""));
    }

    public class Matcher : Java.Lang.Object
    {
        private readonly bool casa;

        internal Matcher(bool casa)
        {
            this.casa = casa;
        }

        /// <summary>True when the whole text matches, as Java's matches().</summary>
        public bool Matches() => casa;
    }
}
