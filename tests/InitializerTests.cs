using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Text;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

public class InitializerTests
{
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

    public static readonly string BinDir = Path.GetFullPath(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "../../010_Initializer4/bin"));

    /// <summary>Starts the Initializer as its users do and returns what install.log holds afterwards.</summary>
    public static string RunInitializer()
    {
        string log = Path.Combine(BinDir, "install.log");
        File.Delete(log);
        var info = new ProcessStartInfo("mono", "Initializer4.exe") { WorkingDirectory = BinDir, UseShellExecute = false };
        info.EnvironmentVariables["MONO_IOMAP"] = "all";
        using (Process p = Process.Start(info))
            Assert.True(p.WaitForExit(120000), "the Initializer did not close by itself");
        return File.Exists(log) ? File.ReadAllText(log) : "";
    }

    [Fact]
    public void GoLinesSplitBatches()
    {
        var c = new Creator();
        Assert.Equal(new[] { "A\r\n", "B\r\nC\r\n" }, c.Split("A\ngo\nB\nC\nGO\n"));
        Assert.Equal(new[] { "A\r\n GO\r\nGO x\r\n" }, c.Split("A\n GO\nGO x\n"));
        Assert.Equal(new[] { "A\r\n", "tail\r\n" }, c.Split("A\nGo\ntail"));
        Assert.Empty(c.Split(""));
    }

    [Fact]
    public void FailingStepIsReportedAndLogged()
    {
        string log = RunInitializer();
        Assert.StartsWith("#Software: TabsMailer4 Initializer", log);
        Assert.Contains("Snix_Connect", log);
    }
}
