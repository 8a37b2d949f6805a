/*
 * Moves the object steadily along one chosen axis and measures its world distance from the start
 * every frame. Once that distance passes maxRange, the object snaps back to the start, so the
 * motion repeats as a loop.
 */
using UnityEngine;

public class MoveSelf : MonoBehaviour {
	public Direction direction;
	public float speed;
	public float maxRange;
	private Vector3 _direction;
	private Vector3 _originalPosition;
	private float _distance = 0;

	void Start () {
		_originalPosition = transform.position;
		_distance = 0;
		switch (direction) {
		case Direction.Up:
			_direction = Vector3.up;
			break;
		case Direction.Down:
			_direction = Vector3.down;
			break;
		case Direction.Right:
			_direction = Vector3.right;
			break;
		case Direction.Left:
			_direction = Vector3.left;
			break;
		default:
			// Any other Direction value leaves the object standing still.
			_direction = Vector3.zero;
			break;
		}
	}
	
	// Update is called once per frame
	void Update () {
		_distance = Vector3.Distance (transform.position, _originalPosition);
		if (_distance <= maxRange) {
			this.transform.Translate (_direction * Time.deltaTime * speed);
		} else {
			this.transform.position = _originalPosition;
		}
	}
}
