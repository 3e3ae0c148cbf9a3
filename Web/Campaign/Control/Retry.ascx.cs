/*
 * Edits a campaign's maximum send count and retry interval in text boxes, which are filled once
 * from values the host sets before the first load.
 */
using System;
using System.Web.UI.WebControls;

public partial class Campaign_Control_Retry : System.Web.UI.UserControl
{
    protected TextBox MaxSendTextBox;
    protected TextBox RetryIntervalTextBox;

    private int _maxSend;
    private int _retryInterval;

    /// <summary>
    /// Setters only store values for the first display; getters read the live controls.
    /// </summary>
    public int MaxSend
    {
        // int.Parse throws FormatException when the box is empty or not a whole number, and
        // OverflowException when the number is beyond the int range.
        get { return int.Parse(MaxSendTextBox.Text); }
        set { _maxSend = value; }
    }

    public int RetryInterval
    {
        get { return int.Parse(RetryIntervalTextBox.Text); }
        set { _retryInterval = value; }
    }

    protected void Page_Load(object sender, EventArgs e)
    {
        if (!IsPostBack)
        {
            MaxSendTextBox.Text = _maxSend.ToString();
            RetryIntervalTextBox.Text = _retryInterval.ToString();
        }
    }
}
