/*
 * Tints a Graphic by multiplying its starting colour with every allocated channel colour, once per
 * frame. Callers allocate channels, set their Value, and free them when done.
 */
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.UI;

public class ColorModulator : MonoBehaviour {
	public class ColorChannel
	{
		Color _val = Color.white;
	
		public Color Value
		{
			get { return _val; }
			set { _val = value; }
		}
	}

	private ComRef<Graphic>		_graphic;
	private List<ColorChannel>	_channels = new List<ColorChannel>();
	private Color				_orignalColor = Color.white;

	void OnEnable()
	{
		_graphic = new ComRef<Graphic>(() => { 
			return GetComponent<Graphic>(); 
		});
	}

	// Use this for initialization
	void Start () {
		if(_graphic.IsValid())
		{
			_orignalColor = _graphic.Ref.color;
		}
	}

	Color Eval()
	{
		// White is the identity for multiplication, so with no channels the colour is unchanged.
		// For example, (1,0.5,1,1) times (0.5,1,1,1) gives (0.5,0.5,1,1).
		Color result = Color.white;

		foreach(var ch in _channels)
			result *= ch.Value;

		return result;
	}
	
	// Update is called once per frame
	void LateUpdate () {
		if(_graphic.IsValid())
		{
			// The tint starts again from the colour saved in Start each frame, so channel changes
			// don't compound.
			_graphic.Ref.color = _orignalColor * Eval();
		}
	}

	public ColorChannel AllocChannel()
	{
		ColorChannel channel = new ColorChannel();

		_channels.Add(channel);

		return channel;
	}

	public ColorChannel DeAllocate()
	{
		ColorChannel _channel;

		// This removes the most recent channel, or returns a new channel that isn't attached to
		// anything when the list is empty.
		if(_channels.Count >= 1)
		{
			_channel = _channels[_channels.Count - 1];
			_channels.RemoveAt(_channels.Count - 1);
		}
		else
		{
			_channel = new ColorChannel();
		}

		return _channel;
	}

	public void FreeChannel(ColorChannel ch)
	{
		_channels.Remove(ch);
	}
}
