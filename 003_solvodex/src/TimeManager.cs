/*
 * Runs delayed callbacks from a lazily created singleton GameObject that survives scene loads.
 * WaitForSeconds always starts the coroutine on Instance, and the delay is measured in real time,
 * so Time.timeScale does not stretch it.
 */
using UnityEngine;
using System.Collections;

public class TimeManager : MonoBehaviour {

	private static TimeManager _instance;

	public static TimeManager Instance
	{
		get
		{
			if( _instance != null )
			{
				return _instance;
			}

			var obj = new GameObject( "[TimeManager]" );
			DontDestroyOnLoad( obj );

			_instance = obj.GetComponent<TimeManager>();
			if( _instance == null )
			{
				_instance = obj.AddComponent<TimeManager>();
			}
			return _instance;
		}
	}

	private IEnumerator _CoWaitForSeconds ( float time, System.Action next )
	{
		yield return new WaitForSecondsRealtime (time);
		next.Invoke ();
	}

	public void WaitForSeconds( float time, System.Action next) 
	{
		Instance.StartCoroutine (_CoWaitForSeconds (time, next));
	}

	void Start () {
	}
	
	void Update () {

	}
}
