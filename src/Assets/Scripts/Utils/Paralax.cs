/*
 * Each LateUpdate, outside the menu state, moves the background from the camera position and zoom
 * plus the mouse, the gyroscope or the tile pointer. The background theme decides what moves:
 * skinned-mesh parallax layers are offset from their start point, or the static background mesh is
 * placed directly. OnBGThemeChanged runs in Awake and again on every ThemeManager change, swapping
 * materials and textures and choosing which renderers are on.
 */
using UnityEngine;

public class Paralax : MonoBehaviour
{
	public float XYspeed = 1f;
	public float Zspeed = 1f;

	public Transform frontPoint;
	public MeshRenderer staticBackgroundObject;

	private Material gradientMaterial;
	private Material defaultMaterial;

	private Vector3 startPosition;

	private SkinnedMeshRenderer[] skinnedMeshRenderers;

	public bool useMouse;

	private bool parallaxActive;

	private Vector3 previousPointerPosition;

	#region Monobehaviour

	private void Awake()
	{
		// Stored before any theme change so non-gradient themes can restore it.
		defaultMaterial = staticBackgroundObject.material;
		startPosition = frontPoint.position;
		skinnedMeshRenderers = GetComponentsInChildren<SkinnedMeshRenderer>();
		OnBGThemeChanged();
	}

	private void Start()
	{
		SubscribeEvents();

		if (SystemInfo.supportsGyroscope)
		{
			Input.gyro.enabled = true;
		}
	}

	private void OnDestroy()
	{
		UnsubscribeEvents();
	}

	private void LateUpdate()
	{
		UpdateParallax();
	}

	#endregion // Monobehaviour

	#region Public Methods

	private void ResetParallax()
	{
		frontPoint.position = startPosition;
        previousPointerPosition = Vector2.zero;
	}

	#endregion // Public

	#region Private Methods

	private void UpdateParallax()
	{
		if (GameManager.Instance.CurrentGameState == GameManager.GameState.MENU)
		{
			return;
		}

		// For example, a camera at (10, 5) with XYspeed 1 gives (-0.2, -0.1). An orthographic size
		// of 12 gives z 0, and a size of 7 gives z -0.2.
		Vector3 targetPos = -(Camera.main.transform.position / 50) * XYspeed;
		targetPos.z = -((12 - Camera.main.orthographicSize) / 25f) * Zspeed;

		if (useMouse)
		{
			// Screen.width/2 is integer division. The left edge gives +0.5 and the right edge
			// -0.5, so after dividing by 5 the offset moves at most 0.1 either way.
			Vector3 pos = new Vector2((Screen.width/2 - Input.mousePosition.x) / Screen.width, (Screen.height/2 - Input.mousePosition.y) / Screen.height);
			targetPos -= pos / 5;
		}
		// Gyro tilt replaces x and y outright, including the mouse part, and
		// previousPointerPosition keeps its last pointer value.
		if (Input.gyro.enabled)
		{
			Vector3 gyroForward = Input.gyro.attitude * Vector3.forward;
			Vector3 gyroRight = Input.gyro.attitude * Vector3.right;
			targetPos.x = gyroRight.y;
			targetPos.y = gyroForward.y;
		}
		else
		{

			// Maps the viewport range 0 to 1 onto -1 to 1. For example, x 0.75 becomes 0.5, which
			// later shifts the target by 0.025.
			var pointerScreenPos = PersistentSingleton<CameraScript>.Instance.MainCamera.WorldToViewportPoint(SingletonBehaviour<BoardInputManager>.Instance.TilePointer.transform.position);
			pointerScreenPos.x -= 0.5f;
			pointerScreenPos.y -= 0.5f;
			pointerScreenPos.x *= 2;
			pointerScreenPos.y *= 2;

			pointerScreenPos.z = 0f;
			previousPointerPosition = pointerScreenPos;
		}

		targetPos -= previousPointerPosition / 20;

		if (parallaxActive)
		{
			frontPoint.position = startPosition + targetPos;
		}
		else
		{
			// Without parallax, the static mesh takes the offset as its absolute position rather
			// than adding it to a start point.
			staticBackgroundObject.transform.position = targetPos;
		}
	}

	/// <summary>
	/// Returns q with z and w negated.
	/// </summary>
	static Quaternion GyroToUnity(Quaternion q)
	{
		return new Quaternion(q.x, q.y, -q.z, -q.w);
	}

	private void OnBGThemeChanged()
	{
		var theme = ThemeManager.Instance.CurrentBGTheme;
		parallaxActive = false;
		if (theme.GradientEnabled)
		{
			if (gradientMaterial == null)
			{
				// Created once from the ThemeManager template and reused for later gradient
				// themes.
				gradientMaterial = new Material(ThemeManager.Instance.GradientMaterial);
			}
			theme.SetupGradient(gradientMaterial);
			staticBackgroundObject.material = gradientMaterial;
		}
		else
		{
			// Setup static
			staticBackgroundObject.material = defaultMaterial;
		
			// Setup parallax
			foreach (SkinnedMeshRenderer skinnedMeshRenderer in skinnedMeshRenderers)
			{
				skinnedMeshRenderer.material.mainTexture = PersistentSingleton<ResourceManager>.Instance.GetBackground(theme.TextureName);
				// This is set inside the loop, so parallax stays off when there are no skinned
				// renderers.
				parallaxActive = theme.Parallax;
			}

			staticBackgroundObject.material.mainTexture = PersistentSingleton<ResourceManager>.Instance.GetBackground(theme.TextureName);
		}

		EnableParallax(parallaxActive && !theme.GradientEnabled);
	}

	/// <summary>
	/// Turns on either the skinned layers or the static mesh, not both, and then resets the front
	/// point and the stored pointer offset.
	/// </summary>
	private void EnableParallax(bool value)
	{
		if (staticBackgroundObject != null)
		{
			foreach (SkinnedMeshRenderer skinnedMeshRenderer in skinnedMeshRenderers)
			{
				skinnedMeshRenderer.enabled = value;
			}

			staticBackgroundObject.enabled = !value;
		}

		ResetParallax();
	}

	#endregion // Private

	#region Event Management

	private void SubscribeEvents()
	{
		SingletonBehaviour<ThemeManager>.Instance.BGThemeChanged += OnBGThemeChanged;
	}

	private void UnsubscribeEvents()
	{
		SingletonBehaviour<ThemeManager>.Instance.BGThemeChanged -= OnBGThemeChanged;
	}

	#endregion
}
