/*
 * Shows a timed text notice as a pair of per-eye overlays. Notification is a lazily loaded prefab
 * singleton: OpenNotifiction cancels any running notice, hides the current one, then starts a
 * coroutine that shows the text and hides it after a real-time delay. Note owns the drawing. Its
 * constructor reads eye separation and projection from the device info; show allocates a layer,
 * renders the background and text into a render texture, and places each eye's copy horizontally
 * shifted by a disparity derived from distance. Hide and Release give the layer back.
 */
using solvodex;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

class Note
{
	/// <summary>
	/// The font material is static and created once, on the first Note, then shared by every later
	/// Note.
	/// </summary>
	static Material _fontMat = null;
	SolvodexUIRenderTexture _renderTexture;

	Texture _bg;
	TextureOverlay _leftEye;
	TextureOverlay _rightEye;
	float _half_ipd = 0.064f;
	int _resolution = 1024;
	float _projX;
	SolvodexML _layer;
	float _dist;

	public Note(Texture2D bg, int sizeX, int sizeY)
	{

		if (_fontMat == null)
			_fontMat = new Material(Shader.Find("AlmeVel/Font"));

		_half_ipd = SolvodexManager.DeviceInfo.ipd * 0.5f;
		float fovVertival = SolvodexManager.DeviceInfo.fov_y;
		float aspect = (float)SolvodexManager.DeviceInfo.resolution_x / SolvodexManager.DeviceInfo.resolution_y;
		_resolution = SolvodexManager.DeviceInfo.resolution_x;
		// Horizontal projection scale is the cotangent of half the vertical field of view divided
		// by the aspect ratio, and it feeds the disparity computed in ImageSpaceOffset.
		_projX = 1 / Mathf.Tan(Mathf.PI / 180 * (fovVertival / 2));
		_projX = _projX / aspect;
		_bg = bg;
	}

	void UpdateContent(string msg, FontData fontData, Color fontClr, int charSpacing)
	{
		// Draws inset by one texel on each side: for _sizeX 256 the rect starts at 1/256 and is
		// 254/256 wide.
		Rect rect = new Rect(1.0f / _sizeX, 1.0f / _sizeY, (float)(_sizeX - 2) / _sizeX, (float)(_sizeY - 2) / _sizeY);

		_renderTexture.Begin();
		_renderTexture.Clear();
		_renderTexture.DrawTexture(_bg, rect, UnityEngine.Rendering.BlendMode.One, UnityEngine.Rendering.BlendMode.Zero);
		_renderTexture.DrawText(fontData, msg, fontClr, rect, 1.0f, charSpacing, _fontMat);
		_renderTexture.End();
	}

	/// <summary>
	/// Hides both eyes and frees the layer, then drops the texture and overlay references. It does
	/// nothing if show never ran.
	/// </summary>
	public void Release()
	{
		if (_layer == null || _leftEye == null || _rightEye == null)
			return;

		_layer.Begin();
		_leftEye.Hide(TextureOverlay.Eye.left, _layer);
		_rightEye.Hide(TextureOverlay.Eye.right, _layer);
		_layer.End();
		SolvodexMLManager.FreeLayer(_layer);
		_layer = null;

		_bg = null;
		_leftEye = null;
		_rightEye = null;
	}

	/// <summary>
	/// Keeps the shift between 0 and half the screen minus half the note minus one: for resolution
	/// 1024 and _sizeX 256 that is 512-128-1 = 383.
	/// </summary>
	int ClampOffset(int offset)
	{
		int sizeX = (int)(_resolution / 2.0f - _sizeX / 2.0f - 1.0f);
		offset = Mathf.Clamp(offset, 0, sizeX);

		return offset;
	}

	float scaleX = 1.0f;
	/// <summary>
	/// Disparity in pixels is half_ipd * projX / distance * resolution/2. For half_ipd 0.032, projX
	/// 1, resolution 1024 and distance 1 this gives about 16.4, truncated to 16. Larger distances
	/// shrink it toward 0.
	/// </summary>
	int ImageSpaceOffset(float distance)
	{
		distance /= scaleX;

		float offsetx = _half_ipd * _projX;
		offsetx /= -distance;
		offsetx = offsetx * _resolution * 0.5f;
		offsetx = Mathf.Abs(offsetx);
		return (int)offsetx;
	}

	private int _sizeX = 1;
	private int _sizeY = 1;

