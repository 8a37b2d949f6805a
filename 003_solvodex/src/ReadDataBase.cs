/*
 * Fills playback arguments from the video database. A failed lookup falls back to a default mode
 * and records the path.
 */
using UnityEngine;
using System;

public class ReadDataBase : MonoBehaviourSingleton<ReadDataBase>
{

	public void AnalyzeDataBase(VideoStartArgs videoArgs)
	{
		try 
		{
			DataService ds = new DataService ("videoinfo.db");
			// Backslashes become forward slashes so lookups match rows stored by setMode.
			videoArgs.VideoPath = videoArgs.VideoPath.Replace ("\\", "/");
			Debug.Log (videoArgs.VideoPath);
			var queryVideoPath = ds.GetVideoData (videoArgs.VideoPath);
			// This is a substring test anywhere in the path, so "jpg" in a folder name also counts
			// as an image.
			if (!videoArgs.VideoPath.Contains ("jpg") && !videoArgs.VideoPath.Contains("png")) 
			{
				if (videoArgs.playmode == -1) {
					// A playmode of -1 means unset, so only then is the stored mode used.
					videoArgs.playmode = queryVideoPath.getMode ();
				}
				videoArgs.encrypted = queryVideoPath.getEncrypted ();		
			} else {
				// For example, mode 16 or higher gives Panoed 1, and mode 15 gives 0.
				if (queryVideoPath.getMode () >= 16) {
					videoArgs.Panoed = 1;
				} else {
					videoArgs.Panoed = 0;
				}
				videoArgs.encrypted = queryVideoPath.getEncrypted ();
			}
		} catch(Exception e) {
			Debug.Log("Can not load database" + e);
			// When no row exists, the query result is null and the call above throws, so this
			// branch creates the row.
			if (videoArgs.playmode == -1) {
				videoArgs.playmode = 0;
			}
			setMode (videoArgs.VideoPath, videoArgs.playmode);
		}
	}
	public void setMode(string fileName, int fileMode) {
		try {
			DataService ds = new DataService ("videoinfo.db");
			ds.ReplaceVideo (fileName, fileMode,PlayerPrefs.GetInt("Encrypted"));

		}catch(Exception e) 
		{
			Debug.Log ("Exception is "+e);
		}

	}

}
