/*
 * Declares how shared code obtains an SQLite.Net connection from the platform.
 */
using SQLite.Net;

namespace JalbeNex.Interfaces
{
    public interface ISQLite
    {
        SQLiteConnection GetConnection();
    }
}
