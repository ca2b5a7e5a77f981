/*
 * Stores one login record in a local SQLite file and reads it back through Android's
 * SQLiteDatabase. CriarDatabase, called directly or through the named constructor, must run before
 * any other method, because they all use the sqldb handle it sets. Each operation catches
 * SQLiteException and writes the outcome into a shared status text instead of throwing, so the
 * caller reads Mensagem after a call to learn what happened. Read methods return cursors whose
 * columns follow the table definition: _IdBanco, NIU, Token and then the rest.
 */
using System;
using System.IO;

using Android.App;
using Android.Content;
using Android.Database;
using Android.Database.Sqlite;
using Android.Runtime;
using Android.Views;
using Android.Widget;
using Java.Lang;
using ClassLibrary.Model;

namespace ClassLibrary.Dao
{
    public class Database 
    {
        /// <summary>
        /// Text of the statement built by the most recent method; each call overwrites it.
        /// </summary>
        private string sqldb_query;
        /// <summary>
        /// Status of the most recent operation, either a success text or the SQLiteException
        /// message; it reflects only the last call.
        /// </summary>
        private string sqldb_mensagem;
        /// <summary>
        /// Set true only at the end of a CriarDatabase that threw no SQLiteException; later failing
        /// statements do not reset it.
        /// </summary>
        private bool sqldb_dispobanco;
        /// <summary>
        /// Null until CriarDatabase succeeds; every query method uses it, so the database must be
        /// opened first.
        /// </summary>
        public SQLiteDatabase sqldb { get; set; }
        public static string TABLE_LOGIN = "Autologin";
        public static string ID = "_IdBanco";
       
