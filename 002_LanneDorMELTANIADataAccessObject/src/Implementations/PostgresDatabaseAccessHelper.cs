/*
 * Runs one SQL text on a new Npgsql connection that is opened and disposed on each call. Any
 * exception from opening or executing is written to the console and turned into false, so callers
 * see only a bool.
 */
using System;
using Npgsql;
using LanneDor.MELTANIA.DataAccessObjects.Interfaces;

namespace LanneDor.MELTANIA.DataAccessObjects.Implementations
{
    public class PostgresDatabaseAccessHelper : IDatabaseAccess
    {
        public bool ExecuteNonSafeSql(string connectionString, string sql)
        {
            bool result = true;

            try
            {
                using var conn = new NpgsqlConnection(connectionString);
                using var command = new NpgsqlCommand();
                conn.Open();
                command.Connection = conn;
                command.CommandText = sql;
                command.ExecuteNonQuery();
            }
            catch (Exception ex)
            {
                result = false;
                Console.WriteLine("ExecuteNonSafeSql failed " + ex.Message);
            }

            return result;
        }
    }
}
