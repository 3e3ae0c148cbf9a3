/*
 * Imports contacts from an uploaded delimited text file into the address book named by the
 * "addrBook" request parameter. The toolbar handler saves the upload to a temporary file.
 * InsertContactsFromFile then counts its lines for the progress bar and reads the file again. In
 * the second pass, the first line goes to HeaderFromFile, which records which contact property
 * each column feeds. Each later record is parsed by GetContact using that map and written through
 * one shared SQL connection. Errors and completion are reported to the browser as script blocks,
 * and the temporary file is deleted whatever the outcome.
 */
using System;
using System.IO;
using System.Web;
using System.Data.SqlClient;
using System.Text.RegularExpressions;
using TABS.Mailer.StgBase;
using Telerik.Web.UI;
using Telerik.Web.UI.Upload;

public partial class AddrBook_ImportContacts : System.Web.UI.Page
{
    /// <summary>
    /// One parsed row; a single instance is reused for every record and cleared after each save.
    /// </summary>
    protected class Contact
    {
        public string Name;
        public string Email;
        public string Subscribe;
        public string UserCol01;
        public string UserCol02;
        public string UserCol03;
        public string UserCol04;
        public string UserCol05;

        public Contact()
        {
            this.Reset();
        }


        /// <summary>
        /// Sets every value to empty except Subscribe, which defaults to "1". Any column a file
        /// lacks keeps these values.
        /// </summary>
        public void Reset()
        {
            this.Name = "";
            this.Email = "";
            this.Subscribe = "1";
            this.UserCol01 = "";
            this.UserCol02 = "";
            this.UserCol03 = "";
            this.UserCol04 = "";
            this.UserCol05 = "";
        }
    }

    #region page variables

    private Guid _addrBook;

    #endregion


    #region event handlers (page event)

    protected void Page_Load(Object sender, EventArgs e)
    {
        // Allows up to an hour per request, since large files are imported within the postback
        // itself.
        Server.ScriptTimeout = 3600;

        this._addrBook = WebParam.GetGuidParamValue("addrBook");

        if (!this.IsPostBack)
        {
            UploadProgressArea.Localization.UploadedFiles = "진행률: ";
            UploadProgressArea.Localization.CurrentFileName = "현재 갯수 ";
            UploadProgressArea.Localization.TotalFiles = "예상 전체 갯수:";
        }
    }

    #endregion

    #region event handlers (controls event)

    protected void DomainConnToolBar_ButtonClick(object sender, RadToolBarEventArgs e)
    {
        if (e.Item.Value == "Save" && this.FileUpload.HasFile)
        {
            string webTemp = GlobalConfig.WebTemp;
            // The file is saved under a new GUID with the original extension, so concurrent
            // uploads never collide.
            string fileName = string.Format("{0}\\{1}{2}", webTemp, Guid.NewGuid(), Path.GetExtension(FileUpload.FileName));
            FileUpload.SaveAs(fileName);

            InsertContactsFromFile(fileName);
        }
    }

    #endregion

    #region methods (actions)

    private void InsertContactsFromFile(string filePath)
    {
        RadProgressContext progress = RadProgressContext.Current;

        int line = 0;
        string text = "";

        try
        {
            // Splits only on commas followed by an even number of quotes up to the end of the
            // line, which means commas outside quotes. For example, "Kim, J",a@b gives "Kim, J"
            // and a@b.
            Regex regex = new Regex(@",(?=(?:[^""]*""[^""]*"")*(?![^""]*""))");

            using (StreamReader sr = new StreamReader(filePath, System.Text.Encoding.Default))
            {
                while ((text = sr.ReadLine()) != null)
                {
                    line++;
                }
            }

            // The first pass counted all lines; subtracting the header gives the record total used
            // for the percentage.
            int secondaryTotal = line - 1;
            progress.SecondaryTotal = secondaryTotal.ToString();

            using (StreamReader sr = new StreamReader(filePath, System.Text.Encoding.Default))
            {
                text = sr.ReadLine();
                line++;

                if (text != null)
                {
                    string[] fields = regex.Split(text);
                    this.HeaderFromFile(fields);
                    // The counter restarts so that progress and error messages count records after
                    // the header.
                    line = 0;

                    Contact contact = new Contact();
                    SqlConnection conn = new SqlConnection(GlobalConfig.ConnString);
                    try
                    {
                        conn.Open();

                        while ((text = sr.ReadLine()) != null)
                        {
                            // An odd number of quotes means a quoted field continues on the next
                            // physical line, so lines are joined until the quotes balance or the
                            // file ends. The line break itself is dropped.
                            while (!this.IsValidLine(text))
                            {
                                string nextLine = sr.ReadLine();
                                if (nextLine == null)
                                {
                                    break;
                                }
                                text += nextLine;
                            }

                            fields = regex.Split(text);

                            if (this.GetContact(fields, contact))
                            {
                                this.SaveContact(conn, contact);
                                contact.Reset();
                            }

                            progress.SecondaryValue = line.ToString();
                            // For example, record 50 of 200 gives Math.Round(0.25, 2) * 100 = 25.
                            double percent = Math.Round((double)line / secondaryTotal, 2) * 100;
                            progress.SecondaryPercent = percent.ToString();
                            progress.CurrentOperationText = line.ToString();

                            line++;

                            // A disconnected client ends the import early; the finally blocks
                            // still close the connection and delete the file.
                            if (!Response.IsClientConnected)
                            {
                                //Cancel button was clicked or the browser was closed, so stop processing
                                return;
                            }
                        }
                    }
                    finally
                    {
                        conn.Close();
                    }
                }
            }

            if (!this.ClientScript.IsClientScriptBlockRegistered(this.GetType(), "clientScript"))
            {
                ClientScript.RegisterClientScriptBlock(this.GetType(), "clientScript", @"UpdateAndExit()", true);
            }
        }
        catch (Exception ex)
        {
            // Any failure, including a non-numeric Subscribe value rejected by int.Parse, stops
            // the import. The message, record number and offending text are shown in an alert,
            // JavaScript-encoded so quotes in the data cannot break the script.
            string script = string.Format("alert('{0}, line {1} - {2}');", HttpUtility.JavaScriptStringEncode(ex.Message), line, HttpUtility.JavaScriptStringEncode(text));
            if (!this.ClientScript.IsClientScriptBlockRegistered(this.GetType(), "clientScript"))
            {
                ClientScript.RegisterClientScriptBlock(this.GetType(), "clientScript", script, true);
            }
        }
        finally
        {
            File.Delete(filePath);
        }
    }

