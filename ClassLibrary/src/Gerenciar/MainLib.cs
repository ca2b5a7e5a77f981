/*
 * Runs the app's login flows against remote services and keeps the session in the local Autologin
 * database. Login and AutoLogin first call ValidaInstalacao, which opens the database and empties
 * it on the first run after installation. Login then authenticates and can store NIU and Token;
 * both flows next ask the redirect service for the URL to open. The other data methods read NIU or
 * Token from the first stored row and post them to their services. AndroidInfo uses shared
 * preferences to report device details only when they change. Most failures are sent through
 * RavenClass and become Constante codes.
 */
using System;
using System.Threading.Tasks;
using Android.Content;
using ClassLibrary.Dao;
using ClassLibrary.Model;
using ClassLibrary.Servicos;
using Android.OS;
using System.Collections.Generic;
using Android.Database;
using System.Linq;
using Android.Preferences;
using Newtonsoft.Json;
using Android.App;

namespace ClassLibrary.Gerenciar
{
    public class MainLib
    {
        /// <summary>
        /// Used to read the default shared preferences in AndroidInfo, and passed to AuxiliarLib.
        /// </summary>
        Context context;
        /// <summary>
        /// Supplies the connectivity check and the device data attached to error reports.
        /// </summary>
        AuxiliarLib mAuxiliarLib;
        /// <summary>
        /// Set by Login to the URL the redirect service returned, before that URL is checked.
        /// </summary>
        public string Url { get; set; }
        /// <summary>
        /// Set by AutoLogin to the redirect URL before any push data is merged into the returned
        /// string.
        /// </summary>
        public string UrlAutenticada { get; set; }
        public MainLib(Context context)
        {
            this.context = context;
            mAuxiliarLib = new AuxiliarLib(context);
        }
        /// <summary>
        /// Returns null when the login or redirect call gives nothing or the redirect URL is empty,
        /// and the server result unchanged for an invalid user or invalid data. Otherwise it
        /// returns a ModelLogin whose Message holds a Constante code on failure, or whose URL holds
        /// the address to open.
        /// </summary>
        public async Task<ModelLogin> Login(string usuario, string senha, string servicehost, string versaoApp, string pushid, bool gravaDatabase, string appid, string idredireciona, string administradora)
        {
            ModelLogin mRetorno = new ModelLogin();
            try
            {
                // The parameterless constructor leaves it unopened; ValidaInstalacao opens it.
                Database db = new Database();
                ValidaInstalacao(db);
                if (mAuxiliarLib.ValidarConexao() == false)
                {
                    mRetorno.Message = Constante.SEM_CONEXAO;
                    return mRetorno;
                }
                LoginService<ModelLogin> lg;
                // An empty administradora selects the single-argument service, but its key is
                // still sent in the body with that null or empty value.
                if (string.IsNullOrEmpty(administradora))
                {
                    lg = new LoginService<ModelLogin>(servicehost);
                }
                else
                {
                    lg = new LoginService<ModelLogin>(servicehost, administradora);
                }
                var content = new Dictionary<string, object>
                {
                   {"APP",appid},
                   {"Login", usuario},
                   {"Senha", senha},
                   {"Administradora", administradora}
                };

                var result = await lg.Logar(content, null);
                if (result == null)
                {
                    return null;
                }
                // These two codes return the server's object as is, so the caller can show the
                // server's own error.
                if (result.errorCode == Constante.ERRO_USUARIO_INVALIDO || result.errorCode == Constante.ERRO_DADOS_INVALIDO)
                {
                    return result;
                }
                if (string.IsNullOrEmpty(result.NIU))
                {
                    mRetorno.Message = Constante.SEM_NIU;
                    return mRetorno;
                }
                // AddRegistro clears the table first, so saving replaces any stored login; the
                // device report for this NIU is then awaited and its result ignored.
                if (gravaDatabase)
                {
                    db.AddRegistro(result);
                    await AndroidInfo(result.NIU, servicehost, pushid);
                }
                //aqui entra o servico redireciona 
                RedirecionaService<ModelLogin> rd = new RedirecionaService<ModelLogin>(servicehost);
                var corpo = new Dictionary<string, object>
                {
                   {"Id", idredireciona},
                   {"VersaoAPP",versaoApp}
                };
                var cabecalhos = new Dictionary<string, object>
                {
                   {"NIU", result.NIU},
                   {"Token", result.Token}
                };
                // The redirect result replaces mRetorno, so nothing set on the earlier object
                // carries over.
                mRetorno = await rd.Redirecionar(corpo, cabecalhos);
                if (mRetorno != null)
                {
                    Url = mRetorno.URL;

                    if (string.IsNullOrEmpty(Url))
                    {
                        return null;
                    }
                    // A URL that does not contain the text http anywhere gets the CATCH code,
                    // while the returned object still carries that URL.
                    if (Url.Contains("http") == false)
                    {
                        mRetorno.Message = Constante.CATCH;
                        return mRetorno;
                    }
                    return mRetorno;
                }
                else
                {
                    return null;
                }
            }
            catch (Exception ex)
            {
                // The exception goes to the error service with the device data from AuxiliarLib;
                // the caller sees only the CATCH code.
                new RavenClass(Constante.RAVENICONDOMINIO).EnvioErro(ex, mAuxiliarLib.ObtemDados());
                mRetorno.Message = Constante.CATCH;
                return mRetorno;
            }
        }

