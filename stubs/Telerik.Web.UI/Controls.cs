// Replacement for the commercial control suite Telerik.Web.UI, which no registry serves: the other
// controls that the pages and their markup use, rendering plain HTML and raising their server events
// from ordinary postbacks. $find(id) gives the client objects that the markup calls.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using Telerik.Web.UI.Upload;

namespace Telerik.Web.UI
{
    static class Client
    {
        /// <summary>Registers a client object under the control's id, for $find.</summary>
        public static void Register(Control c, string members)
        {
            c.Page.ClientScript.GetPostBackEventReference(c, "");
            c.Page.ClientScript.RegisterStartupScript(typeof(Client), "find", "window.__rad={};var __f=window.$find;" +
                "window.$find=function(id){return __rad[id]||(__f?__f(id):null);};", true);
            c.Page.ClientScript.RegisterStartupScript(c.GetType(), c.ClientID, string.Format(
                "__rad['{0}']={{post:function(a){{__doPostBack('{1}',a);}},{2}}};", c.ClientID, c.UniqueID, members), true);
        }

        public static string Js(string s) { return HttpUtility.JavaScriptStringEncode(s ?? ""); }
    }

    public class AjaxRequestEventArgs : EventArgs
    {
        public AjaxRequestEventArgs(string argument) { Argument = argument; }
        public string Argument { get; private set; }
    }

    /// <summary>$find(id).ajaxRequest(argument) posts back and raises AjaxRequest; Alert shows a message.</summary>
    public class RadAjaxManager : Control, IPostBackEventHandler
    {
        string alert;

        public event EventHandler<AjaxRequestEventArgs> AjaxRequest;

        public void Alert(string message) { alert = message; }

        public void RaisePostBackEvent(string eventArgument)
        {
            if (AjaxRequest != null) AjaxRequest(this, new AjaxRequestEventArgs(eventArgument));
        }

        protected override void OnPreRender(EventArgs e)
        {
            base.OnPreRender(e);
            // Here ajaxRequest makes a full postback through __doPostBack, so the whole page
            // reloads, whereas Telerik sends an AJAX request and updates only the regions set up
            // for it.
            Client.Register(this, "ajaxRequest:function(a){this.post(a);}");
            if (alert != null)
                Page.ClientScript.RegisterStartupScript(GetType(), "alert", "alert('" + Client.Js(alert) + "');", true);
        }
    }

    /// <summary>radopen(url, name) opens the page in a browser window.</summary>
    public class RadWindow : WebControl
    {
        protected override void OnPreRender(EventArgs e)
        {
            base.OnPreRender(e);
            // Here radopen opens a separate browser window of fixed size, unlike Telerik, whose
            // radopen opens a RadWindow dialog inside the page.
            Page.ClientScript.RegisterClientScriptBlock(typeof(RadWindow), "radopen",
                "function radopen(url,name){return window.open(url,name,'width=600,height=500');}", true);
        }

        /// <summary>
        /// This stub renders no markup at all, while Telerik renders the window's own markup.
        /// </summary>
        protected override void Render(HtmlTextWriter writer) { }
    }

    /// <summary>Holds markup with code blocks; renders it as it is.</summary>
    public class RadCodeBlock : Control { }

    public class RadTreeNodeCollection : List<RadTreeNode>
    {
        readonly RadTreeNode parent;
        internal RadTreeView Tree;
        internal RadTreeNodeCollection(RadTreeNode parent) { this.parent = parent; }

        public new void Add(RadTreeNode node)
        {
            node.ParentNode = parent;
            node.Collection = this;
            base.Add(node);
        }
    }

    public class RadTreeNode
    {
        public RadTreeNode() { Nodes = new RadTreeNodeCollection(this); }
        public RadTreeNode(string text, string value) : this() { Text = text; Value = value; }

        public string Text { get; set; }
        public string Value { get; set; }
        public string Category { get; set; }
        public string ImageUrl { get; set; }
        public bool Expanded { get; set; }
        public bool Selected { get; set; }
        public RadTreeNodeCollection Nodes { get; private set; }
        public RadTreeNode ParentNode { get; internal set; }
        internal RadTreeNodeCollection Collection;

