/*
 * Shows a campaign's name and description for editing. Setting Campaign reads that campaign's row
 * through Tmsp.CampaignSelectById, and the first Page_Load copies both values into the text boxes,
 * so the host must set Campaign before the control loads. Name and Description return what the
 * boxes hold, trimmed.
 */
using System;
using System.Data;
using System.Data.SqlClient;
using System.Web.UI.WebControls;
using TABS.Mailer.StgBase;

public partial class Campaign_Control_CampaignConfig : System.Web.UI.UserControl
{
    protected TextBox NameTextBox;
    protected TextBox DescriptionTextBox;

    private string _name;
    private string _description;

    /// <summary>
    /// Setting loads that campaign's name and description for the first display.
    /// </summary>
    public Guid Campaign
    {
        set
        {
            SqlConnection conn = new SqlConnection(GlobalConfig.ConnString);
            DataSet ds = Tmsp.CampaignSelectById(conn, value);
            // An id that matches no campaign leaves the table empty, and Rows[0] then throws.
            DataRow row = ds.Tables[0].Rows[0];
            _name = row["c_name"] as string;
            _description = row["c_name_desc"] as string;
        }
    }

    public string Name
    {
        get { return NameTextBox.Text.Trim(); }
    }

    public string Description
    {
        get { return DescriptionTextBox.Text.Trim(); }
    }

    protected void Page_Load(object sender, EventArgs e)
    {
        if (!IsPostBack)
        {
            NameTextBox.Text = _name;
            DescriptionTextBox.Text = _description;
        }
    }
}
