/*
 * Orbit camera that follows one dino at a time and can take a photo. Show starts at the last dino,
 * routes the world camera through this panel's Camera and narrows every building's audio range,
 * and Hide undoes both. Update smooth-follows the dino, builds an orientation around the dino's
 * direction from the world origin plus the scroll angles, and pulls the camera in front of any
 * building behind it. Drag input goes to ScrollHelper, while wheel and pinch change Distance.
 * TakePicture renders one frame to a texture and hands it to the DinoPhoto view.
 */
using UnityEngine;
using UnityEngine.UI;

public class DinoCameraPanel: Panel, WorldInputHandler
{
	public Button CloseButton;
	public Button NextButton;
	public Button PreviousButton;
	public Button TakePictureButton;
	public Camera Camera;
	public Transform CameraPivot;
	public GameObject TutorialParent;
	public TextSource TutorialText;

	public ScrollHelper Scroll;

	int currentDinoIndex;
	DinoBehaviour currentDino;

	bool tutorialComplete;

	public Vector2 DragSpeed = new Vector2(0.3f, -0.3f);
	public Vector2 WheelSpeed = new Vector2(2f, -1f);
	public float PinchSpeed = -0.3f;

	public float Distance = 30f;
	public float MinDistance = 30f;
	public float MaxDistance = 30f;

	public Vector3 Offset = new Vector3(0, 1, 0);

	public override void Start()
	{
		base.Start();
		// The pivot moves under the Game object, keeping its local values, so it lives in the
		// world hierarchy rather than under the panel.
		CameraPivot.SetParent(Game.Instance.transform, false);
		CloseButton.onClick.AddListener(Hide);
		NextButton.onClick.AddListener(Next);
		PreviousButton.onClick.AddListener(Previous);
		TakePictureButton.onClick.AddListener(TakePicture);
	}

	public override void Show()
	{
		// With no dinos the panel logs an error and stays hidden, because base.Show is never
		// reached.
		if (Game.Instance.World.Dinos.Count == 0)
		{
			Debug.LogError("Tried to show dino camera with 0 dinos");
			return;
		}
		base.Show();
		currentDinoIndex = Game.Instance.World.Dinos.Count - 1;
		UpdateCurrentDino();
		Game.Instance.WorldCamera.CustomFollow = Camera;
		for (int i = 0; i < Game.Instance.World.BuildingSites.Length; i++)
		{
			var site = Game.Instance.World.BuildingSites[i];
			if (site.BuildingBehaviour)
			{
				site.BuildingBehaviour.SetAudioSourceRange(8, 18);
			}
		}
		// The tutorial shows only before the first photo and only when its text is localized.
		TutorialParent.SetActive(!tutorialComplete && TutorialText.IsLocalized);
	}

	/// <summary>
	/// Snaps the pivot straight to the chosen dino. Update then only smooth-follows its movement.
	/// </summary>
	void UpdateCurrentDino()
	{
		if (currentDinoIndex > Game.Instance.World.Dinos.Count)
		{
			currentDinoIndex = 0;
		}
		currentDino = Game.Instance.World.Dinos[currentDinoIndex];
		CameraPivot.position = currentDino.transform.position;
	}

	public override void Hide()
	{
		base.Hide();
		Game.Instance.WorldCamera.CustomFollow = null;
		for (int i = 0; i < Game.Instance.World.BuildingSites.Length; i++)
		{
			var site = Game.Instance.World.BuildingSites[i];
			if (site.BuildingBehaviour)
			{
				site.BuildingBehaviour.ResetAudioSourceRange();
			}
		}
	}

