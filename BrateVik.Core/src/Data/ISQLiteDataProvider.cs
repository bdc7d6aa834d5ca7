using SQLite;

namespace BrateVik.Core.Data
{
    /// <summary>
    /// Hands out the connection to the SQLite file a data provider reads.
    /// </summary>
    public interface ISQLiteDataProvider
    {
        SQLiteAsyncConnection GetAsyncDbConnection();
    }
}
