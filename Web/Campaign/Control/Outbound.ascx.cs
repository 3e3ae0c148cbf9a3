/*
 * Shows and edits outbound settings: an on/off checkbox, server, port, auth id and password. The
 * setters only store values in private fields, which Page_Load copies into the controls on first
 * load. The getters read the controls, so a value set later or on postback never shows up through
 * them.
 */
using System;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;

public partial class Campaign_Control_Outbound : System.Web.UI.UserControl
{
    private bool _apply;
    private string _server;
    private int _port;
    private string _authId;
    private string _password;



    public bool Apply
    {
        get { return OutboundCheckBox.Checked; }
        set { _apply = value; }
    }

    public string Server
    {
        get { return ServerTextBox.Text; }
        set { _server = value; }
    }

    public int Port
    {
        // int.Parse throws FormatException when the port text is empty or not a whole number.
        get { return int.Parse(PortTextBox.Text); }
        set { _port = value; }
    }

    public string AuthId
    {
        get { return AuthIdTextBox.Text; }
        set { _authId = value; }
    }

    public string Password
    {
        get { return PasswordTextBox.Text; }
        set { _password = value; }
    }

    protected void Page_Load(object sender, EventArgs e)
    {
        // On postback the controls keep their posted values, and the stored fields are ignored.
        if (!IsPostBack)
        {
            OutboundCheckBox.Checked = _apply;
            ServerTextBox.Text = _server;
            // If Port was never set, this shows "0".
            PortTextBox.Text = _port.ToString();
            AuthIdTextBox.Text = _authId;
            PasswordTextBox.Text = _password;
        }
    }
}
