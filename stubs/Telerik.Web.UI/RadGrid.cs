// Replacement for the grid of the commercial control suite Telerik.Web.UI, which no registry serves.
// Only what the pages and their markup use: it asks for its rows through NeedDataSource (on every
// request and on Rebind), binds DataSet, DataTable or list rows into items with bound, template and
// button columns, keeps each item's DataKeyNames values as a Hashtable in DataKeyValues, pages (with
// VirtualItemCount under custom paging), and raises ItemDataBound and DeleteCommand from postbacks.
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Linq;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;

namespace Telerik.Web.UI
{
    /// <summary>
    /// This stub has only data row types and raises ItemDataBound only for data rows, unlike
    /// Telerik, which also has header, footer and other item types and raises ItemDataBound for
    /// those too.
    /// </summary>
    public enum GridItemType { Item, AlternatingItem }

    public class GridNeedDataSourceEventArgs : EventArgs { }
    public delegate void GridNeedDataSourceEventHandler(object source, GridNeedDataSourceEventArgs e);

    public class GridItemEventArgs : EventArgs
    {
        public GridItem Item { get; internal set; }
    }
    public delegate void GridItemEventHandler(object sender, GridItemEventArgs e);

    public class GridCommandEventArgs : GridItemEventArgs
    {
        public string CommandName { get; internal set; }
    }
    public delegate void GridCommandEventHandler(object source, GridCommandEventArgs e);

    /// <summary>One row of the grid: the naming container of its cells' controls.</summary>
    public class GridItem : TableRow, INamingContainer, IDataItemContainer
    {
        internal GridItem(GridTableView owner, int index, object dataItem)
        {
            OwnerTableView = owner;
            ItemIndex = index;
            DataItem = dataItem;
            ItemType = index % 2 == 0 ? GridItemType.Item : GridItemType.AlternatingItem;
        }

        public GridTableView OwnerTableView { get; private set; }
        public int ItemIndex { get; private set; }
        public GridItemType ItemType { get; private set; }
        public object DataItem { get; private set; }
        int IDataItemContainer.DataItemIndex { get { return ItemIndex; } }
        int IDataItemContainer.DisplayIndex { get { return ItemIndex; } }
    }

    public abstract class GridColumn
    {
        public string HeaderText { get; set; }
        internal abstract void InitializeCell(TableCell cell, GridItem item, RadGrid grid);
    }

    public class GridBoundColumn : GridColumn
    {
        public string DataField { get; set; }
        public string DataFormatString { get; set; }

        internal override void InitializeCell(TableCell cell, GridItem item, RadGrid grid)
        {
            string text = DataBinder.Eval(item.DataItem, DataField, string.IsNullOrEmpty(DataFormatString) ? "{0}" : DataFormatString);
            cell.Text = text == "" ? "&nbsp;" : HttpUtility.HtmlEncode(text);
        }
    }

    public class GridTemplateColumn : GridColumn
    {
        [TemplateContainer(typeof(GridItem))]
        [PersistenceMode(PersistenceMode.InnerProperty)]
        public ITemplate ItemTemplate { get; set; }

        internal override void InitializeCell(TableCell cell, GridItem item, RadGrid grid)
        {
            if (ItemTemplate != null) ItemTemplate.InstantiateIn(cell);
        }
    }

    public class GridButtonColumn : GridColumn
    {
        public string CommandName { get; set; }
        public string Text { get; set; }
        public string ConfirmText { get; set; }

        internal override void InitializeCell(TableCell cell, GridItem item, RadGrid grid)
        {
            string confirm = string.IsNullOrEmpty(ConfirmText) ? "" :
                string.Format(" onclick=\"return confirm('{0}')\"", HttpUtility.HtmlAttributeEncode(HttpUtility.JavaScriptStringEncode(ConfirmText)));
            cell.Text = string.Format("<a href=\"{0}\"{1}>{2}</a>", grid.PostBackHref("Cmd$" + CommandName + "$" + item.ItemIndex), confirm, HttpUtility.HtmlEncode(Text));
        }
    }

    public class GridColumnCollection : List<GridColumn> { }

    /// <summary>The grid's table: its columns, key names and, after binding, each item's key values.</summary>
    [ParseChildren(true)]
    public class GridTableView
    {
        readonly GridColumnCollection columns = new GridColumnCollection();
        internal RadGrid Owner;

        [TypeConverter(typeof(StringArrayConverter))]
        public string[] DataKeyNames { get; set; }

        public int VirtualItemCount { get; set; }

        [PersistenceMode(PersistenceMode.InnerProperty)]
        public GridColumnCollection Columns { get { return columns; } }

        public ArrayList DataKeyValues { get { return Owner.Keys; } }
    }

    [ParseChildren(true)]
    [PersistChildren(false)]
    public class RadGrid : WebControl, INamingContainer, IPostBackEventHandler
    {
        readonly GridTableView master = new GridTableView();
        bool bound, rebind;

        public RadGrid() { master.Owner = this; }

        public event GridNeedDataSourceEventHandler NeedDataSource;
        public event GridItemEventHandler ItemDataBound;
        public event GridCommandEventHandler DeleteCommand;

        [PersistenceMode(PersistenceMode.InnerProperty)]
        public GridTableView MasterTableView { get { return master; } }

