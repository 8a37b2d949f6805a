/*
 * Passes volume and brightness steps through to the SolvodexJNI bridge and reads the resulting
 * level back, through one lazily created shared instance. Only the volume path is serialized by a
 * lock, so a step and its read-back stay paired.
 */
using UnityEngine;
public class MultiThreadCallUnitl
{

	private static MultiThreadCallUnitl _instance = null;
	object updateSystemVolumeLock;

	/// <summary>
	/// Lazily creates the single instance and runs Init before returning it, so the lock object
	/// exists before any call to updateSystemVolume.
	/// </summary>
	public static MultiThreadCallUnitl Instance()
	{
		if (_instance == null)
		{
			_instance = new MultiThreadCallUnitl();
			_instance.Init();
		}
		return _instance;
	}

	void Init()
	{
		updateSystemVolumeLock = new object();
	}

	/// <summary>
	/// A flag of 1 steps up, -1 steps down, and any other value only reads the level. The read-back
	/// is scaled by 150 and truncated, so 0.5 returns 75.
	/// </summary>
	public int updateSystemVolume(int flag)
	{
		lock (updateSystemVolumeLock)
		{
				if (flag == 1)
				{
					SolvodexJNI.SystemVolumeUp();
				}
				else if (flag == -1)
				{
					SolvodexJNI.SystemVolumeDown();
				}

			return (int)(SolvodexJNI.GetSystemVolume() * 150);

		}
	}

	/// <summary>
	/// Uses the same flag convention as updateSystemVolume but takes no lock, and returns the
	/// brightness level unscaled.
	/// </summary>
	public int updateSystemBrightness(int flag)
	{
		if (flag == 1)
		{
			SolvodexJNI.BrightnessUp();
		}
		else if (flag == -1)
		{
			SolvodexJNI.BrightnessDown();
		}
		
		return SolvodexJNI.GetBrightnessLevel();
	}
}
