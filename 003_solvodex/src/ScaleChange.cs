/*
 * Pulses the object's x and y scale by speed per second between minRate and maxRate, leaving z
 * alone except when clamping sets it to 1.
 */
using UnityEngine;

public class ScaleChange : MonoBehaviour {
	public float speed;
	public float minRate;
	public float maxRate;
	public bool  singleTrack;
	private bool flag = false;
	// Use this for initialization
	void Start () {
	}

	// Update is called once per frame
	void Update () {
		// Single-track mode only grows. Once x leaves the range it jumps back to minRate; for
		// example, with min 1 and max 1.5 it restarts at 1 after passing 1.5.
		if (singleTrack) {
			if (transform.localScale.x >= minRate && transform.localScale.x <= maxRate) {
				transform.localScale += new Vector3 (speed * Time.deltaTime, speed * Time.deltaTime, 0);
			} else {
				transform.localScale = new Vector3 (minRate, minRate, 1);
			}
		} else {
			if (transform.localScale.x >= minRate && transform.localScale.x <= maxRate) {
				if (flag) {
					transform.localScale -= new Vector3 (speed * Time.deltaTime, speed * Time.deltaTime, 0);
				} else {
					transform.localScale += new Vector3 (speed * Time.deltaTime, speed * Time.deltaTime, 0);
				}
			}
			// Ping-pong mode clamps at either bound and flips flag, so the following frames shrink
			// after hitting max and grow after hitting min.
			if (transform.localScale.x > maxRate) {
				transform.localScale = new Vector3 (maxRate, maxRate, 1);
				flag = true;
			} else if (transform.localScale.x < minRate) {
				transform.localScale = new Vector3 (minRate, minRate, 1);
				flag = false;
			}
		}
	}
}
