using UnityEngine;

public class RotateSelf : MonoBehaviour {
	public float RotateSpeed;

	// Use this for update

	void Update () {
		// Spins at RotateSpeed degrees per second, scaled by frame time.
		transform.Rotate (- transform.forward * RotateSpeed * Time.deltaTime);

	}
}
