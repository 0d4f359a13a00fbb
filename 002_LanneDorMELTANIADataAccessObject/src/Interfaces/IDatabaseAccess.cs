/*
 * Contract for running a raw SQL command against a connection string and reporting success.
 */
namespace LanneDor.MELTANIA.DataAccessObjects.Interfaces
{
    public interface IDatabaseAccess
    {
        bool ExecuteNonSafeSql(string connectionString, string sql);
    }
}
