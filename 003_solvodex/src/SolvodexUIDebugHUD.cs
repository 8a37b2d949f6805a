/*
 * Shows a frame-rate readout and the latest log output in two Text children under "bg". Awake
 * stores the static instance and the output-text reference, and OnEnable then hooks Unity's log
 * callback, so every logged message is prepended through Log. Update counts frames and rewrites
 * the FPS text roughly twice a second.
 */
using UnityEngine;
using UnityEngine.UI;

public class SolvodexUIDebugHUD : MonoBehaviour {
	private static SolvodexUIDebugHUD _instance = null;

	int _frames;
	float _lastFPSTime;
	ComRef<Text> _fpsText;
	ComRef<Text> _outputText;

	void Awake() {
		_instance = this;
		// Set here, before OnEnable adds the log handler that writes to it.
		_outputText = new ComRef<Text> (()=>{
			return transform.Find ("bg/Output").GetComponent<Text>();
		});
	}
	
	void Start () {
		_fpsText = new ComRef<Text> (()=> {
			return transform.Find("bg/FPS").GetComponent<Text>();	
		});
	}
	
	public void Log (string str) {
		// New messages go on top. Once the text exceeds 200 characters, it is cut back to its
		// first 200, so the oldest lines fall off the bottom.
		_outputText.Ref.text = str + "\n" + _outputText.Ref.text;
		if (_outputText.Ref.text.Length > 200)
			_outputText.Ref.text = _outputText.Ref.text.Substring (0, 200);
	}
	
	void Update () {
		++_frames;
		float dt = Time.realtimeSinceStartup - _lastFPSTime;
		//check fps every 0.5 second
		if (dt > 0.5) {
			// Example: 30 frames over 0.5 s gives "60.0 - 16.667ms". The counter and timestamp are
			// then reset so that each reading covers only the last window.
			float fps = _frames / dt;
			float ms = dt / _frames * 1000;
			_fpsText.Ref.text = fps.ToString ("F1") + " - " + ms.ToString ("F3") + "ms";
			_frames = 0;
			_lastFPSTime = Time.realtimeSinceStartup;
		}
	}
	
	public static SolvodexUIDebugHUD Instance() {
		return _instance;
	}
	
	void onLog (string log, string stack, LogType type) {
		Log (log);
	}
	
	void OnEnable () {
		Application.logMessageReceived += onLog;
	}
	
	void OnDisable () {
		Application.logMessageReceived -= onLog;
	}
}
