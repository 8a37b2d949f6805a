using UnityEngine;
using solvodex;

/// <summary>
/// Neither override calls the base, so PosterWindow's Start and Update do not run here.
/// </summary>
public class NotifyTips : PosterWindow {

	// Use this for initialization
	protected override void Start () {
		SolvodexUIText displayText =transform.Find("DisplayText").GetComponent<SolvodexUIText>();
		displayText.TextString=LocalStrings.Instance().Get(51429);
	}
	
	// Update is called once per frame
	protected override void Update () {
	
	}
}
