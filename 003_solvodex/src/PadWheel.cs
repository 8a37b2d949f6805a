using UnityEngine;

public class PadWheel : MonoBehaviour {
	private MeshRenderer _mesh;

	// Use this for initialization
	void Start () {
		
	}
	
	// Update is called once per frame
	void Update () {
		
	}

	/// <summary>
	/// Caches the renderer on first call and writes the shader's _Dir vector. Reading .material
	/// gives this renderer its own material instance.
	/// </summary>
	public void SetDir(Vector2 v)
	{
		if (_mesh == null)
		{
			_mesh = GetComponent<MeshRenderer>();
		}
		_mesh.material.SetVector("_Dir", v);
	}
}