        /// <summary>
        /// Returns the URL to open, or null when the redirect call or its URL comes back empty.
        /// Otherwise it returns a Constante code: SEM_NIU with no stored login, SEM_CONEXAO when
        /// offline, ERROR_HTTP on rejection, and CATCH for an exception inside the try.
        /// </summary>
        public async Task<string> AutoLogin(string servicehost, string pushid, Bundle pushData, string versaoApp, string appid, string idredireciona)
        {
            Database db = new Database();
            // This runs before the try, so exceptions raised while opening the database reach the
            // caller instead of becoming CATCH.
            ValidaInstalacao(db);
            try
            {
                ICursor cursor = db.GetRecordCursor();
                ModelLogin mRetorno = new ModelLogin();
                if (cursor.Count > 0)
                {
                    cursor.MoveToFirst();
                    // Column indexes follow the table definition: 0 is _IdBanco, 1 is NIU and 2 is
                    // Token.
                    mRetorno.IDBanco = cursor.GetInt(0);
                    mRetorno.NIU = cursor.GetString(1);
                    mRetorno.Token = cursor.GetString(2);
                }
                cursor.Close();
                // An empty table leaves NIU null, so the method ends here before any network call.
                if (mRetorno.NIU == null || mRetorno.NIU == string.Empty)
                {
                    return Constante.SEM_NIU;
                }
                if (mAuxiliarLib.ValidarConexao() == false)
                {
                    return Constante.SEM_CONEXAO;
                }
                await AndroidInfo(mRetorno.NIU, servicehost, pushid);

                RedirecionaService<ModelLogin> rd = new RedirecionaService<ModelLogin>(servicehost);
                var corpo = new Dictionary<string, object>
                {
                   {"Id", idredireciona},
                   {"VersaoAPP",versaoApp}
                };
                var cabecalhos = new Dictionary<string, object>
                {
                   {"NIU", mRetorno.NIU},
                   {"Token", mRetorno.Token}
                };
                var result = await rd.Redirecionar(corpo, cabecalhos);
                if (result == null)
                {
                    return null;
                }
                if (string.IsNullOrEmpty(result.errorCode) == false &&
                    result.errorCode.Equals(Constante.ERRO_USUARIO_INVALIDO))
                {
                    // Constante.tentativaAutoLogin is static, so the count spans calls for the
                    // life of the process. Starting from 0, the first three rejections raise it to
                    // 1, 2 and 3 and keep the stored login. The fourth finds 3, deletes the stored
                    // login and resets the count, so the next call returns SEM_NIU.
                    if (Constante.tentativaAutoLogin <= 2)
                    {
                        Constante.tentativaAutoLogin ++;
                        return Constante.ERROR_HTTP;
                    }
                    db.DeletarTodos();
                    Constante.tentativaAutoLogin = 0;
                    return Constante.ERROR_HTTP;
                }
                if (string.IsNullOrEmpty(result.URL)== false)
                {
                    UrlAutenticada = result.URL;

                    if (string.IsNullOrEmpty(UrlAutenticada))
                    {
                        return null;
                    }
                    // Same http text test as in Login, but here the rejection is reported as
                    // ERROR_HTTP.
                    if (UrlAutenticada.Contains("http") == false)
                    {
                        return Constante.ERROR_HTTP;
                    }
                    // With a push payload, the fixed authentication prefix is removed to leave the
                    // id, and the address is rebuilt with Tip as recurso and Cont as controle. For
                    // example, id 42 with Tip a and Cont b ends in id=42&recurso=a&controle=b.
                    // Missing keys give empty values, and a URL without that prefix is embedded
                    // whole as the id.
                    if (pushData != null)
                    {
                        UrlAutenticada = UrlAutenticada.Replace("http://app.portal.example/Account/Autentica?template=condopro&id=", "");
                        string recurso = pushData.GetString("Tip");
                        string controle = pushData.GetString("Cont");
                        return "http://app.portal.example/Account/Autentica?template=condopro&id=" + UrlAutenticada + "&recurso=" + recurso + "&controle=" + controle;
                    }
                    return UrlAutenticada;
                }
                else
                {
                    return null;
                }
            }
            catch (Exception ex)
            {
                new RavenClass(Constante.RAVENICONDOMINIO).EnvioErro(ex, mAuxiliarLib.ObtemDados());
                return Constante.CATCH;
            }
        }
        /// <summary>
        /// A missing NovaInstalacao key reads as true, which marks the first call after
        /// installation; the first block only stores that default. On that first run the database
        /// is opened and emptied and the flag is set to false, so auto-login cannot start from an
        /// older row. Later runs only open the database.
        /// </summary>
        private static void ValidaInstalacao(Database db)
        {
            //bloqueia autologin no primeiro login apos instalaçao
            var prefs = Application.Context.GetSharedPreferences("ValidaDB", FileCreationMode.Private);
            if (prefs.GetBoolean("NovaInstalacao", true))
            {
                var edt = prefs.Edit();
                edt.PutBoolean("NovaInstalacao", true);
                edt.Commit();
            }
            var novaInst = prefs.GetBoolean("NovaInstalacao", true);
            db.CriarDatabase("Autologin");
            if (novaInst)
            {
                db.DeletarTodos();
                var edt = prefs.Edit();
                edt.PutBoolean("NovaInstalacao", false);
                edt.Commit();
            }
        }
        /// <summary>
        /// Opens the database without ValidaInstalacao and returns null when no login is stored or
        /// the service returns nothing; this method catches no exceptions.
        /// </summary>
        public async Task<ModelDadosCondominio.DadosCondominioResult> DadosCondominio()
        {

            Database db = new Database();
            db.CriarDatabase("Autologin");
            ICursor cursor = db.GetRecordCursor();
            ModelLogin mRetorno = new ModelLogin();
            if (cursor.Count > 0)
            {
                cursor.MoveToFirst();
                mRetorno.NIU = cursor.GetString(1);
                // The NIU is already copied out, so the cursor is closed before the network call.
                cursor.Close();
                var content = new Dictionary<string, object>
                 {
                   {"NIU", mRetorno.NIU}
                };
                CondominioInfo<ModelDadosCondominio.DadosCondominio> cif = new CondominioInfo<ModelDadosCondominio.DadosCondominio>(Constante.URL_DADOS_CONDOMINIO);
                var result = await cif.ObtemDadosCondominio(content);
                if (result != null)
                {
                    return result.Result;
                }
            }
            cursor.Close();
            return null;
        }
        /// <summary>
        /// Sends device details only when any of them, the push id or the NIU differs from the last
        /// values stored, or when the last stored falha flag is true, so a failed send is retried.
        /// Returns true only when that send returned null.
        /// </summary>
        public async Task<bool> AndroidInfo(string NIU, string servicehost, string pushid)
        {
            ModelAndroidName an = new ModelAndroidName();
            InfoCelularService<RetornoInfoCelular> inf = new InfoCelularService<RetornoInfoCelular>(servicehost);
            ModelInfoCelular mCel = new ModelInfoCelular();
            HeaderInfoCelular headerInfo = new HeaderInfoCelular();
            bool falha = false;

            var prefs = PreferenceManager.GetDefaultSharedPreferences(context);
            var editor = prefs.Edit();
            // Missing preferences read as "0", so on a first run the stored values almost surely
            // differ and the details are sent.
            string padrao = "0";
            string SO = "Android_" + an.Name();
            string versao = Build.VERSION.Release;
            string fabricante = Build.Manufacturer;
            // Build.Brand is stored and sent as modelo, and Build.Model as versaoaparelho.
            string modelo = Build.Brand;
            string versaoaparelho = Build.Model;

            string prefso = prefs.GetString("SO", padrao);
            string prefversao = prefs.GetString("versao", padrao);
            string preffabricante = prefs.GetString("fabricante", padrao);
            string prefmodelo = prefs.GetString("modelo", padrao);
            string prefversaoaparelho = prefs.GetString("versaoaparelho", padrao);
            string prefpush = prefs.GetString("push", padrao);
            string prefNIU = prefs.GetString("NIU", padrao);
            bool preffalha = prefs.GetBoolean("falha", false);

            // The preffalha term retries a send that the previous attempt recorded as failed; a
            // successful one is not repeated while nothing changed.
            if (SO != prefso || versao != prefversao || preffabricante != fabricante || prefmodelo != modelo || prefversaoaparelho != versaoaparelho || prefpush != pushid || prefNIU != NIU || preffalha)
            {
                // The new values are stored with falha false before the send. Only a send that
                // returns null sets falha true afterwards, and that makes the next call send
                // again.
                editor.PutString("SO", SO);
                editor.PutString("versao", versao);
                editor.PutString("fabricante", fabricante);
                editor.PutString("modelo", modelo);
                editor.PutString("versaoaparelho", versaoaparelho);
                editor.PutString("push", pushid);
                editor.PutString("NIU", NIU);
                editor.PutBoolean("falha", falha);
                // Commit writes the edits synchronously; Apply then queues the same edits once
                // more.
                editor.Commit(); editor.Apply();
                mCel.SistemaOperacional = SO;
                mCel.versao = versao;
                mCel.fabricante = fabricante;
                mCel.modelo = modelo;
                mCel.versaoaparelho = versaoaparelho;
                mCel.Push = pushid;
                headerInfo.NIU = NIU;
                var result = await inf.InformacaoCel(mCel.parametros(), headerInfo.headers());
                if (result == null)
                {
                    falha = true;
                }
                else
                {
                    falha = false;
                }
                editor.PutBoolean("falha", falha);
                editor.Commit(); editor.Apply();
            }
            return falha;
        }
        /// <summary>
        /// Returns RECEBERA_EMAIL when the service reports at least one email sent and
        /// EMAIL_INEXISTENTE for zero. Any exception is reported and becomes CATCH.
        /// </summary>
        public async Task<string> LembrarSenha(string email, string url, string appid, string codAdministradora)
        {
            EmailService<ModelEmail> em = new EmailService<ModelEmail>(url);
            try
            {
                var content = new Dictionary<string, object>
                {
                    {"APP",appid},
                   {"Email", email},
                   { "Administradora", codAdministradora}
                };
                var result = await em.LembrarSenha(content, null);
                if (result.enviados > 0)
                {
                    return Constante.RECEBERA_EMAIL;
                }
                else
                {
                    return Constante.EMAIL_INEXISTENTE;
                }
            }
            catch (Exception ex)
            {
                new RavenClass(Constante.RAVENICONDOMINIO).EnvioErro(ex, mAuxiliarLib.ObtemDados());
                return Constante.CATCH;
            }
        }
        /// <summary>
        /// Sends the stored Token to the tracking service and returns its Retorno, or null with no
        /// stored login or no result. Like DadosCondominio, it skips ValidaInstalacao and catches
        /// nothing.
        /// </summary>
        public async Task<ModelTracking.DadosDTO> Tracking()
        {

            Database db = new Database();
            db.CriarDatabase("Autologin");
            ICursor cursor = db.GetRecordCursor();
            ModelLogin mRetorno = new ModelLogin();
            if (cursor.Count > 0)
            {
                cursor.MoveToFirst();
                mRetorno.Token = cursor.GetString(2);
                cursor.Close();
                var content = new Dictionary<string, object>
                 {
                   {"Token", mRetorno.Token}
                };
                TrackingService<ModelTracking.RetornoDTO> ts = new TrackingService<ModelTracking.RetornoDTO>(Constante.URL_TRACKING);
                var result = await ts.Tracking(content);
                if (result != null)
                {
                    return result.Retorno;
                }
            }
            cursor.Close();
            return null;
        }

