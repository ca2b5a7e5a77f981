// The stand-in device: it does what Android does around the app (main thread, activity stack, layouts
// and strings from Resources/, dialogs, notifications, permissions, network, installed packages, the
// app's data folder) and reads the console commands that a person would give the phone.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Threading;
using System.Xml.Linq;
using Android.App;
using Android.Content;
using Android.Runtime;
using Android.Support.V7.App;
using Android.Support.V7.Widget;
using Android.Views;
using Android.Webkit;
using Android.Widget;
using Firebase.Messaging;

namespace Dispositivo
{
    public class Aparelho
    {
        private static readonly XNamespace A = "http://schemas.android.com/apk/res/android";

        private readonly Assembly app;
        private readonly Type classeR;
        private readonly string pastaApp;
        private readonly Dictionary<string, string> textos;
        private readonly ISharedPreferences estado;
        private readonly List<Activity> pilha = new List<Activity>();
        private readonly List<Notification> notificacoes = new List<Notification>();
        private readonly StringBuilder saida = new StringBuilder();
        private readonly LinhaPrincipal linha = new LinhaPrincipal();
        private AlertDialog dialogo;

        public static Aparelho Atual { get; private set; }

        public bool Rede { get; set; } = true;
        public string Pasta { get; }
        public string Pacote { get; }
        public string Versao { get; }
        public HashSet<string> Instalados { get; }
        /// <summary>
        /// This is always Success here, whereas on a device the Play services check can return an
        /// error code, such as service missing.
        /// </summary>
        public int ServicosPlay { get; } = Android.Gms.Common.ConnectionResult.Success;
        public string Token { get; }

        /// <summary>A device with the app of the given assembly installed; a new data folder is a new install.</summary>
        public Aparelho(string pasta, Assembly app)
        {
            Atual = this;
            Pasta = pasta;
            this.app = app;
            Directory.CreateDirectory(Path.Combine(pasta, "Documents"));
            Environment.SetEnvironmentVariable("HOME", pasta);
            pastaApp = Path.GetDirectoryName(app.Location);
            var manifesto = XElement.Load(Path.Combine(pastaApp, "Properties", "AndroidManifest.xml"));
            Pacote = (string)manifesto.Attribute("package");
            Versao = (string)manifesto.Attribute(A + "versionName");
            Instalados = new HashSet<string> { Pacote, "com.android.vending", "com.android.chrome" };
            classeR = app.GetType(app.GetCustomAttribute<ResourceDesignerAttribute>().FullName, true);
            textos = XElement.Load(Path.Combine(pastaApp, "Resources", "values", "Strings.xml"))
                .Elements("string").ToDictionary(e => (string)e.Attribute("name"), e => e.Value);
            Application.Context = new Application();
            estado = Application.Context.GetSharedPreferences("_aparelho", FileCreationMode.Private);
            Token = estado.GetString("token", null);
            if (Token == null)
            {
                // Here the token is a random id made once per data folder and never rotated. A
                // real Firebase token comes from the server and can change, which triggers
                // OnTokenRefresh.
                Token = Guid.NewGuid().ToString("N");
                estado.Edit().PutString("token", Token).Commit();
            }
        }

        private Activity Topo => pilha.LastOrDefault();

        /// <summary>Launches the activity as the launcher icon does, and tells what the screen shows.</summary>
        public string Abrir(Type atividade) => Rodar(() => Iniciar(new Intent(Application.Context, atividade)));

