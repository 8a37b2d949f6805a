/*
 * SceneTransition plays an in-curve animation while input is disabled, then loads or unloads a
 * scene additively. On any scene loaded or unloaded event, it frees unused assets, calls the
 * loaded callback and plays the out-curve. After that it turns transitions off, restores input and
 * calls the completion callback. The animation values go to TransitionManager. Transition is a
 * camera image effect that blits each frame through a shared material, using its current value as
 * the shader's "value" parameter.
 */
using UnityEngine;
using System.Collections;

public class SceneTransition : MonoBehaviour
{
	public delegate void EventHandler();

	private	EventHandler 	_onSceneLoaded;
	private	EventHandler	_onStartLoadAnimation;
	private	EventHandler	_onCompleteLoadAnimation;

	private	TransitionManager	_transManager;

	public	AnimationCurve	_inCurve = AnimationCurve.EaseInOut(0f, 0f, 1f, 1f);
	public	AnimationCurve 	_outCurve = AnimationCurve.EaseInOut(0f, 0f, 1f, 1f);
	public	float	duration = 2f;

	private	string	_scene = string.Empty;

	// Use this for initialization
	void Start ()
	{
		// These events fire for every scene load or unload, not only the scene passed to
		// StartTransition, and each one starts _finishLoading.
		UnityEngine.SceneManagement.SceneManager.sceneLoaded += OnLoaded;
		UnityEngine.SceneManagement.SceneManager.sceneUnloaded += OnUnLoaded;
		_transManager = MonoBehaviourSingleton<TransitionManager>.Instance;
	}

	void OnDestroy()
	{
		UnityEngine.SceneManagement.SceneManager.sceneLoaded -= OnLoaded;
		UnityEngine.SceneManagement.SceneManager.sceneUnloaded -= OnUnLoaded;
	}

	void OnLoaded (UnityEngine.SceneManagement.Scene scene, UnityEngine.SceneManagement.LoadSceneMode mode)
	{
		
		Resources.UnloadUnusedAssets ();

		if (_onSceneLoaded != null) {
			_onSceneLoaded ();
		}
		
		StartCoroutine(_finishLoading());
	}

	void OnUnLoaded (UnityEngine.SceneManagement.Scene scene)
	{
		Resources.UnloadUnusedAssets ();

		if (_onSceneLoaded != null) {
			_onSceneLoaded ();
		}

		StartCoroutine(_finishLoading());

	}

	
	void Update ()
	{

	}
	
	public void StartTransition(string scene, EventHandler onStartLoad, EventHandler onLoaded, EventHandler onComplete, bool Load = true)
	{
		// The callbacks are overwritten on every call, so a second transition started mid-way
		// replaces the first one's callbacks.
		_onSceneLoaded = onLoaded;
		_onStartLoadAnimation = onStartLoad;
		_onCompleteLoadAnimation = onComplete;
		_scene = scene;
		
		StartCoroutine(_startLoading( Load ));
	}

	IEnumerator	_finishLoading()
	{
		float t = duration;
		while (t > 0f) {
			// The curve input rises from 0 toward 1, e.g. with duration 2 and t at 1.5 it is 1 -
			// 0.75 = 0.25; the explicit call after the loop lands exactly on the curve's end
			// value.
			_transManager.UpdateAnimation(GetValueFromCurve(1f-t/ duration, _outCurve));
			t -= Time.deltaTime;
			
			yield return null;
		}
		
		_transManager.UpdateAnimation(GetValueFromCurve(1, _outCurve));
		yield return null;
		
		_transManager.EnableTransitions(false);
		InputManager.RestoreInputModules();
		yield return null;
		
		if (_onCompleteLoadAnimation != null) {
			_onCompleteLoadAnimation();
		}
	}
	
	IEnumerator	_startLoading( bool Load = true )
	{
		MonoBehaviourSingleton<solvodex.SolvodexCameraRig>.Instance.SwitchAssistEye(false);
		InputManager.DisableInputModules();
		
		float t = duration;
		
		_transManager.EnableTransitions(true);
		
		while (t > 0f) {
			// The curve input falls from 1 toward 0, the reverse of _finishLoading; a duration of
			// 0 or less skips the loop and jumps straight to the value at 0.
			_transManager.UpdateAnimation( GetValueFromCurve(t/duration, _inCurve));
			t -= Time.deltaTime;
			
			yield return null;
		}
		
		_transManager.UpdateAnimation(GetValueFromCurve(0f, _inCurve));
		
		yield return null;
		
		if (_onStartLoadAnimation != null) {
			_onStartLoadAnimation();
		}

		// The async operation is not awaited; completion is picked up by the scene event handlers.
		if ( Load ) {
			UnityEngine.SceneManagement.SceneManager.LoadSceneAsync(_scene, UnityEngine.SceneManagement.LoadSceneMode.Additive);
		}else {
			UnityEngine.SceneManagement.SceneManager.UnloadSceneAsync(_scene);
		}


	}
	
	float	GetValueFromCurve(float time, AnimationCurve _curve)
	{
		// Clamping keeps the curve input within 0..1 whatever the elapsed time or duration.
		time = Mathf.Clamp01(time);
		return	_curve.Evaluate(time);
	}
}


public class Transition: MonoBehaviour
{	
	/// <summary>
	/// Static, so every Transition shares one material, created by the first Start that finds it
	/// null.
	/// </summary>
	public static Material _material;

	private float _v = 1f;


	void Start()
	{
		if (_material == null)
		{
			_material = new Material (Shader.Find ("AlmeVel/Transition"));
		}
	}

	public float GetValue()
	{
		return _v;
	}

	public void SetValue(float t)
	{
		_v = t;
	}

	void OnRenderImage (RenderTexture src, RenderTexture dest)
	{
		_material.SetFloat ("value", _v);
		Graphics.Blit (src, dest, _material);
	}
}
