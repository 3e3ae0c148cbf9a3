/*
 * Shows and edits the image media folders on disk as a tree. On the first request it builds a root
 * node for the Image folder under GlobalConfig.MediaFolder and recursively adds a node for each
 * subdirectory. Each node's Value holds its path relative to the media folder, and every handler
 * rebuilds the absolute path by putting the media folder back in front. Ajax requests act on the
 * selected node: "New" creates a folder, "Delete" removes one and "Refresh" re-reads children from
 * disk. Renaming a node moves the directory and reloads that node's subtree.
 */
using System;
using System.Globalization;
using System.IO;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Xml.Linq;
using Telerik.Web.UI;

public class Media_ImageManager_Default : System.Web.UI.Page
{

    #region Controls

    protected RadCodeBlock cb0;
    protected RadCodeBlock cb1;
    protected ScriptManager MainScriptManager;
    protected RadToolBar MainToolBar;
    protected RadPane MenuPane;
    protected RadTreeView MainTreeView;
    protected RadPane NavigatorPane;
    protected RadSplitBar RadSplitBar1;
    protected RadPane InnerMainPane;
    protected RadSplitter InnerSplitter;
    protected RadPane MainPane;
    protected RadSplitter MainSplitter;
    protected RadAjaxManager RadAjaxManager;
    protected RadContextMenu MediaContextMenu;
    protected RadContextMenu ImageContextMenu;
    protected HtmlForm formD;

    #endregion

    #region Private Members

    /// <summary>
    /// Set only by Page_Load on the first request, so on postbacks a new page instance leaves it
    /// empty.
    /// </summary>
    string _resourcePath = "";

    #endregion

    protected void Page_Load(object sender, EventArgs e)
    {
        // The tree is built only on the initial request, so postback handlers work on the nodes
        // already in the tree.
        if (!IsPostBack)
        {
            _resourcePath = string.Format("{0}\\Image", GlobalConfig.MediaFolder);
            LoadFolderTree(_resourcePath);
        }
    }

    /// <summary>
    /// Dispatches on the string argument of the Ajax request; any argument other than the three
    /// names does nothing.
    /// </summary>
    protected void RadAjaxManager_AjaxRequest(object sender, Telerik.Web.UI.AjaxRequestEventArgs e)
    {
        string argument = e.Argument;
        switch (argument)
        {
            case "New": CreateFolder(MainTreeView.SelectedNode); break;

            case "Delete": RemoveFolder(MainTreeView.SelectedNode); break;

            case "Refresh": RefreshFolder(MainTreeView.SelectedNode); break;
            default: break;
        }

    }

    protected void MainTreeView_NodeEdit(object sender, RadTreeNodeEditEventArgs e)
    {
        string text = e.Text;
        // The node value already begins with a backslash, for example "\Image\Cats", so it is
        // appended to the media folder without a separator.
        string oldPath = string.Format("{0}{1}", GlobalConfig.MediaFolder, e.Node.Value);
        // The new path is a sibling in the same parent directory, with only the last segment
        // replaced by the typed text.
        string newPath = string.Format("{0}\\{1}", Directory.GetParent(oldPath), text);
        string relativePath = GetRelativePath(newPath);
        
        // Directory.Exists is tested first, so a name that already exists is refused silently,
        // while a new but invalid name produces an alert from ValidationCheck.
        if (!Directory.Exists(newPath) && ValidationCheck(text)) //미디어폴더/미디어유형/텍스트 폴더가 없으면
        {
            Directory.Move(oldPath, newPath); //폴더명 수정
            e.Node.Text = text;
            e.Node.Value = relativePath;
            // Child values still hold the old path prefix, so they are dropped and read again
            // under the new path.
            e.Node.Nodes.Clear(); //하위 폴더도 새 경로로 다시 읽는다
            GetDirectories(e.Node, new DirectoryInfo(newPath));
        }
    }
    
    private void LoadFolderTree(string path)
    {       
        // The root value "\Image" is the relative form of the path passed in, which lets Refresh
        // and New rebuild the absolute path from it.
        RadTreeNode node = new RadTreeNode("이미지", "\\Image");
        node.Category = "Media";
        node.ImageUrl = "~/Images/Media/image_16.gif";
        node.Expanded = true;

        DirectoryInfo directoryInfo = new DirectoryInfo(path);

        DirectoryInfo[] infos = directoryInfo.GetDirectories();

        //Node에 폴더 목록 출력
        foreach (DirectoryInfo directory in infos)
        {
            // CVS folders are skipped only at this first level; deeper levels rely on the check in
            // GetDirectories.
            if (directory.Name != "CVS") //CVS폴더에 출력 방지
            {
                RadTreeNode childNode = new RadTreeNode(directory.Name, GetRelativePath(directory.FullName));
                childNode.Category = "Image";
                childNode.ImageUrl = "~/Images/Media/foldr_16.gif";
                node.Nodes.Add(childNode);

                GetDirectories(childNode, directory);
            }
        }

        MainTreeView.Nodes.Add(node);
    }

