using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Sets the Text once at Start from the key in str; a language change afterwards is not shown.
/// </summary>
public class PolarisText : MonoBehaviour
{
    public string str;

    Text text;

	// Use this for initialization
	void Start ()
    {
        text = GetComponent<Text>();
        text.text = PolarisString.GetString(str);
	}
	
	// Update is called once per frame
	void Update ()
    {
		
	}
}
