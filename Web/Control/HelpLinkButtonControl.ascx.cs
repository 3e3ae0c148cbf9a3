/*
 * Each page load sets helpUrl to a topic page named by HelpIndex, or to the documentation root
 * when none is given; EnableText only shows or hides the link button.
 */
using System;
using System.Web.UI;

public partial class Control_HelpLinkButtonControl : System.Web.UI.UserControl
{
    private string helpIndex;
    protected string helpUrl;

    public string HelpIndex
    {
        get { return this.helpIndex; }
        set { this.helpIndex = value; }
    }

    public bool EnableText
    {
        set
        {
            this.HelpLinkButton.Visible = value;
        }
    }

    /// <summary>
    /// HelpIndex must be set before load, because helpUrl is computed only here and is not updated
    /// if HelpIndex changes later.
    /// </summary>
    protected void Page_Load(object sender, EventArgs e)
    {
        if (!String.IsNullOrEmpty(this.helpIndex))
        {
            this.helpUrl = String.Format("http://docs.example/ko/mailer/4.6/index.html?topic=html/{0}.htm", this.helpIndex);
        }
        else
        {
            this.helpUrl = "http://docs.example/ko/mailer/4.6/";
        }
        
    }
}
