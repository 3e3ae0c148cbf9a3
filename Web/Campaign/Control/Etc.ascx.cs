/*
 * Holds four send-option check boxes of a campaign form. The host sets the four properties before
 * the control loads, and the first Page_Load copies them into the boxes. Later the host reads the
 * getters, which by then reflect the user's clicks, because postbacks restore the boxes rather
 * than the stored fields.
 */
using System;
using System.Web.UI.WebControls;
using TABS.Mailer.StgBase;

public partial class Campaign_Control_Etc : System.Web.UI.UserControl
{
    protected CheckBox DomainConnCheckBox;
    protected CheckBox DomainTimeoutCheckBox;
    protected CheckBox SaveSendLogCheckBox;
    protected CheckBox UseMultiSendCheckBox;

    private bool _domainConn;
    private bool _domainTimeout;
    private bool _saveSendLog;
    private bool _useMultiSend;

    public Tmsp.CampaignType CampaignType { get; set; }

    /// <summary>
    /// Setters only store values for the first display; getters read the live check boxes.
    /// </summary>
    public bool DomainConn
    {
        get { return DomainConnCheckBox.Checked; }
        set { _domainConn = value; }
    }

    public bool DomainTimeout
    {
        get { return DomainTimeoutCheckBox.Checked; }
        set { _domainTimeout = value; }
    }

    public bool SaveSendLog
    {
        get { return SaveSendLogCheckBox.Checked; }
        set { _saveSendLog = value; }
    }

    public bool UseMultiSend
    {
        get { return UseMultiSendCheckBox.Checked; }
        set { _useMultiSend = value; }
    }

    protected void Page_Load(object sender, EventArgs e)
    {
        // The IsPostBack guard keeps a postback from overwriting the user's choices with the
        // values the host set.
        if (!IsPostBack)
        {
            DomainConnCheckBox.Checked = _domainConn;
            DomainTimeoutCheckBox.Checked = _domainTimeout;
            SaveSendLogCheckBox.Checked = _saveSendLog;
            UseMultiSendCheckBox.Checked = _useMultiSend;
        }
    }
}
