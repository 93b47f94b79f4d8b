// Stand-in for SQLite.Net-PCL's platform objects: the Android platform the head hands to the
// connection. The work itself is done by Microsoft.Data.Sqlite, so it carries nothing.
namespace SQLite.Net
{
    /// <summary>
    /// The platform a connection is opened on.
    /// </summary>
    public interface ISQLitePlatform
    {
    }
}

namespace SQLite.Net.Platform.XamarinAndroid
{
    public class SQLitePlatformAndroid : ISQLitePlatform
    {
    }
}
