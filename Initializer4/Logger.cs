/*
 * Appends timestamped messages to install.log in the application's startup folder, creating the
 * folder and the file when they are missing. Each Write opens, appends to and closes the file by
 * itself, so entries from separate runs accumulate in the same file.
 */
using System;
using System.Windows.Forms;
using System.IO;
using System.Globalization;

namespace Initializer4
{
    class Logger
    {
        private DirectoryInfo _directory;
        private string _path = Application.StartupPath;

        /// <summary>
        /// 생성자
        /// </summary>
        public Logger()
        {
            CreateLogFolder();
        }

        /// <summary>
        /// 로그 폴더를 생성한다
        /// </summary>
        private void CreateLogFolder()
        {
            _directory = new DirectoryInfo(_path);
            if( !_directory.Exists )
                _directory.Create();
        }

        /// <summary>
        /// 메시지를 기록한다
        /// </summary>
        /// <param name="msg"></param>
        public void Write(string msg)
        {
            // A new file first gets two header lines: the program name and the creation time in
            // the invariant "u" universal sortable format.
            FileInfo info = new FileInfo(string.Format(@"{0}\install.log", _directory.FullName));
            if (!info.Exists)
            {
                FileStream fs = info.Create();
                fs.Close();

                #region 로그파일 헤더 작성 - W3C 로깅 형식
                using (StreamWriter header = info.AppendText())
                {
                    header.WriteLine("#Software: TabsMailer4 Initializer");
                    header.WriteLine("#Date: {0}",DateTime.Now.ToString("u", DateTimeFormatInfo.InvariantInfo));
                }
                #endregion
            }

            #region 로그 기록
            using (StreamWriter sw = info.AppendText())
            {
                // Each entry is the invariant long time (hours, minutes, seconds) followed by the
                // message, with no date.
                sw.WriteLine("{0} {1}", DateTime.Now.ToString("T", DateTimeFormatInfo.InvariantInfo), msg);
            }
            #endregion
        }
    }
}
