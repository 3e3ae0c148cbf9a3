/*
 * On the first request, builds a tree of the image media folder: a fixed root node, one child per
 * top-level subfolder except any named CVS, and all deeper folders added recursively beneath each
 * child. Each node's value holds a directory path, and the mode parameter is read on every
 * request.
 */
using System;
using System.IO;

public partial class Media_ImageManager_MoveOrCopyResource : System.Web.UI.Page
{
    protected string _mode;

    protected void Page_Load(object sender, EventArgs e)
    {
        _mode = WebParam.GetStrParamValue("mode");

        if (!IsPostBack)
        {
            // MediaPath 폴더에 있는 리소스 목록의 트리보기 구성
            LoadFolderTree(GlobalConfig.MediaFolder + @"\Image");
        }
    }

    private void LoadFolderTree(string path)
    {
        // --- for image review RadTreeView.
        Telerik.Web.UI.RadTreeNode rootNode = new Telerik.Web.UI.RadTreeNode("이미지", GlobalConfig.MediaFolder + @"\Image\");
        // Only the root is tagged "Media" while every folder node is "Image", and its value ends
        // with a backslash, unlike the FullName values below it.
        rootNode.Category = "Media";
        rootNode.ImageUrl = "~/Images/Media/image_16.gif";
        rootNode.Expanded = true;
        DirectoryInfo directory = new DirectoryInfo(path);
        foreach (DirectoryInfo dir in directory.GetDirectories())
        {
            // The CVS filter applies only at this top level, since GetDirectories adds every
            // subfolder.
            if (dir.Name != "CVS")
            {
                Telerik.Web.UI.RadTreeNode child = new Telerik.Web.UI.RadTreeNode(dir.Name, dir.FullName);
                child.Category = "Image";
                child.ImageUrl = "~/Images/Media/foldr_16.gif";
                rootNode.Nodes.Add(child);

                GetDirectories(child, dir);
            }
        }

        ResourceTreeView.Nodes.Add(rootNode);
    }

    /// <summary>
    /// 파라미터로 넘어온 부모 폴더 아래에 있는 폴더들을 추가한다.
    /// </summary>
    private void GetDirectories(Telerik.Web.UI.RadTreeNode parent, DirectoryInfo parentDirectory)
    {                                                                                     
        // Depth-first: each node is attached before its own subfolders are walked, ending at
        // folders with none.
        foreach (DirectoryInfo dir in parentDirectory.GetDirectories())
        {
            Telerik.Web.UI.RadTreeNode node = new Telerik.Web.UI.RadTreeNode(dir.Name, dir.FullName);
            node.Category = "Image";
            node.ImageUrl = "~/Images/Media/foldr_16.gif";
            parent.Nodes.Add(node);

            GetDirectories(node, dir);
        }
    }
}