    /// <summary>
    /// Column map filled by HeaderFromFile: entry i holds the property code for column i, from 1 to
    /// 8, or 0 for an ignored column. Headers can have at most 128 columns.
    /// </summary>
    private int[] _field = new int[128];
    private int _fi = 0;

    /// <summary>
    /// Header names are matched case-insensitively after surrounding quotes are trimmed. Unknown
    /// names still take a slot (code 0), so later columns keep their positions.
    /// </summary>
    protected void HeaderFromFile(string[] fields)
    {
        this._fi = 0;

        for (int i = 0; i < fields.Length; i++)
        {
            string fn = fields[i];
            fn = fn.Trim(new char[] {'"'});

            switch (fn.ToLower())
            {
                case "name":
                    this._field[this._fi++] = 1;
                    break;
                case "email":
                    this._field[this._fi++] = 2;
                    break;
                case "subscribe":
                    this._field[this._fi++] = 3;
                    break;
                case "usrcol01":
                    this._field[this._fi++] = 4;
                    break;
                case "usrcol02":
                    this._field[this._fi++] = 5;
                    break;
                case "usrcol03":
                    this._field[this._fi++] = 6;
                    break;
                case "usrcol04":
                    this._field[this._fi++] = 7;
                    break;
                case "usrcol05":
                    this._field[this._fi++] = 8;
                    break;
                default:
                    this._field[this._fi++] = 0;
                    break;
            }
        }
    }

    /// <summary>
    /// Copies each field into the property that the header map assigns to its position. An empty
    /// Subscribe field falls back to "1". It always returns true, so every record is saved.
    /// </summary>
    protected bool GetContact(string[] fields, Contact contact)
    {
        int fi = 0;

        for (int i = 0; i < fields.Length; i++, fi++)
        {
            string fd = fields[i];
            fd = fd.Trim(new char[] {'"'});

            switch (this._field[fi])
            {
                case 1:
                    contact.Name = fd;
                    break;
                case 2:
                    contact.Email = fd;
                    break;
                case 3:
                    contact.Subscribe = (fd != "" ? fd : "1");
                    break;
                case 4:
                    contact.UserCol01 = fd;
                    break;
                case 5:
                    contact.UserCol02 = fd;
                    break;
                case 6:
                    contact.UserCol03 = fd;
                    break;
                case 7:
                    contact.UserCol04 = fd;
                    break;
                case 8:
                    contact.UserCol05 = fd;
                    break;
                default:
                    break;
            }
        }

        return true;
    }

    /// <summary>
    /// Empty user columns are passed as null rather than as empty strings. Subscribe must parse as
    /// an int, or the exception ends the import.
    /// </summary>
    protected void SaveContact(SqlConnection conn, Contact contact)
    {
        Tmsp.ContactInsert(conn, null, this._addrBook, contact.Name, contact.Email, int.Parse(contact.Subscribe),
                           contact.UserCol01 != "" ? contact.UserCol01 : null,
                           contact.UserCol02 != "" ? contact.UserCol02 : null,
                           contact.UserCol03 != "" ? contact.UserCol03 : null,
                           contact.UserCol04 != "" ? contact.UserCol04 : null,
                           contact.UserCol05 != "" ? contact.UserCol05 : null
            );
    }

    /// <summary>
    /// Toggles an open flag on every double quote and reports the line complete only when the count
    /// is even.
    /// </summary>
    protected bool IsValidLine(string line)
    {
        bool isOpen = false;

        for (int i = 0; i < line.Length; i++)
        {
            if (line[i] == '"')
            {
                isOpen = !isOpen;
            }
        }

        return !isOpen;
    }

    #endregion
}
