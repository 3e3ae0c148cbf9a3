/*
 * Runs the database setup once, shortly after the window loads. Load builds the script paths and
 * starts a timer, and the first tick stops it and starts the background worker. DoWork configures
 * a DatabaseCreator and runs it off the UI thread, and completion closes the form. Status text
 * reaches StatusLabel through the creator's Invoke calls.
 */
using System;
using System.Text;
using System.Windows.Forms;
using System.Threading;
using System.Data.OleDb;
using System.Data.SqlClient;

namespace Initializer4
{
    public partial class MainForm : Form
    {
        #region 멤버

        private String _appPath = "";                               // 응용 프로그램 경로

        private string _sqlBase   = "";                                 // 기본 스키마
        private string _sqlSp     = "";                                 // 저장 프로시저
        private string _sqlInit   = "";                                 // 초기 데이터

        #endregion

        public MainForm()
        {
            InitializeComponent();
        }

        #region 폼 이벤트

        private void MainForm_Load(object sender, EventArgs e)
        {
            // 1. 경로 정보 획득
            _appPath = Application.StartupPath;
            _sqlBase = string.Format(@"{0}\Schema\Schema.sql", _appPath);
            _sqlSp = string.Format(@"{0}\Schema\Sp.sql", _appPath);
            _sqlInit = string.Format(@"{0}\Schema\Initialize.sql", _appPath);

            // 2. 작업 시작
            InitTimer.Interval = 1000;
            // The one-second delay lets the form appear before work begins; the tick handler stops
            // the timer, so the work starts only once.
            InitTimer.Start();
        }

        #endregion

        private void InitTimer_Tick(object sender, EventArgs e)
        {
            InitTimer.Stop();

            backgroundWorker1.RunWorkerAsync();
        }

        /// <summary>
        /// 시작한다
        /// </summary>
        private void Start()
        {
            // 1. 객체 생성 및 설정
            DatabaseCreator creator = new DatabaseCreator(ConnStrInfo.Server, ConnStrInfo.Database, ConnStrInfo.UserId, ConnStrInfo.Password);
            creator.Schema = _sqlBase;
            creator.StoredProcedure = _sqlSp;
            creator.Initialize = _sqlInit;
            // -1 ends the loop; every other key k maps to {app}\Schema\Update{k}.sql, so 450 gives
            // ...\Schema\Update450.sql, and keys must be unique or Add throws.
            int[] updateKeys = { 401, 450, 451, 452, 460, 461, 463, -1 };
            for (int i = 0; updateKeys[i] != -1;i++ )
            {
                creator.Update.Add(updateKeys[i], string.Format(@"{1}\Schema\Update{0}.sql", updateKeys[i], _appPath));
            }
            creator.AppPath = _appPath;
            creator.Encoding = Encoding.UTF8;
            creator.Displayer = StatusLabel;

            // 2. 데이터베이스 생성 시작
            creator.Start();

            // Keeps the worker busy for five seconds so the final status stays readable before
            // RunWorkerCompleted closes the form.
            Thread.Sleep(5000);
        }

        private void backgroundWorker1_DoWork(object sender, System.ComponentModel.DoWorkEventArgs e)
        {
            Start();
        }

        private void backgroundWorker1_RunWorkerCompleted(object sender, System.ComponentModel.RunWorkerCompletedEventArgs e)
        {
            Close();
        }
    }
}