        public void Remove()
        {
            if (Collection != null) Collection.Remove(this);
        }

        internal object Save()
        {
            var children = new List<object>();
            foreach (RadTreeNode n in Nodes) children.Add(n.Save());
            return new object[] { Text, Value, Category, ImageUrl, Expanded, Selected, children.ToArray() };
        }

        internal static RadTreeNode Load(object state)
        {
            var s = (object[])state;
            var node = new RadTreeNode((string)s[0], (string)s[1]) { Category = (string)s[2], ImageUrl = (string)s[3], Expanded = (bool)s[4], Selected = (bool)s[5] };
            foreach (object child in (object[])s[6]) node.Nodes.Add(Load(child));
            return node;
        }
    }

    public class RadTreeNodeEditEventArgs : EventArgs
    {
        public RadTreeNodeEditEventArgs(RadTreeNode node, string text) { Node = node; Text = text; }
        public RadTreeNode Node { get; private set; }
        public string Text { get; private set; }
    }

    /// <summary>A folder tree kept in view state. A click selects a node (posted with the form);
    /// $find(id).editSelected() asks for a new text and raises NodeEdit.</summary>
    public class RadTreeView : WebControl, IPostBackDataHandler, IPostBackEventHandler
    {
        readonly RadTreeNodeCollection nodes = new RadTreeNodeCollection(null);

        public event EventHandler<RadTreeNodeEditEventArgs> NodeEdit;

        public RadTreeNodeCollection Nodes { get { return nodes; } }

        public RadTreeNode SelectedNode { get { return Find(nodes, n => n.Selected); } }

        static RadTreeNode Find(RadTreeNodeCollection list, Predicate<RadTreeNode> match)
        {
            foreach (RadTreeNode n in list)
            {
                if (match(n)) return n;
                RadTreeNode found = Find(n.Nodes, match);
                if (found != null) return found;
            }
            return null;
        }

        RadTreeNode ByPath(string path)
        {
            RadTreeNode node = null;
            foreach (string i in path.Split('_'))
                node = (node == null ? nodes : node.Nodes)[int.Parse(i)];
            return node;
        }

        protected override object SaveViewState()
        {
            var list = new List<object>();
            foreach (RadTreeNode n in nodes) list.Add(n.Save());
            return new Pair(base.SaveViewState(), list.ToArray());
        }

        protected override void LoadViewState(object savedState)
        {
            var pair = (Pair)savedState;
            base.LoadViewState(pair.First);
            nodes.Clear();
            foreach (object n in (object[])pair.Second) nodes.Add(RadTreeNode.Load(n));
        }

        public bool LoadPostData(string postDataKey, System.Collections.Specialized.NameValueCollection postCollection)
        {
            string path = postCollection[postDataKey];
            if (string.IsNullOrEmpty(path)) return false;
            RadTreeNode old = SelectedNode;
            if (old != null) old.Selected = false;
            ByPath(path).Selected = true;
            return false;
        }

        public void RaisePostDataChangedEvent() { }

        public void RaisePostBackEvent(string eventArgument)
        {
            int bar = eventArgument.IndexOf('|');
            if (NodeEdit != null && bar > 0)
                NodeEdit(this, new RadTreeNodeEditEventArgs(ByPath(eventArgument.Substring(0, bar)), eventArgument.Substring(bar + 1)));
        }

        protected override void OnPreRender(EventArgs e)
        {
            base.OnPreRender(e);
            Page.RegisterRequiresPostBack(this);
            // Here editSelected asks for the new text with the browser's prompt and posts it back,
            // unlike Telerik, which edits the node's text inline in the tree.
            Client.Register(this, string.Format(
                "select:function(p,el){{document.getElementById('{0}_sel').value=p;var s=document.querySelectorAll('#{0} .sel');" +
                "for(var i=0;i<s.length;i++)s[i].className='';el.className='sel';}}," +
                "editSelected:function(){{var p=document.getElementById('{0}_sel').value;if(!p)return;" +
                "var t=prompt('',document.querySelector('#{0} .sel').innerText);if(t)this.post(p+'|'+t);}}", ClientID));
        }

