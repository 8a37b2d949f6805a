/*
 * Opens an SQLite database by name and reads or writes rows of the videos table. Each row is keyed
 * by path and holds a mode and an encrypted flag.
 */
using UnityEngine;
using System;
using System.IO;
using System.Linq;

using SQLite4Unity3d;

public class DataService  {
	private SQLiteConnection _connection;

	public DataService(string DatabaseName)
	{
		// Under the application data folder; the directory must already exist for the open to
		// succeed.
		string Path = System.IO.Path.Combine(System.Environment.GetFolderPath(System.Environment.SpecialFolder.ApplicationData), "SolvodexPlayer", "userdata", "Database", DatabaseName);
		_connection = new SQLiteConnection(Path, SQLiteOpenFlags.ReadWrite | SQLiteOpenFlags.Create, false);
		Debug.Log("Final PATH: " + Path);

	}

	public SQLite.videos GetVideoData(string videoPath)
	{
        // Returns null when no row matches the exact path string, so callers must normalise paths
        // the same way.
        return _connection.Table<SQLite.videos>().Where(x => x.path == videoPath).FirstOrDefault();
	}

	public SQLite.videos ReplaceVideo(string videoPath, int videoMode, int videoEncrypted) {
		SQLite.videos R = new SQLite.videos {
			path = videoPath,
			mode = videoMode,
			encrypted = videoEncrypted
		};

		// Writes the row built above and returns that object, not a row read back from the
		// database.
		_connection.Replace (R.path,R.mode, R.encrypted);
		return R;
	}
}