        /// <summary>
        /// Synchronous GET whose body is deserialized with Json.NET; nothing in this method catches
        /// exceptions.
        /// </summary>
        public ModelDadosCondominio.ListaDominiosAthos ListaDominios()
        {
            var resultado = new ConsumoApi().Request(Constante.URL_LISTA_DOMINIOS, RestSharp.Method.GET);

            return  JsonConvert.DeserializeObject<ModelDadosCondominio.ListaDominiosAthos>(resultado);
        }


        /// <summary>
        /// Sends the stored NIU and Token to the NIU service for deactivation and ignores the
        /// result. Both values are read before the cursor is closed, and the stored row is left in
        /// place.
        /// </summary>
        public async Task InativarNIU()
        {
            try
            {
                Database db = new Database();
                db.CriarDatabase("Autologin");
                ICursor cursor = db.GetRecordCursor();
                if (cursor.Count > 0)
                {
                    cursor.MoveToFirst();
                    ServicoNIU<ModelLogin>  serv = new ServicoNIU<ModelLogin>(Constante.URL_SERVICO_HOST);
                    var content = new Dictionary<string, object>
                    {
                       {"NIU",cursor.GetString(1)},
                       {"Token",cursor.GetString(2)}
                    };
                    cursor.Close();

                    await serv.DesativaNIU(null, content);
                }
                cursor.Close();
            }
            catch (Exception ex)
            {
                // Errors here use the RAVENCONDOPRO key, unlike the login flows, which use
                // RAVENICONDOMINIO.
                new RavenClass(Constante.RAVENCONDOPRO).EnvioErro(ex, mAuxiliarLib.ObtemDados());
            }
        }
        /// <summary>
        /// Returns the service's boolean, or false after reporting any exception.
        /// </summary>
        public async Task<bool> ConfereAvaliacao(string niu)
        {
            try
            {
                var content = new Dictionary<string, object>
                {
                    {"niu",niu}
                };
                AvalicaoService<bool> serv = new AvalicaoService<bool>(
                    Constante.URL_CONFERE_AVALIACAO);
                return await serv.Avaliar(content);
            }
            catch (Exception ex)
            {
                new RavenClass(Constante.RAVENCONDOPRO).EnvioErro(ex, mAuxiliarLib.ObtemDados());
                return false;
            }
        }