        protected override void Render(HtmlTextWriter w)
        {
            RadTreeNode selected = SelectedNode;
            w.Write("<div id=\"{0}\" class=\"RadTreeView\"><input type=\"hidden\" id=\"{0}_sel\" name=\"{1}\" value=\"{2}\" />", ClientID, UniqueID, PathOf(nodes, selected, ""));
            RenderNodes(w, nodes, "");
            w.Write("</div>");
        }

        static string PathOf(RadTreeNodeCollection list, RadTreeNode target, string prefix)
        {
            for (int i = 0; i < list.Count; i++)
            {
                string p = prefix + i;
                if (list[i] == target) return p;
                string inner = PathOf(list[i].Nodes, target, p + "_");
                if (inner != "") return inner;
            }
            return "";
        }

        void RenderNodes(HtmlTextWriter w, RadTreeNodeCollection list, string prefix)
        {
            w.Write("<ul>");
            for (int i = 0; i < list.Count; i++)
            {
                RadTreeNode n = list[i];
                string path = prefix + i;
                w.Write("<li>");
                if (!string.IsNullOrEmpty(n.ImageUrl)) w.Write("<img src=\"{0}\" alt=\"\" /> ", ResolveUrl(n.ImageUrl));
                w.Write("<span onclick=\"$find('{0}').select('{1}',this)\"{2}>{3}</span>", ClientID, path, n.Selected ? " class=\"sel\"" : "", HttpUtility.HtmlEncode(n.Text));
                if (n.Nodes.Count > 0) RenderNodes(w, n.Nodes, path + "_");
                w.Write("</li>");
            }
            w.Write("</ul>");
        }
    }

    public class RadToolBarButton
    {
        public string Text { get; set; }
        public string Value { get; set; }
        public string ImageUrl { get; set; }
    }

    public class RadToolBarEventArgs : EventArgs
    {
        public RadToolBarEventArgs(RadToolBarButton item) { Item = item; }
        public RadToolBarButton Item { get; private set; }
    }

    /// <summary>Buttons that call the OnClientButtonClicked function and, when ButtonClick has a
    /// handler, post back and raise it with the clicked button.</summary>
    [ParseChildren(true)]
    [PersistChildren(false)]
    public class RadToolBar : WebControl, IPostBackEventHandler
    {
        readonly List<RadToolBarButton> items = new List<RadToolBarButton>();

        public event EventHandler<RadToolBarEventArgs> ButtonClick;

        [PersistenceMode(PersistenceMode.InnerProperty)]
        public List<RadToolBarButton> Items { get { return items; } }

        public string OnClientButtonClicked { get; set; }

        public void RaisePostBackEvent(string eventArgument)
        {
            if (ButtonClick != null) ButtonClick(this, new RadToolBarEventArgs(items[int.Parse(eventArgument)]));
        }

        protected override void OnPreRender(EventArgs e)
        {
            base.OnPreRender(e);
            Page.ClientScript.GetPostBackEventReference(this, "");
        }

        protected override void Render(HtmlTextWriter w)
        {
            w.Write("<div id=\"{0}\" class=\"RadToolBar\">", ClientID);
            for (int i = 0; i < items.Count; i++)
            {
                RadToolBarButton b = items[i];
                string click = "";
                if (!string.IsNullOrEmpty(OnClientButtonClicked))
                    click += string.Format("{0}(this,{{get_item:function(){{return {{get_value:function(){{return '{1}';}},get_text:function(){{return '{2}';}}}};}}}});",
                        OnClientButtonClicked, Client.Js(b.Value), Client.Js(b.Text));
                if (ButtonClick != null) click += string.Format("__doPostBack('{0}','{1}');", UniqueID, i);
                w.Write("<a href=\"javascript:void(0)\" onclick=\"{0}return false;\">", HttpUtility.HtmlAttributeEncode(click));
                if (!string.IsNullOrEmpty(b.ImageUrl)) w.Write("<img src=\"{0}\" alt=\"\" /> ", ResolveUrl(b.ImageUrl));
                w.Write("{0}</a> ", HttpUtility.HtmlEncode(b.Text));
            }
            w.Write("</div>");
        }
    }

