/*
 * Times a section of code: construction starts a stopwatch, and Elapsed stops it and logs the tag
 * with the milliseconds since construction.
 */
using UnityEngine;
using System.Diagnostics;

namespace solvodex {
	public class ProfilingTimer
	{
		private string _tag = "ProfilingTimer";
		
		private Stopwatch _timer = new Stopwatch();
		
		public ProfilingTimer(string tag)
		{
			_tag = tag;
			_timer.Start();
		}

		public void Elapsed()
		{
			_timer.Stop();
			UnityEngine.Debug.Log(_tag + ": " + _timer.ElapsedMilliseconds + " ms");
		}
	}
}