	/// <summary>
	/// Replaces the render texture and creates both eye overlays over it, so the two eyes always
	/// share one texture.
	/// </summary>
	void ResetBuffers(int sizeX, int sizeY)
	{
		if (_renderTexture != null)
			_renderTexture.Release();

		_renderTexture = new SolvodexUIRenderTexture(sizeX, sizeY, 0);
		_leftEye = new TextureOverlay(_renderTexture.texture, sizeX, sizeY);
		_rightEye = new TextureOverlay(_renderTexture.texture, sizeX, sizeY);
	}

	/// <summary>
	/// Allocates a fresh layer on every call, which Hide later frees. Buffers are rebuilt only when
	/// missing or when the size changes. Negative distances are treated as 0 before world scaling,
	/// and the left and right eyes get opposite offsets.
	/// </summary>
	public void show(string text, FontData fontData, Color fontClr, int charSpacing, int sizeX, int sizeY, float distance)
	{
		_layer = SolvodexMLManager.AllocLayer(4);

		if (_leftEye == null || _rightEye == null || _renderTexture == null ||
			sizeX != _sizeX || sizeY != _sizeY)
		{
			ResetBuffers(sizeX, sizeY);
			_sizeX = sizeX;
			_sizeY = sizeY;
		}

		UpdateContent(text, fontData, fontClr, charSpacing);

		distance = (distance < 0.0f) ? 0.0f : distance;
		_dist = distance * SolvodexManager.worldScale;

		int offsetX = ImageSpaceOffset(_dist);
		offsetX = ClampOffset(offsetX);

		_layer.Begin();
		_leftEye.Show(TextureOverlay.Eye.left, offsetX, _layer);
		_rightEye.Show(TextureOverlay.Eye.right, -offsetX, _layer);
		_layer.End();
	}

	public void Hide()
	{
		if (_leftEye == null || _rightEye == null || _layer == null)
			return;

		_layer.Begin();
		_leftEye.Hide(TextureOverlay.Eye.left, _layer);
		_rightEye.Hide(TextureOverlay.Eye.right, _layer);
		_layer.End();
		SolvodexMLManager.FreeLayer(_layer);
		_layer = null;
	}
}

/// <summary>
/// Settings copied into the FontData and used for the Note only when Init runs.
/// </summary>
public class Notification : MonoBehaviour
{
	public float distance = 1000.0f;

	public Texture2D _background;
	public int sizeX;
	public int sizeY;

	public Font Font;
	public Color FontColor = Color.black;
	public float LineSpacing = 1;
	public int FontSize;
	public FontStyle FontStyle;
	public TextAnchor FontAlignment = TextAnchor.MiddleCenter;
	public int CharacterSpacing;
	public bool RichText;
	public HorizontalWrapMode FontHorizontalOverflow;
	public VerticalWrapMode FontVerticalOverflow;
	protected FontData _fontData = FontData.defaultFontData;

	Note _note;

	static Notification _instance;
	/// <summary>
	/// Loads prefab/Notification from Resources on first access and calls Init, which creates
	/// _note. OnDisable, OnDestroy and every open or close call use _note.
	/// </summary>
	public static Notification Instance
	{
		get
		{
			if (_instance == null)
			{
				var prefab = Resources.Load("prefab/Notification") as GameObject;
				_instance = GameObject.Instantiate(prefab).GetComponent<Notification>();
				_instance.Init();
			}
			return _instance;
		}
	}

	public void Init()
	{
		_note = new Note(_background, sizeX, sizeY);
		_fontData.lineSpacing = LineSpacing;
		_fontData.font = Font;
		_fontData.fontStyle = FontStyle;
		_fontData.fontSize = FontSize;
		_fontData.richText = RichText;
		_fontData.verticalOverflow = FontVerticalOverflow;
		_fontData.horizontalOverflow = FontHorizontalOverflow;
		_fontData.alignment = FontAlignment;
	}

	void OnDisable()
	{
		CloseNotifiction();
	}

	void OnDestroy()
	{
		_note.Release();
	}

	/// <summary>
	/// The wait uses real time, so the notice still closes when the time scale is 0.
	/// </summary>
	IEnumerator StartNotification(string msg, float duration)
	{
		_note.show(msg, _fontData, FontColor, CharacterSpacing, sizeX, sizeY, distance);
		yield return new WaitForSecondsRealtime(duration);
		_note.Hide();
	}

	/// <summary>
	/// StopAllCoroutines cancels a pending hide from an earlier notice before the current one is
	/// hidden and a new one shown; duration is in seconds.
	/// </summary>
	public void OpenNotifiction(string msg, float duration = 2)
	{
		StopAllCoroutines();
		CloseNotifiction();
		StartCoroutine(StartNotification(msg, duration));
	}

	public void CloseNotifiction()
	{
		_note.Hide();
	}
}
