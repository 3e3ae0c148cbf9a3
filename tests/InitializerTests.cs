/*
 * Runs the Initializer program the way users do and tests its batch splitting through Creator.
 * RunInitializer is also called by DataLayerTests to build the database. The tests run in order
 * because parallel runs are turned off for the assembly, which matters since they drop, create and
 * alter the one shared database. An empty install.log is read as a clean run.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Text;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

public class InitializerTests
{
    /// <summary>
    /// Subclasses DatabaseCreator with empty arguments only to reach GetCommandList, writing the
    /// text to a temporary file first.
    /// </summary>
    class Creator : Initializer4.DatabaseCreator
    {
        public Creator() : base("", "", "", "") { }
        public List<string> Split(string text)
        {
            string path = Path.GetTempFileName();
            File.WriteAllText(path, text);
            return GetCommandList(path, Encoding.UTF8);
        }
    }

    public static readonly string BinDir = Path.GetFullPath(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "../../Initializer4/bin"));

    /// <summary>Starts the Initializer as its users do and returns what install.log holds afterwards.</summary>
    public static string RunInitializer(string dir = null)
    {
        dir = dir ?? BinDir;
        string log = Path.Combine(dir, "install.log");
        // Deleting the old log means the returned text comes from this run only; an empty string
        // means no log was written.
        File.Delete(log);
        var info = new ProcessStartInfo("mono", "Initializer4.exe") { WorkingDirectory = dir, UseShellExecute = false };
        // MONO_IOMAP=all makes Mono ignore case and separators in file paths.
        info.EnvironmentVariables["MONO_IOMAP"] = "all";
        using (Process p = Process.Start(info))
            Assert.True(p.WaitForExit(120000), "the Initializer did not close by itself");
        return File.Exists(log) ? File.ReadAllText(log) : "";
    }

    [Fact]
    public void GoLinesSplitBatches()
    {
        var c = new Creator();
        // GO lines split batches whatever their case and are themselves dropped. Each kept line
        // ends in CRLF.
        Assert.Equal(new[] { "A\r\n", "B\r\nC\r\n" }, c.Split("A\ngo\nB\nC\nGO\n"));
        // An indented GO, or GO followed by text, is not a separator and stays in the batch.
        Assert.Equal(new[] { "A\r\n GO\r\nGO x\r\n" }, c.Split("A\n GO\nGO x\n"));
        // A last batch with no GO and no final newline is still returned, with CRLF added; empty
        // input gives no batches.
        Assert.Equal(new[] { "A\r\n", "tail\r\n" }, c.Split("A\nGo\ntail"));
        Assert.Empty(c.Split(""));
    }

    [Fact]
    public void FailingStepIsReportedAndLogged()
    {
        string dir = Path.Combine(Path.GetTempPath(), "Initializer4-" + Guid.NewGuid());
        Directory.CreateDirectory(Path.Combine(dir, "Schema"));
        foreach (string f in Directory.GetFiles(BinDir, "*", SearchOption.AllDirectories))
            if (!f.EndsWith("install.log")) File.Copy(f, dir + f.Substring(BinDir.Length));
        // Replaces the stored procedure script with an invalid statement, so that step fails.
        File.WriteAllText(Path.Combine(dir, "Schema", "Sp.sql"), "SELEC 1\nGO\n");
        string log = RunInitializer(dir);
        Assert.StartsWith("#Software: TabsMailer4 Initializer", log);
        Assert.Contains("저장 프로시저 생성 실패", log);
        Directory.Delete(dir, true);
    }

    [Fact]
    public void NewDatabaseIsCreatedAndUpdated()
    {
        Db.Drop();
        Assert.Equal("", RunInitializer());
        // WHERE 1 = 0 always counts 0, so each query only proves the table exists.
        foreach (string table in new[] { "GlobalConfig", "SmtpConfig", "LoginUser", "SystemEventLog", "Campaign", "CampaignTarget", "CampaignLink",
            "CampaignAttach", "CampaignTestLog", "EventLog", "SendOption", "Contact" })
            Assert.Equal(0, Db.Scalar("SELECT CAST(COUNT(*) AS int) FROM " + table + " WHERE 1 = 0"));
        Assert.Equal("463", Db.Scalar("SELECT gc_attr_value FROM GlobalConfig WHERE gc_attr_name = 'Version'"));

        // an empty database that an earlier run left is completed
        Db.Drop();
        // An empty database of the same name must be completed, not refused.
        Db.Psql("CREATE DATABASE tabsmailer4");
        Assert.Equal("", RunInitializer());
        Assert.Equal("463", Db.Scalar("SELECT gc_attr_value FROM GlobalConfig WHERE gc_attr_name = 'Version'"));
    }

    [Fact]
    public void ExistingDatabaseRunsOnlyNewerUpdates()
    {
        RunInitializer();
        // Raising the stored version to 470 and running again leaves 470, so updates at or below
        // the stored version are skipped and the version is never lowered.
        Db.Scalar("UPDATE GlobalConfig SET gc_attr_value = '470' WHERE gc_attr_name = 'Version'");
        Assert.Equal("", RunInitializer());
        Assert.Equal("470", Db.Scalar("SELECT gc_attr_value FROM GlobalConfig WHERE gc_attr_name = 'Version'"));
        Db.Scalar("UPDATE GlobalConfig SET gc_attr_value = '463' WHERE gc_attr_name = 'Version'");

        // a version that can't be read is logged as it is, and nothing is created
        Db.Scalar("ALTER TABLE GlobalConfig RENAME COLUMN gc_attr_value TO gc_value");
        string log = RunInitializer();
        Db.Scalar("ALTER TABLE GlobalConfig RENAME COLUMN gc_value TO gc_attr_value");
        Assert.Contains("gc_attr_value", log);
        Assert.DoesNotContain("생성 실패", log);
    }
}