        public object DataSource { get; set; }
        public bool AllowPaging { get; set; }
        public bool AllowCustomPaging { get; set; }

        public int PageSize
        {
            get { return (int)(ViewState["PageSize"] ?? 10); }
            set { ViewState["PageSize"] = value; }
        }

        public int CurrentPageIndex
        {
            get { return (int)(ViewState["CurrentPageIndex"] ?? 0); }
            set { ViewState["CurrentPageIndex"] = value; }
        }

        internal ArrayList Keys
        {
            get { return (ArrayList)ViewState["Keys"] ?? new ArrayList(); }
        }

        int ItemCount
        {
            get { return (int)(ViewState["ItemCount"] ?? 0); }
            set { ViewState["ItemCount"] = value; }
        }

        /// <summary>Asks for the rows again through NeedDataSource.</summary>
        public void Rebind()
        {
            rebind = true;
            if (bound) Bind(true);
        }

        /// <summary>Binds the DataSource that the page has set.</summary>
        public override void DataBind()
        {
            Bind(false);
        }

        protected override void OnPreRender(EventArgs e)
        {
            base.OnPreRender(e);
            Page.ClientScript.GetPostBackEventReference(this, "");
            if (!bound || rebind) Bind(true);
        }

        internal string PostBackHref(string argument)
        {
            return string.Format("javascript:__doPostBack('{0}','{1}')", UniqueID, argument);
        }

        void Bind(bool ask)
        {
            if (ask)
            {
                if (NeedDataSource == null) return;
                NeedDataSource(this, new GridNeedDataSourceEventArgs());
            }
            bound = true;
            rebind = false;
            Controls.Clear();
            object source = DataSource;
            if (source is DataSet) source = ((DataSet)source).Tables[0];
            if (source is DataTable) source = ((DataTable)source).DefaultView;
            List<object> rows = source == null ? new List<object>() : ((IEnumerable)source).Cast<object>().ToList();
            ItemCount = AllowCustomPaging ? master.VirtualItemCount : rows.Count;
            if (AllowPaging && !AllowCustomPaging)
                rows = rows.Skip(CurrentPageIndex * PageSize).Take(PageSize).ToList();
            var keys = new ArrayList();
            ViewState["Keys"] = keys;
            for (int i = 0; i < rows.Count; i++)
            {
                var item = new GridItem(master, i, rows[i]);
                Controls.Add(item);
                foreach (GridColumn column in master.Columns)
                {
                    var cell = new TableCell();
                    item.Cells.Add(cell);
                    column.InitializeCell(cell, item, this);
                }
                item.DataBind();
                var key = new Hashtable();
                foreach (string name in master.DataKeyNames ?? new string[0])
                    key[name] = DataBinder.Eval(rows[i], name);
                keys.Add(key);
                if (ItemDataBound != null) ItemDataBound(this, new GridItemEventArgs { Item = item });
            }
        }

        public void RaisePostBackEvent(string eventArgument)
        {
            string[] parts = eventArgument.Split('$');
            if (parts[0] == "Page")
            {
                CurrentPageIndex = int.Parse(parts[1]);
                Rebind();
            }
            else if (parts[0] == "Cmd" && parts[1] == "Delete" && DeleteCommand != null)
            {
                // Only Delete raises an event here, while Telerik raises ItemCommand for every
                // command. The item passed is a new row with no cells or controls, not one of the
                // grid's rendered rows, so only its ItemIndex and OwnerTableView carry meaning.
                var item = new GridItem(master, int.Parse(parts[2]), null);
                DeleteCommand(this, new GridCommandEventArgs { Item = item, CommandName = parts[1] });
            }
        }

        protected override void Render(HtmlTextWriter w)
        {
            w.AddAttribute(HtmlTextWriterAttribute.Id, ClientID);
            w.AddAttribute(HtmlTextWriterAttribute.Class, ("RadGrid " + CssClass).Trim());
            w.RenderBeginTag(HtmlTextWriterTag.Div);
            w.RenderBeginTag(HtmlTextWriterTag.Table);
            w.RenderBeginTag(HtmlTextWriterTag.Tr);
            foreach (GridColumn column in master.Columns)
            {
                w.RenderBeginTag(HtmlTextWriterTag.Th);
                w.Write(HttpUtility.HtmlEncode(column.HeaderText));
                w.RenderEndTag();
            }
            w.RenderEndTag();
            if (Controls.Count == 0)
                w.Write("<tr><td colspan=\"{0}\">표시할 항목이 없습니다.</td></tr>", Math.Max(1, master.Columns.Count));
            RenderChildren(w);
            int pages = (ItemCount + PageSize - 1) / PageSize;
            if (AllowPaging && pages > 1)
            {
                w.Write("<tr class=\"rgPager\"><td colspan=\"{0}\">", Math.Max(1, master.Columns.Count));
                for (int i = 0; i < pages; i++)
                    w.Write(i == CurrentPageIndex ? "<span>{1}</span> " : "<a href=\"{0}\">{1}</a> ", PostBackHref("Page$" + i), i + 1);
                w.Write("</td></tr>");
            }
            w.RenderEndTag();
            w.RenderEndTag();
        }
    }
}
