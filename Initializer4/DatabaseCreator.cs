/*
 * Brings a SQL Server database to its current schema by running script files over one connection
 * opened on master. Start first reads the stored version. When none is found, it creates the
 * database, runs the table script and then the seed data script. It then applies each update
 * script keyed above the version and finally runs the stored procedure script, which happens on
 * every run. Each step returns false with a message instead of throwing, Start turns that into an
 * exception, and any failure ends the run through SetChangeDisplay with the error text;
 * GetCommandList splits every script into batches at GO lines.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Windows.Forms;
using System.Data.SqlClient;
using System.IO;

namespace Initializer4
{
    /// <summary>
    /// Configured through write-only properties before Start is called: Schema, StoredProcedure,
    /// Initialize and the Update values are script file paths read with the Encoding set here, and
    /// AppPath is the folder whose Database subfolder receives the data and log files.
    /// </summary>
    class DatabaseCreator
    {
        private Logger _logger;
        private string _connectionString;

        private string _server;
        private string _database;
        private string _uid;
        private string _pwd;

        private string _schema = "";
        private string _storedProcedure = "";
        private string _initialize = "";
        /// <summary>
        /// Maps a schema version number to the path of the script that brings the database up to
        /// it; callers fill it through the Update getter.
        /// </summary>
        private Dictionary<int, string> _update;


        private string _appPath = "";

        private Encoding _encoding;
        private Control _displayer;

        #region 속성

        public string Schema
        {
            set { _schema = value; }
        }

        public string StoredProcedure
        {
            set { _storedProcedure = value; }
        }

        public string Initialize
        {
            set { _initialize = value; }
        }

        public Dictionary<int, string> Update
        {
            get { return _update; }
        }

        public string AppPath
        {
            set { _appPath = value; }
        }

        public Encoding Encoding
        {
            set { _encoding = value; }
        }

        public Control Displayer
        {
            set
            {
                // Only a Label is kept; any other control yields null, and then SetChangeDisplay
                // neither shows nor logs anything.
                _displayer = value as Label;
            }
        }
        #endregion

        /// <summary>
        /// 생성자
        /// </summary>
        /// <param name="server">서버</param>
        /// <param name="database">데이터베이스 이름</param>
        /// <param name="uid">사용자 ID</param>
        /// <param name="pwd">암호</param>
        public DatabaseCreator(string server, string database, string uid, string pwd)
        {
            _server = server;
            _database = database;
            _uid = uid;
            _pwd = pwd;

            _update = new Dictionary<int, string>();

            // The catalog is master, not the target database, so the connection opens even before
            // the target exists; the target is selected later with USE statements on this same
            // connection.
            _connectionString = string.Format("Data Source={0};Initial Catalog=master;User ID={1};Password={2};Persist Security Info=False;", _server, _uid, _pwd);
            _logger = new Logger();
        }

        /// <summary>
        /// 시작한다
        /// </summary>
        public void Start()
        {
            SqlConnection con = null;
            string errMsg = "";

            try
            {
                con = new SqlConnection(_connectionString);
                con.Open();

                // 1. 현재 스키마 버전을 알아낸다.
                string version = GetSchemaVersion(con);

                // An empty version means the database, table or row was not found.
                bool flag = false;

                // 2. 버전 정보가 전혀 없을 경우, 데이터베이스를 새로 생성한다.
                if (version == "")
                {
                    // 2.1 데이터베이스 생성
                    flag = CreateDatabase(con, ref errMsg);
                    if (!flag)
                        throw new Exception("데이터베이스 생성 실패: " + errMsg);

                    // 2.2 테이블 생성
                    flag = CreateTable(con, ref errMsg);
                    if (!flag)
                        throw new Exception("테이블 생성 실패: " + errMsg);

                    // 2.3 초기 데이터 생성
                    flag = InitializeDatabase(con, ref errMsg);
                    if (!flag)
                        throw new Exception("데이터베이스 초기화 실패: " + errMsg);
                }

                int n;
                // The version arrives as text; an empty string (fresh database), null or any
                // non-numeric value becomes 400, so every update keyed above 400 is applied. For
                // example, a stored "450" gives n = 450, and only scripts keyed 451 and up run.
                if (!int.TryParse(version, out n))
                    n = 400;

                // 3. 업데이트를 수행한다.
                flag = UpdateDatabase(con, n, ref errMsg);
                if (!flag)
                    throw new Exception(string.Format("데이터베이스 업데이트 실패 ({0}): {1}", version, errMsg));

                // 4. 저장 프로시저 생성
                flag = CreateStoredProcedure(con, ref errMsg);
                if (!flag)
                    throw new Exception("저장 프로시저 생성 실패: " + errMsg);

                // Reached only when every step succeeded, because each false result from a step
                // was turned into an exception that jumps to the catch below.
                SetChangeDisplay("모든 작업을 완료하였습니다.");

            }
            catch (Exception e)
            {
                // The screen only shows a fixed pointer to install.log, while the exception's own
                // message goes to the log file.
                SetChangeDisplay("[데이터베이스 오류] 설치폴더에서 install.log파일을 확인하시기 바랍니다.", e.Message);
            }
            finally
            {
                con.Close();
            }
        }



        /// <summary>
        /// 데이터베이스를 생성한다.
        /// </summary>
        /// <param name="conn">연결 객체</param>
        /// <param name="errorMessage">오류 정보</param>
        /// <returns>생성 성공 여부</returns>
        protected bool CreateDatabase(SqlConnection conn, ref string errorMessage)
        {
            try
            {
                // The name is escaped two ways because it is used in both roles below: ] is
                // doubled for bracketed identifiers and ' is doubled for quoted literals. For
                // example, a]b'c becomes [a]]b'c] in brackets and 'a]b''c' in quotes.
                string dbName = _database.Replace("]", "]]");
                string dbLiteral = _database.Replace("'", "''");
                string pathLiteral = _appPath.Replace("'", "''");

                string createQuery = "";
                createQuery = "CREATE DATABASE [{0}] ON PRIMARY ( NAME = '{2}_Data', FILENAME = '{1}\\Database\\{2}_Data.mdf' ) LOG ON ( NAME = '{2}_Log', FILENAME = '{1}\\Database\\{2}_Log.ldf' )";
                string CMD = string.Format(createQuery, dbName, pathLiteral, dbLiteral);

                // 1. 데이터베이스 생성 (이전 실행에서 만들어진 데이터베이스(1801)는 그대로 쓴다)
                SqlCommand command = new SqlCommand(CMD, conn);
                try
                {
                    command.ExecuteNonQuery();
                }
                catch (SqlException ex)
                {
                    if (ex.Number != 1801)
                        throw;
                }

                // 2. 설정 변경
                string AlterDefault = "ALTER DATABASE [{0}] SET RECOVERY SIMPLE, AUTO_SHRINK ON, AUTO_CLOSE ON ";
                // Simple recovery, auto-shrink and auto-close are set after creation and also
                // after a reused database, so both end up with the same options.
                CMD = string.Format(AlterDefault, dbName);
                command.CommandText = CMD;
                command.ExecuteNonQuery();

                // USE changes the database of this connection's session, so CreateTable and
                // InitializeDatabase, which run on the same connection right after, create their
                // objects in the new database rather than in master.
                CMD = string.Format("USE [{0}]", dbName);

                command.CommandText = CMD;
                command.ExecuteNonQuery();
            }
            catch (Exception e)
            {
                // Any failure, SQL or otherwise, becomes a false result plus its message; Start
                // then throws it with a step-specific prefix.
                errorMessage = e.Message;
                return false;
            }
            return true;
        }

        /// <summary>
        /// 테이블을 생성한다.
        /// </summary>
        /// <param name="conn">연결 객체</param>
        /// <param name="errorMessage">오류 정보</param>
        /// <returns>생성 성공 여부</returns>
        protected bool CreateTable(SqlConnection conn, ref string errorMessage)
        {
            try
            {
                // Batches run in file order on the shared connection; the first failing batch
                // stops the loop, and batches already run are not undone.
                List<string> commandList = GetCommandList(_schema, _encoding);
                SqlCommand command = new SqlCommand();
                command.Connection = conn;

                for (int i = 0; i < commandList.Count; i++)
                {
                    command.CommandText = commandList[i];
                    command.ExecuteNonQuery();
                }
            }
            catch (Exception e)
            {
                errorMessage = e.Message;
                return false;
            }
            return true;
        }

        /// <summary>
        /// 저장 프로시저를 생성한다.
        /// </summary>
        /// <param name="conn">연결 객체</param>
        /// <param name="errorMessage">오류 정보</param>
        /// <returns>생성 성공 여부</returns>
        protected bool CreateStoredProcedure(SqlConnection conn, ref string errorMessage)
        {
            try
            {
                // Runs on every Start after creation and updates, so the stored procedure script
                // is applied to new and existing databases alike.
                List<string> commandList = GetCommandList(_storedProcedure, _encoding);
                SqlCommand command = new SqlCommand();
                command.Connection = conn;
                for (int i = 0; i < commandList.Count; i++)
                {
                    command.CommandText = commandList[i];
                    command.ExecuteNonQuery();
                }
            }
            catch (Exception e)
            {
                errorMessage = e.Message;
                return false;
            }
            return true;
        }


        /// <summary>
        /// 초기 데이터를 입력한다.
        /// </summary>
        /// <param name="conn"></param>
        /// <param name="errorMessage"></param>
        /// <returns></returns>
        protected bool InitializeDatabase(SqlConnection conn, ref string errorMessage)
        {
            try
            {
                // Seed data runs only for a database that had no version, right after its tables
                // were created.
                List<string> commandList = GetCommandList(_initialize, _encoding);
                SqlCommand command = new SqlCommand();
                command.Connection = conn;
                for (int i = 0; i < commandList.Count; i++)
                {
                    command.CommandText = commandList[i];
                    command.ExecuteNonQuery();
                }
            }
            catch (Exception e)
            {
                errorMessage = e.Message;
                return false;
            }
            return true;

        }

        /// <summary>
        /// 데이터베이스를 업데이트한다.
        /// </summary>
        /// <param name="conn">커넥션 객체</param>
        /// <param name="version">버전</param>
        /// <param name="errorMessage">오류 정보</param>
        /// <returns>업데이트 성공 여부</returns>
        private bool UpdateDatabase(SqlConnection conn, int version, ref string errorMessage)
        {
            try
            {
                // Every script keyed above the current version runs and keys at or below it are
                // skipped; with version 452 and the keys MainForm registers, 460, 461 and 463 run.
                // This method writes no version itself.
                foreach (KeyValuePair<int, string> keyValue in _update)
                {
                    if (keyValue.Key > version)
                    {
                        List<string> commandList = GetCommandList(keyValue.Value, _encoding);
                        SqlCommand command = new SqlCommand();
                        command.Connection = conn;
                        for (int i = 0; i < commandList.Count; i++)
                        {
                            command.CommandText = commandList[i];
                            command.ExecuteNonQuery();
                        }
                    }
                }
            }
            catch (Exception e)
            {
                // A failure leaves earlier update scripts applied, and errorMessage carries only
                // the failing batch's message.
                errorMessage = e.Message;
                return false;
            }

            return true;
        }


        /// <summary>
        /// 쿼리들을 리스트로 반환한다.
        /// </summary>
        /// <param name="path">쿼리 파일의 경로</param>
        /// <returns>"GO"로 구분된 쿼리들의 리스트</returns>
        protected List<string> GetCommandList(string path, Encoding encoding)
        {
            // Reads the file line by line; a line that is exactly GO in any letter case ends the
            // current batch, and every other line is appended with CRLF. For example, "A", "go",
            // "B" gives the batches "A\r\n" and "B\r\n". A GO with surrounding spaces stays as
            // text, and two GO lines in a row add an empty batch.
            using (StreamReader sr = new StreamReader(path, encoding))
            {
                List<string> commandList = new List<string>();
                string query = "";
                string line;
                while ((line = sr.ReadLine()) != null)
                {
                    if (line.ToUpper() == "GO" && line.Length == 2)
                    {
                        commandList.Add(query);
                        query = "";
                    }
                    else
                    {
                        query += line;
                        query += "\r\n";
                    }
                }
                // Text after the last GO forms one more batch; a file ending in GO adds nothing
                // here.
                if (query != "")
                    commandList.Add(query);
                return commandList;
            }
        }


        /// <summary>
        /// 스키마 버전을 획득한다
        /// </summary>
        /// <param name="conn"></param>
        /// <returns></returns>
        protected string GetSchemaVersion(SqlConnection conn)
        {
            string version = "";

            try
            {
                // The USE runs in the same batch as the SELECT and stays in effect on the
                // connection afterwards, so when the database exists, later steps already target
                // it.
                string selectQuery = string.Format("USE [{0}] ", _database.Replace("]", "]]")) +
                    "SELECT gc_attr_value as version FROM dbo.GlobalConfig WHERE gc_attr_name='Version'";

                SqlCommand selectCommand = new SqlCommand(selectQuery, conn);
                SqlDataReader reader = selectCommand.ExecuteReader();
                // If several rows match, the last one read wins; a NULL or non-string value turns
                // version into null.
                while (reader.Read())
                {
                    version = reader["version"] as string;
                }
                reader.Close();

            }
            catch (SqlException e)
            {
                // 데이터베이스(911)나 버전 테이블(208)이 없을 때만 빈 버전을 돌려준다.
                if (e.Number != 911 && e.Number != 208)
                    throw;
            }
            return version;
        }

        /// <summary>
        /// 화면에 메시지를 출력한다.
        /// </summary>
        /// <param name="message">출력할 메시지</param>
        protected void SetChangeDisplay(string message)
        {
            // Invoke runs the assignment on the label's UI thread and waits for it, because
            // MainForm calls Start from a BackgroundWorker thread.
            if (_displayer != null)
                _displayer.Invoke((MethodInvoker)delegate { _displayer.Text = message; });
        }

        /// <summary>
        /// 화면에 메시지를 출력하고 이것을 로그 파일에 기록한다
        /// </summary>
        /// <param name="message">출력할 메시지</param>
        /// <param name="error">기록할 오류 메시지</param>
        protected void SetChangeDisplay(string message, string error)
        {
            if (_displayer != null)
            {
                _displayer.Invoke((MethodInvoker)delegate { _displayer.Text = message; });
                // The log write sits inside the null check, so without a display nothing is logged
                // either.
                _logger.Write(error);
            }
        }
    }
}
