using UnityEngine;

/// <summary>
/// Keyboard page navigation: 0 goes to the first page, 1 to the previous and 2 to the next.
/// </summary>
public class TutorialDebug : MonoBehaviour
{
    App _app;

    // Use this for initialization
    void Start ()
    {
        _app = GetComponent<App>();
	}
	
	// Update is called once per frame
	void Update () 
    {
        if (Input.GetKeyUp(KeyCode.Alpha0))
        {
            _app.SetPage(0);
        }

        if (Input.GetKeyUp(KeyCode.Alpha1))
        {
            _app.PrevPage();
        }

        if (Input.GetKeyUp(KeyCode.Alpha2))
        {
            _app.NextPage();
        }
    }
}
