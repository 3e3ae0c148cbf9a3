/*
 * Wraps two text boxes as a user control: callers assign Name and GlobalHostName before the
 * control loads, the first non-postback load copies those values into the boxes, and later reads
 * return the boxes' current text, trimmed.
 */
#pragma warning disable 1591

public class Campaign_Control_HeloDomain : global::System.Web.UI.UserControl {
    protected global::System.Web.UI.WebControls.TextBox DNSNameTextBox;
    
    protected global::System.Web.UI.WebControls.TextBox GlobalHostNameTextBox;
    
    private string _name;
    
    private string _globalHostName;
    
    protected global::System.Web.Profile.DefaultProfile Profile {
        get {
            return ((global::System.Web.Profile.DefaultProfile)(this.Context.Profile));
        }
    }
    
    protected global::ASP.global_asax ApplicationInstance {
        get {
            return ((global::ASP.global_asax)(this.Context.ApplicationInstance));
        }
    }
    
    /// <summary>
    /// The setter only stages a value for Page_Load, so assigning it after that first load, or on a
    /// postback, never reaches the box.
    /// </summary>
    public string Name {
        get {
            return this.DNSNameTextBox.Text.Trim();
        }
        set {
            this._name = value;
        }
    }
    
    public string GlobalHostName {
        get {
            return this.GlobalHostNameTextBox.Text.Trim();
        }
        set {
            this._globalHostName = value;
        }
    }
    
    protected void Page_Load(object sender, global::System.EventArgs e) {
        // This is skipped on postback so the text the user posted back is not overwritten by the
        // staged values.
        if (!IsPostBack)
        {
            this.DNSNameTextBox.Text = _name;
            this.GlobalHostNameTextBox.Text = _globalHostName;
        }
    }
}
#pragma warning restore 1591