    public class RadMenuItem
    {
        public string Text { get; set; }
        public string Value { get; set; }
    }

    public class ContextMenuControlTarget
    {
        public string ControlID { get; set; }
    }

    /// <summary>A menu shown where its target control is right-clicked; an item calls OnClientItemClicked.</summary>
    [ParseChildren(true)]
    [PersistChildren(false)]
    public class RadContextMenu : WebControl
    {
        readonly List<RadMenuItem> items = new List<RadMenuItem>();
        readonly List<ContextMenuControlTarget> targets = new List<ContextMenuControlTarget>();

        [PersistenceMode(PersistenceMode.InnerProperty)]
        public List<RadMenuItem> Items { get { return items; } }

        [PersistenceMode(PersistenceMode.InnerProperty)]
        public List<ContextMenuControlTarget> Targets { get { return targets; } }

        public string OnClientItemClicked { get; set; }

        protected override void Render(HtmlTextWriter w)
        {
            w.Write("<ul id=\"{0}\" class=\"RadMenu\" style=\"display:none;position:absolute;z-index:10;background:#fff;border:1px solid #888;list-style:none;padding:2px\">", ClientID);
            foreach (RadMenuItem item in items)
                w.Write("<li><a href=\"javascript:void(0)\" onclick=\"this.parentNode.parentNode.style.display='none';{0}(null,{{get_item:function(){{return {{get_value:function(){{return '{1}';}}}};}}}});\">{2}</a></li>",
                    OnClientItemClicked, Client.Js(item.Value), HttpUtility.HtmlEncode(item.Text));
            w.Write("</ul><script type=\"text/javascript\">");
            foreach (ContextMenuControlTarget t in targets)
            {
                Control target = NamingContainer.FindControl(t.ControlID);
                w.Write("document.getElementById('{0}').oncontextmenu=function(e){{var m=document.getElementById('{1}');m.style.left=e.pageX+'px';m.style.top=e.pageY+'px';m.style.display='block';return false;}};",
                    target.ClientID, ClientID);
            }
            w.Write("document.addEventListener('click',function(){{document.getElementById('{0}').style.display='none';}});</script>", ClientID);
        }
    }

    public class RadTab
    {
        public RadTab() { Visible = true; }
        public string Text { get; set; }
        public string NavigateUrl { get; set; }
        public bool Visible { get; set; }
        public bool Selected { get; set; }
    }

    /// <summary>Tabs that link to their NavigateUrl or, without one, show the page view of the same index.</summary>
    [ParseChildren(true)]
    [PersistChildren(false)]
    public class RadTabStrip : WebControl
    {
        readonly List<RadTab> tabs = new List<RadTab>();

        [PersistenceMode(PersistenceMode.InnerProperty)]
        public List<RadTab> Tabs { get { return tabs; } }

        public string MultiPageID { get; set; }

        protected override void Render(HtmlTextWriter w)
        {
            Control multiPage = string.IsNullOrEmpty(MultiPageID) ? null : NamingContainer.FindControl(MultiPageID);
            w.Write("<div id=\"{0}\" class=\"RadTabStrip\">", ClientID);
            for (int i = 0; i < tabs.Count; i++)
            {
                RadTab tab = tabs[i];
                if (!tab.Visible) continue;
                string href = !string.IsNullOrEmpty(tab.NavigateUrl) ? ResolveUrl(tab.NavigateUrl) : multiPage == null ? "javascript:void(0)" :
                    string.Format("javascript:(function(){{var v=document.getElementById('{0}').children;for(var j=0;j<v.length;j++)v[j].style.display=j=={1}?'':'none';}})()", multiPage.ClientID, i);
                w.Write("<a href=\"{0}\"{1}>{2}</a> ", HttpUtility.HtmlAttributeEncode(href), tab.Selected ? " class=\"selected\"" : "", HttpUtility.HtmlEncode(tab.Text));
            }
            w.Write("</div>");
        }
    }

