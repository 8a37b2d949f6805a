/*
 * Base window behaviour: virtual Unity hooks for subclasses, plus a Close that a subclass can veto
 * through OnBeforeClose before the object is deactivated and the callback runs.
 */
using UnityEngine;

public class Window : MonoBehaviour
{
	public delegate void OnClosedDelegate();	
	
	// Subclassing
	protected virtual void Start() 
	{ 
		
	}

	protected virtual void OnApplicationFocus(bool hasFocus)
	{
		
	}
	
	protected virtual void OnApplicationPause(bool pauseStatus)
	{
		
	}
	
	protected virtual void Update()
	{
		
	}
	
	public virtual bool OnBeforeClose()
	{
		return true;
	}
	
	public virtual void Close(OnClosedDelegate onClosed)
	{
		// When OnBeforeClose returns false, the window stays active and onClosed is not called.
		if (!OnBeforeClose())
		{
			return;
		}
		
		gameObject.SetActive(false);
		
		if ( onClosed != null ) 
		{
			onClosed();
		}
	}

	private void OnDestroy()
	{
		// Destruction goes through the same close path, with no callback.
		Close(null);
	}
}
