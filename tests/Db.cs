using System;
using System.Data;
using System.Data.SqlClient;
using System.Diagnostics;

/// <summary>Test access to the database through the SQL Server stand-in, as the programs reach it.</summary>
static class Db
{
    public const string ConnString = @"Data Source=(local)\TabsMailer4;Initial Catalog=TabsMailer4;User ID=sa;Password=x;Pooling=false";

    public static object Scalar(string sql, params object[] values)
    {
        using (var conn = new SqlConnection(ConnString))
        using (var cmd = new SqlCommand(sql, conn))
        {
            for (int i = 0; i < values.Length; i++) cmd.Parameters.AddWithValue("@p" + i, values[i] ?? DBNull.Value);
            conn.Open();
            return cmd.ExecuteScalar();
        }
    }

    /// <summary>Drops the database on PostgreSQL itself, whoever is connected to it.</summary>
    public static void Drop()
    {
        var info = new ProcessStartInfo("psql", "-h 127.0.0.1 -p 55432 -U postgres -d postgres -q -c \"DROP DATABASE IF EXISTS tabsmailer4 WITH (FORCE)\"") { UseShellExecute = false };
        using (Process p = Process.Start(info)) p.WaitForExit();
        SqlConnection.ClearAllPools();
    }
}