        /// <summary>Runs one console command, waits until the main thread is idle and tells what changed.</summary>
        public string Executar(string comando)
        {
            var partes = comando.Trim().Split(' ', 2);
            var resto = partes.Length > 1 ? partes[1] : "";
            var argumentos = resto.Split(' ', 2);
            switch (partes[0])
            {
                case "tela":
                    return Topo == null ? "[app fechado]\n" : Tela();
                case "digitar":
                    return NaTela(argumentos[0], v => ((TextView)v).Text = argumentos.Length > 1 ? argumentos[1] : "");
                case "tocar":
                    return NaTela(resto, v => v.Tocar());
                case "concluir":
                    return NaTela(resto, v => ((TextView)v).Concluir());
                case "botao":
                    var botao = dialogo?.Botoes.FirstOrDefault(b => b.Key == resto);
                    if (botao?.Key == null)
                    {
                        return "[recusado] nenhum botão " + resto + "\n";
                    }
                    return Rodar(() =>
                    {
                        var aberto = dialogo;
                        botao.Value.Value?.Invoke(aberto, new DialogClickEventArgs());
                        FecharDialogo(aberto);
                    });
                case "voltar":
                    return Rodar(() =>
                    {
                        if (dialogo != null)
                        {
                            FecharDialogo(dialogo);
                        }
                        else
                        {
                            Topo?.OnKeyDown(Keycode.Back, new KeyEvent());
                        }
                    });
                case "subir":
                    if ((Topo as AppCompatActivity)?.SupportActionBar?.Subir != true)
                    {
                        return "[recusado] a tela não tem o botão subir\n";
                    }
                    return Rodar(() => Topo.OnOptionsItemSelected(new ItemMenu(Android.Resource.Id.Home)));
                case "rede":
                    Rede = resto == "on";
                    return "[rede] " + resto + "\n";
                case "push":
                    var dados = new Dictionary<string, string> { { "Tip", argumentos[0] }, { "Cont", argumentos[1].Split(' ', 2)[0] } };
                    var texto = argumentos[1].Contains(' ') ? argumentos[1].Split(' ', 2)[1] : null;
                    var servico = app.GetTypes().Single(t => t.GetCustomAttributes<IntentFilterAttribute>()
                        .Any(f => f.Actions.Contains("com.google.firebase.MESSAGING_EVENT")));
                    return Rodar(() => ((FirebaseMessagingService)Activator.CreateInstance(servico)).OnMessageReceived(new RemoteMessage(dados, texto)));
                case "notificacao":
                    var ultima = notificacoes.LastOrDefault();
                    if (ultima == null)
                    {
                        return "[recusado] nenhuma notificação\n";
                    }
                    if (ultima.Cancelar)
                    {
                        notificacoes.Remove(ultima);
                    }
                    return Rodar(() => Iniciar(ultima.Acao.Intent));
                case "link":
                    return NaTela("webView", v => ((WebView)v).LoadUrl(resto));
                default:
                    return "[recusado] comando desconhecido: " + partes[0] + "\n";
            }
        }

        /// <summary>The console: one command a line until "sair" or the end of the input.</summary>
        public void Atender(TextReader entrada, TextWriter escrita)
        {
            string comando;
            while ((comando = entrada.ReadLine()) != null && comando.Trim() != "sair")
            {
                if (comando.Trim().Length > 0)
                {
                    escrita.Write(Executar(comando));
                }
            }
        }

        private string NaTela(string id, Action<View> acao)
        {
            if (Topo == null)
            {
                return "[recusado] o app está fechado\n";
            }
            if (dialogo != null)
            {
                return "[recusado] há um diálogo aberto\n";
            }
            var campo = classeR.GetNestedType("Id").GetField(id);
            var view = campo == null ? null : Topo.Conteudo.Procurar((int)campo.GetValue(null));
            if (view == null)
            {
                return "[recusado] " + id + " não está na tela\n";
            }
            if (view.Visibility != ViewStates.Visible)
            {
                return "[recusado] " + id + " está oculto\n";
            }
            return Rodar(() => acao(view));
        }

        private string Rodar(Action acao)
        {
            var antes = Topo;
            linha.Post(_ => acao(), null);
            linha.Esvaziar();
            if (Topo != antes)
            {
                saida.Append(Topo == null ? "[app fechado]\n" : Tela());
            }
            var texto = saida.ToString();
            saida.Clear();
            return texto;
        }

        internal void Postar(Action acao) => linha.Post(_ => acao(), null);

