/*
 * Lists the supported database engines and the connection string names for the auth, main and
 * forex databases; the bootstrapper reads DB_CONNECTION_STRING through DBConnectionString.
 */
namespace LanneDor.MELTANIA.DataAccessObjects
{
    public enum DatabaseType
    {
        None,
        PostgreSQL,
        MicrosoftSQLServer
    }

    public static class EnvironmentVariables
    {
        public const string AuthConnectionString = "AUTH_CONNECTION_STRING";
        public const string DBConnectionString = "DB_CONNECTION_STRING";
        public const string ForexConnectionString = "FOREX_CONNECTION_STRING";
    }
}