        /// <summary>
        /// Unlike ConfereAvaliacao, this method lets exceptions reach the caller.
        /// </summary>
        public async Task<ModelAvaliacao> ObtemAvaliacaoApp(string niu)
        {
            var content = new Dictionary<string, object>
            {
                {"niu", niu}
            };
            AvalicaoService<ModelAvaliacao> serv = new AvalicaoService<ModelAvaliacao>(
                Constante.URL_OBTEM_AVALIACAO);
            return await serv.Avaliar(content);
        }

        /// <summary>
        /// Being async void, it gives callers nothing to await, so errors are handled only in its
        /// own catch. It sends today's date as data along with the chosen status and the next
        /// display date.
        /// </summary>
        public async void AvaliarApp(string niu, string status, DateTime proximaDataExibicao)
        {
            try
            {
                var content = new Dictionary<string, object>
                {
                    {"niu",niu},
                    {"status", status },
                    {"proximaDataExibicao", proximaDataExibicao },
                    {"data", DateTime.Today }
                };
                AvalicaoService<bool> serv = new AvalicaoService<bool>(
                    Constante.URL_MODIFICAR_AVALIACAO);
                await serv.Avaliar(content);
            }
            catch (Exception ex)
            {
                new RavenClass(Constante.RAVENCONDOPRO).EnvioErro(ex, mAuxiliarLib.ObtemDados());
            }
        }

    }
}