        internal void Iniciar(Intent intent)
        {
            // Here an intent without a class is only printed. Android would hand it to a matching
            // app, such as a browser for a web address, or throw ActivityNotFoundException.
            if (intent.Classe == null)
            {
                saida.Append("[link externo] " + intent.Dados + "\n");
                return;
            }
            int existente = pilha.FindIndex(a => a.GetType() == intent.Classe);
            // SingleTop is not checked: the matching activity and those above it are always
            // finished and a new one is created. Android, given ClearTop with SingleTop, keeps the
            // existing one and calls OnNewIntent.
            if (intent.Flags.HasFlag(ActivityFlags.ClearTop) && existente >= 0)
            {
                pilha.Skip(existente).ToList().ForEach(Finalizar);
            }
            if (Topo != null && Topo.GetType().GetCustomAttribute<ActivityAttribute>()?.NoHistory == true)
            {
                Finalizar(Topo);
            }
            var atividade = (Activity)Activator.CreateInstance(intent.Classe);
            atividade.Intent = intent;
            pilha.Add(atividade);
            atividade.Criar();
        }

        internal void Finalizar(Activity atividade)
        {
            // Here finishing only flags the activity and removes it from the stack. Unlike on
            // Android, no OnPause, OnStop or OnDestroy runs.
            atividade.IsFinishing = true;
            pilha.Remove(atividade);
        }

        internal void MostrarDialogo(AlertDialog novo)
        {
            dialogo = novo;
            saida.Append("[dialogo] " + novo.Titulo + ": " + novo.Mensagem + " " + string.Concat(novo.Botoes.Select(b => "[" + b.Key + "]")) + "\n");
        }

        private void FecharDialogo(AlertDialog aberto)
        {
            if (dialogo == aberto)
            {
                dialogo = null;
            }
            aberto.AoFechar?.OnDismiss(aberto);
        }

        internal void Notificar(Notification notificacao)
        {
            notificacoes.Add(notificacao);
            saida.Append("[notificacao] " + notificacao.Titulo + ": " + notificacao.Texto + "\n");
        }

        /// <summary>
        /// Every permission starts denied here, including normal ones that Android grants at
        /// install.
        /// </summary>
        internal bool Permitida(string permissao) => estado.GetBoolean(permissao, false);

        /// <summary>The device's user allows every permission asked.</summary>
        internal void PedirPermissoes(string[] permissoes)
        {
            // Android would show a prompt the user can refuse and then call
            // OnRequestPermissionsResult. This method asks nothing and makes no such call.
            saida.Append("[permissoes] " + string.Join(", ", permissoes) + " (permitidas)\n");
            var edicao = estado.Edit();
            foreach (var permissao in permissoes)
            {
                edicao.PutBoolean(permissao, true);
            }
            edicao.Commit();
        }

        internal string Texto(int id) => textos[NomeRecurso("String", id)];

        internal string NomeId(int id) => NomeRecurso("Id", id);

        private string NomeRecurso(string tipo, int valor) => classeR.GetNestedType(tipo).GetFields()
            .FirstOrDefault(f => (int)f.GetValue(null) == valor)?.Name ?? throw new InvalidOperationException(tipo + " " + valor + " não existe");

        /// <summary>Builds the views that Resources/layout/NAME.axml names; a missing layout or id fails loudly.</summary>
        internal View Inflar(Context context, int layout) =>
            Construir(XElement.Load(Path.Combine(pastaApp, "Resources", "layout", NomeRecurso("Layout", layout) + ".axml")), context);

        private View Construir(XElement elemento, Context context)
        {
            // Tags not listed, including custom view classes, become a plain ViewGroup here.
            // Android's LayoutInflater creates the named class or throws InflateException.
            View view = elemento.Name.LocalName.Split('.').Last() switch
            {
                "TextView" => new TextView(),
                "EditText" => new EditText(),
                "Button" => new Button(),
                "ProgressBar" => new ProgressBar(),
                "WebView" => new WebView(),
                "Toolbar" => new Toolbar(),
                "RecyclerView" => new RecyclerView(),
                _ => new ViewGroup()
            };
            view.Context = context;
            var id = (string)elemento.Attribute(A + "id");
            if (id != null)
            {
                var nome = id.Substring(id.IndexOf('/') + 1);
                view.Id = (int)(classeR.GetNestedType("Id").GetField(nome) ?? throw new InvalidOperationException("Resource.Id." + nome + " não existe")).GetValue(null);
            }
            var texto = (string)elemento.Attribute(A + "text");
            if (view is TextView textView && texto != null)
            {
                // Only @string/ references are resolved here. Other references, such as
                // @android:string/, stay as literal text, whereas Android resolves them.
                textView.Text = texto.StartsWith("@string/") ? textos[texto.Substring(8)] : texto;
            }
            view.Visibility = (string)elemento.Attribute(A + "visibility") switch
            {
                "gone" => ViewStates.Gone,
                "invisible" => ViewStates.Invisible,
                _ => ViewStates.Visible
            };
            view.Filhos.AddRange(elemento.Elements().Select(e => Construir(e, context)));
            return view;
        }

