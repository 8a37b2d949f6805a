// Stand-in for the SQLite4Unity3d plug-in (a Unity copy of sqlite-net): a small replacement written from the
// launcher's calls, not the real plug-in. NuGet's sqlite-net-pcl does the work; this only gives it the plug-in's
// namespace. [PrimaryKey, AutoIncrement] need nothing here: the table class sits in namespace SQLite, where
// sqlite-net's own attributes are found first.
using System;

namespace SQLite4Unity3d
{
    // The values are sqlite-net's, so the connection passes them on as they are.
    [Flags]
    public enum SQLiteOpenFlags
    {
        ReadWrite = 2,
        Create = 4
    }

    public class SQLiteConnection : SQLite.SQLiteConnection
    {
        public SQLiteConnection(string databasePath, SQLiteOpenFlags openFlags, bool storeDateTimeAsTicks)
            : base(databasePath, (SQLite.SQLiteOpenFlags)openFlags, storeDateTimeAsTicks)
        {
        }

        // The launcher calls this, which neither the plug-in nor sqlite-net has (their call is InsertOrReplace): it
        // stores one row of the videos table, replacing the row with the same path.
        public int Replace(string path, int mode, int encrypted)
        {
            return Execute("insert or replace into videos (path, mode, encrypted) values (?, ?, ?)", path, mode, encrypted);
        }
    }
}