	protected override void Update()
	{
		base.Update();
		if (currentDino == null) return;
		// The cycle buttons appear only when more than one dino exists in total.
		NextButton.gameObject.SetActive(Game.Instance.Incremental.DinosTotal > 1);
		PreviousButton.gameObject.SetActive(Game.Instance.Incremental.DinosTotal > 1);
		// Smooth time is 0.5 and maximum speed is 1000.
		CameraPivot.position = Vector3.SmoothDamp(CameraPivot.position, currentDino.transform.position, ref cameraVelocity, 0.5f, 1000f);
		Game.Instance.WorldCamera.AudioListener.transform.position = CameraPivot.position;
		// Local up is the direction from the origin to the dino. The pivot turns world forward
		// into that frame, then yaws by Scroll.Offset.x around up and pitches by Offset.y around
		// right.
		var up = currentDino.transform.position.normalized;
		CameraPivot.localRotation = Quaternion.LookRotation(Quaternion.FromToRotation(Vector3.up, up) * Vector3.forward, up) * Quaternion.AngleAxis(Scroll.Offset.x, Vector3.up) * Quaternion.AngleAxis(Scroll.Offset.y, Vector3.right);
		var distance = Distance;
		RaycastHit hit;
		// A sphere cast of radius 0.5 goes backwards from the offset point on the building layer.
		// On a hit at 12 with Distance 30, the camera sits 12 units back instead of 30.
		if (Physics.SphereCast(CameraPivot.TransformPoint(Offset), 0.5f, CameraPivot.TransformDirection(Vector3.back), out hit, MaxDistance, Layer.BuildingMask))
		{
			distance = Mathf.Min(distance, hit.distance);
		}
		Camera.transform.localPosition = Offset + Vector3.back * distance;
	}

	void Next()
	{
		// Wraps forward: with 5 dinos, index 4 becomes 0.
		currentDinoIndex = (currentDinoIndex + 1) % Game.Instance.World.Dinos.Count;
		UpdateCurrentDino();
	}

	void Previous()
	{
		// Adding Count before subtracting keeps the operand non-negative: with 5 dinos, index 0
		// becomes 4.
		currentDinoIndex = (currentDinoIndex + Game.Instance.World.Dinos.Count - 1) % Game.Instance.World.Dinos.Count;
		UpdateCurrentDino();
	}

	public RenderTexture renderTexture;
	public Texture2D texture;

	Vector3 cameraVelocity;

	/// <summary>
	/// The render texture and Texture2D are created once, at the first photo's screen size, and
	/// reused afterwards. The camera is enabled only for the manual Render call.
	/// RenderTexture.active is set so ReadPixels copies from it, then cleared.
	/// </summary>
	void TakePicture()
	{
		// Once a picture is taken, later Show calls keep the tutorial hidden.
		tutorialComplete = true;
		if (renderTexture == null)
		{
			renderTexture = new RenderTexture(Screen.width, Screen.height, 24);
		}
		Camera.targetTexture = renderTexture;
		Camera.enabled = true;
		Camera.Render();
		Camera.targetTexture = null;
		Camera.enabled = false;
		if (texture == null)
		{
			texture = new Texture2D(renderTexture.width, renderTexture.height, TextureFormat.RGB24, false);
		}
		RenderTexture.active = renderTexture;
		texture.ReadPixels(new Rect(0, 0, renderTexture.width, renderTexture.height), 0, 0);
		texture.Apply();
		RenderTexture.active = null;

		Hide();
		Gui.Views.DinoPhoto.Show(texture);
	}

	public void DragBegan(Vector3 position)
	{
		Scroll.OnDragBegan(Vector2.Scale(position, DragSpeed));
	}

	public void Drag(Vector3 position)
	{
		Scroll.OnDragMove(this, Vector2.Scale(position, DragSpeed));
	}

	public void DragEnded(Vector3 position)
	{
		Scroll.OnDragEnded(this, Vector2.Scale(position, DragSpeed));
	}

	/// <summary>
	/// Only the vertical wheel axis is used. With WheelSpeed.y at -1, a scroll of +1 lowers
	/// Distance by 1 before clamping.
	/// </summary>
	public void ScrollWheel(Vector2 delta)
	{
		Zoom(delta.y * WheelSpeed.y);
	}

	public void Pinch(float delta)
	{
		Zoom(delta * PinchSpeed);
	}

	/// <summary>
	/// With the default Min and Max both 30, Distance stays at 30.
	/// </summary>
	public void Zoom(float delta)
	{
		Distance += delta;
		Distance = Mathf.Clamp(Distance, MinDistance, MaxDistance);
	}

	/// <summary>
	/// Claims the back button, which then hides the panel.
	/// </summary>
	public override bool HandlesBackButton
	{
		get
		{
			return true;
		}
	}

	public override void OnBackButton()
	{
		Hide();
	}
}