    public class RadMultiPage : Panel
    {
        public int SelectedIndex { get; set; }

        protected override void RenderContents(HtmlTextWriter w)
        {
            int i = 0;
            foreach (Control c in Controls)
            {
                var view = c as RadPageView;
                if (view == null) continue;
                view.Style["display"] = i++ == SelectedIndex ? "" : "none";
                view.RenderControl(w);
            }
        }
    }

    public class RadPageView : Panel { }

    /// <summary>
    /// This stub is a plain panel with no resizable panes, unlike Telerik's splitter.
    /// </summary>
    public class RadSplitter : Panel { }

    public class RadPane : Panel { }

    /// <summary>
    /// This stub renders only the empty element that WebControl gives, not a draggable bar as in
    /// Telerik.
    /// </summary>
    public class RadSplitBar : WebControl { }

    /// <summary>A date input whose value is posted back as SelectedDate.</summary>
    public class RadDatePicker : WebControl, IPostBackDataHandler
    {
        /// <summary>
        /// This stub renders the browser's own date input, unlike Telerik, which renders a text box
        /// with a popup calendar.
        /// </summary>
        protected virtual string InputType { get { return "date"; } }
        protected virtual string Format { get { return "yyyy-MM-dd"; } }

        public DateTime? SelectedDate
        {
            get { return (DateTime?)ViewState["SelectedDate"]; }
            set { ViewState["SelectedDate"] = value; }
        }

        public bool LoadPostData(string postDataKey, System.Collections.Specialized.NameValueCollection postCollection)
        {
            DateTime d;
            string text = postCollection[postDataKey];
            SelectedDate = DateTime.TryParse(text, CultureInfo.InvariantCulture, DateTimeStyles.None, out d) ? d : (DateTime?)null;
            return false;
        }

        public void RaisePostDataChangedEvent() { }

        protected override void Render(HtmlTextWriter w)
        {
            w.Write("<input type=\"{0}\" id=\"{1}\" name=\"{2}\" value=\"{3}\"{4} />", InputType, ClientID, UniqueID,
                SelectedDate.HasValue ? SelectedDate.Value.ToString(Format, CultureInfo.InvariantCulture) : "", Enabled ? "" : " disabled=\"disabled\"");
        }
    }

    public class RadDateTimePicker : RadDatePicker
    {
        protected override string InputType { get { return "datetime-local"; } }
        protected override string Format { get { return "yyyy-MM-ddTHH:mm"; } }
    }

    /// <summary>Shows the upload's progress texts; Localization holds their captions.</summary>
    public class RadProgressArea : WebControl
    {
        /// <summary>
        /// The captions are only stored, because this stub draws just the empty element that
        /// WebControl gives, with none of the progress display that Telerik's progress area shows.
        /// </summary>
        readonly ProgressAreaLocalization localization = new ProgressAreaLocalization();
        public ProgressAreaLocalization Localization { get { return localization; } }
    }

    /// <summary>The progress of the current request's upload, as the page reports it.</summary>
    public class RadProgressContext
    {
        /// <summary>
        /// Here the context lives only in the current request's items, and nothing in this stub
        /// passes its values to RadProgressArea, unlike Telerik, where the progress area shows them
        /// while the upload runs.
        /// </summary>
        public static RadProgressContext Current
        {
            get
            {
                var items = HttpContext.Current.Items;
                if (items["RadProgressContext"] == null) items["RadProgressContext"] = new RadProgressContext();
                return (RadProgressContext)items["RadProgressContext"];
            }
        }

        public string SecondaryTotal { get; set; }
        public string SecondaryValue { get; set; }
        public string SecondaryPercent { get; set; }
        public string CurrentOperationText { get; set; }
    }
}

namespace Telerik.Web.UI.Upload
{
    public class ProgressAreaLocalization
    {
        public string UploadedFiles { get; set; }
        public string CurrentFileName { get; set; }
        public string TotalFiles { get; set; }
    }
}