    private void GetDirectories(RadTreeNode parent, DirectoryInfo parentDirectory)
    {
        foreach (DirectoryInfo childDirectory in parentDirectory.GetDirectories())
        {
            // The CVS filter applies only when the parent is a root node, so CVS folders nested
            // deeper still appear.
            if (parent.ParentNode == null && childDirectory.Name == "CVS") continue; //최상위 노드를 다시 읽을 때도 CVS폴더 출력 방지
            RadTreeNode subNode = new RadTreeNode(childDirectory.Name, GetRelativePath(childDirectory.FullName));
            subNode.Category = "Image";
            subNode.ImageUrl = "~/Images/Media/foldr_16.gif";
            parent.Nodes.Add(subNode);

            GetDirectories(subNode, childDirectory);
        }
    }

    private void CreateFolder(RadTreeNode selectedNode)
    {
        if (selectedNode != null)
        {
            string value = selectedNode.Value;
            // The name is always NewFolder, so a second create in the same folder alerts until the
            // first one has been renamed.
            string path = string.Format("{0}{1}\\NewFolder", GlobalConfig.MediaFolder, value);      
               
            if (!Directory.Exists(path))
            {
                Directory.CreateDirectory(path); //새폴더 생성

                RadTreeNode node = new RadTreeNode("NewFolder", GetRelativePath(path));
                node.Category = "Image";
                node.ImageUrl = "~/Images/Media/foldr_16.gif";
                node.Selected = true;
                selectedNode.Nodes.Add(node);
                selectedNode.Expanded = true;
            }
            else
            {
                RadAjaxManager.Alert("같은 이름의 폴더가 이미 존재합니다.");
            }            
        }
    }

    private void RemoveFolder(RadTreeNode selectedNode)
    {
        if (selectedNode != null)
        {
            string path = string.Format("{0}\\{1}", GlobalConfig.MediaFolder, selectedNode.Value);
            if (Directory.Exists(path))
            {
                // The delete is recursive, so all files and subfolders go too; if it throws, the
                // node is not removed.
                Directory.Delete(path, true);

                selectedNode.Remove();
            }
        }
    }

    private void RefreshFolder(RadTreeNode selectedNode)
    {
        if (selectedNode == null)
        {
            return;
        }

        RadTreeNode parent = selectedNode.ParentNode;

        // For a child node, the parent's whole child list is rebuilt, which refreshes the selected
        // node and its siblings. For the root, its own children are rebuilt.
        if (parent != null)
        {
            parent.Nodes.Clear(); //Childen 삭제

            string path = string.Format("{0}\\{1}", GlobalConfig.MediaFolder, parent.Value);

            DirectoryInfo directoryInfo = new DirectoryInfo(path);

            GetDirectories(parent, directoryInfo);
        }
        else
        {
            selectedNode.Nodes.Clear();
            string path = string.Format("{0}\\{1}", GlobalConfig.MediaFolder, selectedNode.Value);
            DirectoryInfo directoryInfo = new DirectoryInfo(path);

            GetDirectories(selectedNode, directoryInfo);
        }
    }

    /// <summary>
    /// Returns true only when every character is an uppercase or lowercase letter or a decimal
    /// digit, so an empty name passes. The first rejected character throws, which ends the loop;
    /// the catch shows the message as an alert, and false is returned.
    /// </summary>
    private bool ValidationCheck(string name)
    {
        bool okay = true;

        char[] nameChars = name.ToCharArray();

        try
        {
            foreach (char nameChar in nameChars)
            {
                // Check for invalid path chars.
                char[] pathChars = Path.GetInvalidPathChars();
                foreach (char pathChar in pathChars)
                {
                    if (nameChar == pathChar)
                    {
                        okay = false;
                        throw new Exception("폴더명은 영문 혹은 영문 + 숫자 조합만 가능합니다.");
                    }
                }

                // Letters without case, such as Hangul, fall in OtherLetter, and they are also
                // rejected by the check below.
                UnicodeCategory category = Char.GetUnicodeCategory(nameChar);

                //Check Korean Code
                if (category == UnicodeCategory.OtherLetter)
                {
                    okay = false;
                }

                //Check for chars that are non numeric or non letter.
                if (category != UnicodeCategory.UppercaseLetter
                        && category != UnicodeCategory.LowercaseLetter
                        && category != UnicodeCategory.DecimalDigitNumber)
                {
                    okay = false;
                    throw new Exception("폴더명은 영문 혹은 영문 + 숫자 조합만 가능합니다.");
                }
            }
        }
        catch(Exception ex)
        {
            RadAjaxManager.Alert(ex.Message);
        }

        return okay;
    }

    private string GetRelativePath(string fullName)
    {
        string root = GlobalConfig.MediaFolder;
        // Replace removes every occurrence of the root, not just the prefix; with MediaFolder
        // "C:\Media", "C:\Media\Image\Cats" becomes "\Image\Cats".
        return fullName.Replace(root, "");
    }
}
