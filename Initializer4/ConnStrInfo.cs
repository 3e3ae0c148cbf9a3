/*
 * Holds the server, database name and SQL login that MainForm passes to DatabaseCreator.
 */
namespace Initializer4
{
    public struct ConnStrInfo
    {
        public static string Server = @"(local)\TabsMailer4";
        public static string Database = "TabsMailer4";
        public static string UserId = "sa";
        public static string Password = "<DB_PASSWORD>";
    }
}
