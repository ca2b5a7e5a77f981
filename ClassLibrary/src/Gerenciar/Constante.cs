namespace ClassLibrary.Gerenciar
{
    /// <summary>
    /// Texts, result codes and settings shared by the app and the library. The hosts, URLs and
    /// Sentry DSNs are settings: the start and the tests point them at the stub server.
    /// </summary>
    public class Constante
    {
        public static string URL_APP_HOST = "https://app.portal.example/";
        public static string URL_SERVICO_HOST = "https://servico.portal.example/";
        public static string URL_APP_HOST_DESENV = "https://app-desenv.portal.example/";
        public static string URL_SERVICO_HOST_DESENV = "https://servico-desenv.portal.example/";
        public static string URL_DADOS_CONDOMINIO = "https://servico.portal.example/api/Condominio/Dados";
        public static string URL_TRACKING = "http://apicorrespondencia.portal.example/api/Correspondencia/Detalhes/CodigoBarra?codigo=7011";
        public static string URL_LISTA_DOMINIOS = "https://servicoacesso.portal.example/Dominios/ListaDominios";
        public static string URL_CONFERE_AVALIACAO = "https://avaliacaoapp.portal.example/api/avaliacao/confere";
        public static string URL_OBTEM_AVALIACAO = "https://avaliacaoapp.portal.example/api/avaliacao/obtemStatus";
        public static string URL_MODIFICAR_AVALIACAO = "https://avaliacaoapp.portal.example/api/avaliacao/modificar";
        public static string RAVENCONDOPRO = "https://condopro@sentry.portal.example/1";
        public static string RAVENICONDOMINIO = "https://app@sentry.portal.example/2";

        public const string APPIDCONDOPRO = "condopro";
        /// <summary>Consecutive auto sign-ins the server refused; shared by every MainLib.</summary>
        public static int tentativaAutoLogin = 0;

        public const string ATENCAO = "Atenção";
        public const string OPS = "Ops!";
        public const string ERROR = "Erro";
        public const string OK = "Ok";
        public const string IRLOGIN = "Ir para o login";
        public const string TENTENOV = "Tentar novamente";
        public const string INFORMA_EMAIL = "Informe o seu e-mail.";
        public const string FORMATOINVALIDO = "O e-mail informado não é válido.";
        public const string USUARIO_SENHA_INVALIDO = "Informe o usuário e a senha.";
        public const string ERROR_HTTP = "Não foi possível falar com o servidor. Tente mais tarde.";
        public const string ERROR_CATCH = "Ocorreu um erro inesperado. Tente novamente.";
        public const string RECEBERA_EMAIL = "Você receberá em {0} um e-mail para cadastrar uma nova senha.";
        public const string EMAIL_INEXISTENTE = "Não há cadastro com este e-mail.";

        // Result codes: none of them looks like a URL, so callers can tell a code from a URL.
        public const string CATCH = "#FALHA#";
        public const string SEM_CONEXAO = "#SEM_CONEXAO#";
        public const string SEM_NIU = "#SEM_NIU#";
        public const string ERRO_USUARIO_INVALIDO = "USUARIO_INVALIDO";
        public const string ERRO_DADOS_INVALIDO = "DADOS_INVALIDOS";
    }
}
