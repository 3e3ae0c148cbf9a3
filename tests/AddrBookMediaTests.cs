/*
 * Drives the contact pages and the image folder manager through a Site and checks each action in
 * the rendered HTML and again in the database or on disk. The contact tests put their rows under a
 * fresh address-book Guid, so paging and filtering counts see only their own data. The folder
 * tests create real directories under Image and use a name built from the clock, so folders left
 * by earlier runs do not collide. Count is the database-side check that a grid action really
 * removed a row.
 */
using System;
using System.IO;
using System.Text;
using System.Text.RegularExpressions;
using Xunit;

/// <summary>The address book and the image manager, through the running site.</summary>
public class AddrBookMediaTests
{
    /// <summary>
    /// xUnit builds a new class instance for every test, so each test starts with its own Site.
    /// </summary>
    readonly Site site = new Site();
    /// <summary>
    /// Climbs two levels from the test output directory to the web project's image folder; folders
    /// made or removed here are real directories.
    /// </summary>
    static readonly string Image = Path.GetFullPath(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "../../Web/Media/Image"));

    /// <summary>
    /// CAST to int makes the boxed scalar unbox directly to int.
    /// </summary>
    static int Count(Guid book) { return (int)Db.Scalar("SELECT CAST(COUNT(*) AS int) FROM Contact WHERE ab_id = @p0", book); }

    [Fact]
    public void ContactsFilterPageAndDelete()
    {
        // 25 contacts in one book: 15 named Kim at one domain and 10 named Lee at another. The
        // names are zero-padded, so "Kim 11" sorts after "Kim 09".
        Guid book = Guid.NewGuid();
        for (int i = 1; i <= 15; i++)
            Db.Scalar("INSERT INTO Contact (ab_id, c_name, c_email, c_subscribe) VALUES (@p0, @p1, @p2, 1)", book, "Kim " + i.ToString("00"), "kim" + i + "@example.com");
        for (int i = 1; i <= 10; i++)
            Db.Scalar("INSERT INTO Contact (ab_id, c_name, c_email, c_subscribe) VALUES (@p0, @p1, @p2, 1)", book, "Lee " + i.ToString("00"), "lee" + i + "@other.example");

        site.Get("AddrBook/Contact.aspx?addrBook=" + book);
        // With no filter the grid shows 20 of the 25 rows, and a pager link to Page$1 leads to the
        // remaining 5.
        Assert.Equal(20, Regex.Matches(site.Html, "javascript:EditContact\\(").Count);
        Assert.Contains("Page$1", site.Html);

        // The upper-case filter still matches the "Kim" rows, so the name filter ignores case. A
        // page size of 10 over 15 matches gives 10 rows.
        site.Click("ApplyButton", "FilterNameTextBox", "KIM", "PageSizeTextBox", "10");
        Assert.Equal(10, Regex.Matches(site.Html, "javascript:EditContact\\(").Count);
        // Page indexes start at zero, so Page$1 is the second page: Kim 11 to Kim 15, which is 5
        // rows.
        site.PostBack("ContactGrid", "Page$1");
        Assert.Contains("<td>Kim 11</td>", site.Html);
        Assert.Equal(5, Regex.Matches(site.Html, "javascript:EditContact\\(").Count);

        // Cmd$Delete$0 deletes the first row of the page on screen, Kim 11, so the book drops from
        // 25 to 24 rows.
        site.PostBack("ContactGrid", "Cmd$Delete$0");
        Assert.Equal(24, Count(book));
        Assert.Equal(0, Db.Scalar("SELECT CAST(COUNT(*) AS int) FROM Contact WHERE ab_id = @p0 AND c_name = 'Kim 11'", book));
        Assert.DoesNotContain("<td>Kim 11</td>", site.Html);

        // Clearing the name filter and filtering the email on "other" leaves the 10 Lee rows,
        // exactly one page of 10 with no pager.
        site.Click("ApplyButton", "FilterNameTextBox", "", "FilterEmailTextBox", "other");
        Assert.Equal(10, Regex.Matches(site.Html, "javascript:EditContact\\(").Count);
        Db.Scalar("INSERT INTO Contact (ab_id, c_name, c_email, c_subscribe) VALUES (@p0, 'Park', 'park@other.example', 1)", book);
        // An 11th matching row plus the RebindContact request brings the pager back, so the grid
        // rereads the table and keeps the filter.
        site.PostBack("RadAjaxManager", "RebindContact");
        Assert.Contains("Page$1", site.Html);

        // A page size that is not a number leaves the previous size of 10 in force.
        site.Click("ApplyButton", "PageSizeTextBox", "열");
        Assert.Equal(10, Regex.Matches(site.Html, "javascript:EditContact\\(").Count);
    }

    [Fact]
    public void ContactsImportFromCsvAndReportABadLine()
    {
        Guid book = Guid.NewGuid();
        // The columns are in a different order from the table. One quoted field holds a comma and
        // another holds a line break; the break is dropped, so the stored name is "LeeJi". The
        // usrcol02 column lands in c_usrcol02.
        string csv = "email,subscribe,name,usrcol02\r\n" +
            "a@example.com,1,\"Kim, Minsu\",c1\r\n" +
            "b@example.com,0,\"Lee\r\nJi\",c2\r\n";
        site.Get("AddrBook/ImportContacts.aspx?addrBook=" + book);
        site.PostFile("DomainConnToolBar", "0", "FileUpload", "contacts.csv", Encoding.UTF8.GetBytes(csv));
        // UpdateAndExit() in the answer marks a successful import.
        Assert.Contains("UpdateAndExit()", site.Html);
        Assert.Equal("Kim, Minsu", Db.Scalar("SELECT c_name FROM Contact WHERE ab_id = @p0 AND c_email = 'a@example.com'", book));
        Assert.Equal("c1", Db.Scalar("SELECT c_usrcol02 FROM Contact WHERE ab_id = @p0 AND c_email = 'a@example.com'", book));
        Assert.Equal("LeeJi", Db.Scalar("SELECT c_name FROM Contact WHERE ab_id = @p0 AND c_email = 'b@example.com'", book));
        Assert.Equal(0, Db.Scalar("SELECT c_subscribe FROM Contact WHERE ab_id = @p0 AND c_email = 'b@example.com'", book));

        site.Get("AddrBook/ImportContacts.aspx?addrBook=" + book);
        site.PostFile("DomainConnToolBar", "0", "FileUpload", "bad.csv", Encoding.UTF8.GetBytes("name,email,subscribe\r\nc,c@example.com,1\r\nd,d@example.com,yes\r\n"));
        Assert.Matches("alert\\('[^']*, line 1 - d,d@example.com,yes'\\)", site.Html);
        Assert.Equal(3, Count(book));
    }

    [Fact]
    public void ImageFoldersCreateRenameRefuseAndDelete()
    {
        // Creates CVS so the tree can be checked to hide it. Any NewFolder left over is removed so
        // that "New" creates exactly that name.
        Directory.CreateDirectory(Path.Combine(Image, "CVS"));
        if (Directory.Exists(Path.Combine(Image, "NewFolder"))) Directory.Delete(Path.Combine(Image, "NewFolder"), true);
        string name = "Renamed" + DateTime.Now.Ticks;
        site.Get("Media/ImageManager/Default.aspx");
        Assert.DoesNotContain(">CVS<", site.Html);

        // "New" on node "0" creates NewFolder directly under the image root.
        site.PostBack("RadAjaxManager", "New", "MainTreeView", "0");
        Assert.True(Directory.Exists(Path.Combine(Image, "NewFolder")));
        // Reads the new node's path from its select('…') link; paths are node indexes joined by
        // underscores.
        string path = Regex.Match(site.Html, "select\\('([0-9_]+)',this\\)\"[^>]*>NewFolder<").Groups[1].Value;

        // A rename to a non-ASCII name is refused with the alert, and the folder keeps its name.
        site.PostBack("MainTreeView", path + "|새폴더");
        Assert.Contains("alert('폴더명은 영문 혹은 영문 + 숫자 조합만 가능합니다.')", site.Html);
        Assert.True(Directory.Exists(Path.Combine(Image, "NewFolder")));

        // First makes NewFolder inside NewFolder, then renames the outer folder. Its child keeps
        // its place, so the path with "_0" added then points at that child.
        site.PostBack("RadAjaxManager", "New", "MainTreeView", path);
        site.PostBack("MainTreeView", path + "|" + name);
        Assert.True(Directory.Exists(Path.Combine(Image, name)));
        Assert.False(Directory.Exists(Path.Combine(Image, "NewFolder")));
        Assert.Contains(">" + name + "<", site.Html);
        site.PostBack("RadAjaxManager", "New", "MainTreeView", path + "_0");
        Assert.True(Directory.Exists(Path.Combine(Image, name, "NewFolder", "NewFolder")));
        Assert.False(Directory.Exists(Path.Combine(Image, "NewFolder")));

        // Delete removes the folder together with its subfolders and takes the node out of the
        // tree.
        site.PostBack("RadAjaxManager", "Delete", "MainTreeView", path);
        Assert.False(Directory.Exists(Path.Combine(Image, name)));
        Assert.DoesNotContain(">" + name + "<", site.Html);

        // A folder made directly on disk shows up after Refresh, so the tree is reread from disk.
        Directory.CreateDirectory(Path.Combine(Image, "Fresh" + name));
        site.PostBack("RadAjaxManager", "Refresh", "MainTreeView", "0");
        Assert.Contains(">Fresh" + name + "<", site.Html);
        Directory.Delete(Path.Combine(Image, "Fresh" + name));
    }

    [Fact]
    public void FolderChooserListsFoldersWithoutCvs()
    {
        Directory.CreateDirectory(Path.Combine(Image, "CVS"));
        // Photos with a Summer child must render as a nested list, with CVS left out.
        Directory.CreateDirectory(Path.Combine(Image, "Photos", "Summer"));
        site.Get("Media/ImageManager/MoveOrCopyResource.aspx?mode=move");
        Assert.Contains(">Photos</span><ul>", site.Html);
        Assert.Contains(">Summer<", site.Html);
        Assert.DoesNotContain(">CVS<", site.Html);
    }
}