        private string Tela()
        {
            var tela = new StringBuilder("[tela] " + Topo.GetType().Name + "\n");
            Desenhar(Topo.Conteudo, "  ", tela);
            return tela.ToString();
        }

        private void Desenhar(View view, string margem, StringBuilder tela)
        {
            if (view == null)
            {
                return;
            }
            if (view.Id != 0)
            {
                var valor = view is TextView t ? "\"" + t.Text + "\"" : view is WebView w ? w.Url : view.GetType().Name;
                tela.Append(margem + NomeId(view.Id) + ": " + valor + (view.Visibility == ViewStates.Visible ? "" : " (oculto)") + "\n");
            }
            if (view is RecyclerView lista && lista.Adaptador != null)
            {
                for (int i = 0; i < lista.Adaptador.ItemCount; i++)
                {
                    // Every row gets a new holder and is bound each time the screen is printed. A
                    // real RecyclerView reuses holders and binds only the rows on screen.
                    var linhaLista = lista.Adaptador.OnCreateViewHolder(lista, 0);
                    lista.Adaptador.OnBindViewHolder(linhaLista, i);
                    tela.Append(margem + "  - " + string.Join(" | ", Textos(linhaLista.ItemView)) + "\n");
                }
            }
            foreach (var filho in view.Filhos)
            {
                Desenhar(filho, margem, tela);
            }
        }

        private static IEnumerable<string> Textos(View view) =>
            (view is TextView t ? new[] { t.Text } : new string[0]).Concat(view.Filhos.SelectMany(Textos));

        private class ItemMenu : IMenuItem
        {
            public ItemMenu(int itemId)
            {
                ItemId = itemId;
            }

            public int ItemId { get; }
        }

        /// <summary>The main thread: app code and every await continuation run here, one at a time.</summary>
        private class LinhaPrincipal : SynchronizationContext
        {
            private readonly Queue<(SendOrPostCallback, object)> fila = new Queue<(SendOrPostCallback, object)>();
            private int emCurso;

            public override void Post(SendOrPostCallback d, object state)
            {
                lock (fila)
                {
                    fila.Enqueue((d, state));
                    Monitor.PulseAll(fila);
                }
            }

            public override SynchronizationContext CreateCopy() => this;

            public override void OperationStarted()
            {
                lock (fila)
                {
                    emCurso++;
                }
            }

            public override void OperationCompleted()
            {
                lock (fila)
                {
                    emCurso--;
                    Monitor.PulseAll(fila);
                }
            }

            /// <summary>Runs the queued work until nothing is queued and no async void is running.</summary>
            public void Esvaziar()
            {
                var anterior = Current;
                SetSynchronizationContext(this);
                try
                {
                    while (true)
                    {
                        (SendOrPostCallback acao, object estado) item;
                        lock (fila)
                        {
                            // Queued work runs only while a command drains the queue. The wait
                            // covers async void methods, but a Task continuation posted after the
                            // queue empties waits for the next command, whereas Android's main
                            // looper runs all the time.
                            while (fila.Count == 0 && emCurso > 0)
                            {
                                Monitor.Wait(fila);
                            }
                            if (fila.Count == 0)
                            {
                                return;
                            }
                            item = fila.Dequeue();
                        }
                        item.acao(item.estado);
                    }
                }
                finally
                {
                    SetSynchronizationContext(anterior);
                }
            }
        }
    }
}