        /// <summary>
        /// Leaves the database unopened; CriarDatabase must be called before use, as MainLib does.
        /// </summary>
        public Database(){

            sqldb_mensagem = "";
            sqldb_dispobanco = false; //Se o banco de dados foi carregado para manipulação.
        }
        /// <summary>
        /// Opens or creates the named file at once; a failure shows only in Mensagem, and
        /// DatabaseDispoBanco stays false.
        /// </summary>
        public Database(string sqldb_nome){
            try 
            {
                sqldb_mensagem = "";
                sqldb_dispobanco = false; //Se o banco de dados foi carregado para manipulação.
                //Cria/abre o banco de dados.
                this.CriarDatabase(sqldb_nome);
            }
            catch (SQLiteException erro) 
            {
                sqldb_mensagem = erro.Message;
            }
        }
        public bool DatabaseDispoBanco 
        {
            get 
            {
                return sqldb_dispobanco;
            }
            set 
            {
                sqldb_dispobanco = value;
            }
        }
        public string Mensagem 
        {
            get
            {
                return sqldb_mensagem;
            }
            set 
            {
                sqldb_mensagem = value;
            }
        }
        //Criar banco de dados
        public void CriarDatabase(string sqldb_nome) 
        {
            try 
            {
                sqldb_mensagem = string.Empty;
                // The file sits in the app's Personal folder, so the same name always maps to the
                // same file, e.g. "Autologin" as MainLib uses.
                var sqldb_caminho = Path.Combine(System.Environment.GetFolderPath(System.Environment.SpecialFolder.Personal), sqldb_nome);
                bool criado = File.Exists(sqldb_caminho);
                // CREATE TABLE runs only when the file is missing; an existing file is opened as
                // is, on the expectation that it already holds the table.
                if (criado == false) 
                {
                    
                    sqldb = SQLiteDatabase.OpenOrCreateDatabase(sqldb_caminho, null);            
                    sqldb_query = "CREATE TABLE IF NOT EXISTS Autologin (_IdBanco INTEGER PRIMARY KEY AUTOINCREMENT, NIU VARCHAR, Token VARCHAR, TokenRefresh VARCHAR, errorCode VARCHAR, message VARCHAR, status int, Id VARCHAR);";
                    
                    sqldb.ExecSQL(sqldb_query);
                    sqldb_mensagem = "Banco de dados '" + sqldb_nome + "' criado com sucesso!";
                                        
                }
                else 
                {
                    sqldb = SQLiteDatabase.OpenDatabase(sqldb_caminho, null, DatabaseOpenFlags.OpenReadwrite);
                    sqldb_mensagem = "Banco de dados '" + sqldb_nome + "' carregado com sucesso!";
                }
                // Reached only when no SQLiteException was thrown, so true marks an opened handle.
                sqldb_dispobanco = true;
            }
            catch (SQLiteException erro) 
            {
                sqldb_mensagem = erro.Message;
            }
        }
        //C: Criar - Cria um novo registro no banco de dados.
        public void AddRegistro(ModelLogin mRetorno) 
        {
            // Clearing first keeps the table at one row, which MainLib relies on when it reads
            // only the first row. This call sits outside the try, but DeletarTodos catches its own
            // SQLiteException.
            DeletarTodos();
            try 
            {
                sqldb_query = "INSERT INTO Autologin (NIU, Token) VALUES (?, ?);";
                // Only NIU and Token are inserted; the other columns stay NULL. Null model values
                // are stored as empty strings.
                sqldb.ExecSQL(sqldb_query, new Java.Lang.Object[] { mRetorno.NIU ?? string.Empty, mRetorno.Token ?? string.Empty });
                sqldb_mensagem = "Registro salvo com sucesso!";
            }
            catch (SQLiteException erro) 
            {
                sqldb_mensagem = erro.Message;                
            }
        }
        //U: Atualizar - Altera um registro existente no banco.
        public void AlterarRegistro(ModelLogin mretorno)
        {
            try
            {
                // Overwrites every column of the row whose _IdBanco equals IDBanco; if no row
                // matches, nothing changes and the success message is still set.
                sqldb_query = "UPDATE Autologin SET NIU = ?, Token = ?, TokenRefresh = ?, errorCode = ?, message = ?, status = ?, id = ? WHERE _IdBanco = ?;";
                sqldb.ExecSQL(sqldb_query, new Java.Lang.Object[]
                {
                    mretorno.NIU ?? string.Empty,
                    mretorno.Token ?? string.Empty,
                    mretorno.TokenRefresh ?? string.Empty,
                    mretorno.errorCode ?? string.Empty,
                    mretorno.Message ?? string.Empty,
                    mretorno.Status.ToString(),
                    mretorno.Id ?? string.Empty,
                    mretorno.IDBanco.ToString()
                });
                sqldb_mensagem = "Registro (" + mretorno.IDBanco.ToString() + ") alterado com sucesso!";
            }
            catch (SQLiteException erro)
            {
                sqldb_mensagem = erro.Message;
            }
        }
        //D: Deletar - Remove um registro do banco de dados.
        public void DeletarRegistro(int iId) 
        {
            try 
            {
                // An id of 5 yields _IdBanco ='5'; SQLite converts the text to the integer key's
                // type before comparing.
                sqldb_query = "DELETE FROM Autologin WHERE _IdBanco ='" + iId.ToString() + "';";
                sqldb.ExecSQL(sqldb_query);
                sqldb_mensagem = "Registro " + iId.ToString() + " deletado com sucesso!";
            }
            catch (SQLiteException erro) 
            {
                sqldb_mensagem = erro.Message;
            }
        }
        //Deletar tudo
        public void DeletarTodos()
        {
            try
            {
                // Removes every row but keeps the table and its AUTOINCREMENT counter, so later
                // rows get new ids.
                sqldb_query = "DELETE FROM Autologin;";
                sqldb.ExecSQL(sqldb_query);
                sqldb_mensagem = "Todos Registros deletado com sucesso!";
            }
            catch (SQLiteException erro)
            {
                sqldb_mensagem = erro.Message;
            }
        }
        //R: Recupera Todos
        public ICursor GetRecordCursor() 
        {
            // The caller owns the returned cursor and must close it; null comes back when the
            // query threw, with the error in Mensagem.
            ICursor iCursor = null;
            try 
            {
                sqldb_query = "SELECT * FROM Autologin;";
                iCursor = sqldb.RawQuery(sqldb_query, null);
                if(iCursor == null)
                {
                    sqldb_mensagem = "Registro não encontrado!";
                }    
            }
            catch (SQLiteException erro)
            {
                sqldb_mensagem = erro.Message;
            }
            return iCursor;
        }
        public ICursor GetRecordCursor(string sColumn, string sValue) 
        {
            ICursor iCursor = null;
            try 
            {
                // The column name is quoted as an identifier, with inner double quotes doubled,
                // and the value is bound as a parameter. The trailing % makes LIKE a prefix match:
                // column "NIU" with value "12" finds NIU values starting with 12, ignoring ASCII
                // case. A null value becomes "%" and matches every non-null value.
                sqldb_query = "SELECT*FROM Autologin WHERE \"" + (sColumn ?? string.Empty).Replace("\"", "\"\"") + "\" LIKE ?;";
                iCursor = sqldb.RawQuery(sqldb_query, new string[] { sValue + "%" });
                if (iCursor == null)
                {
                    sqldb_mensagem = "Registro não encontrado!";
                }   
            }
            catch (SQLiteException erro) 
            {
                sqldb_mensagem = erro.Message;
            }
            return iCursor;
        }
    }
}
