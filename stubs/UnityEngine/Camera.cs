// Stand-in for Unity's UnityEngine.Camera: holds the values set on it; nothing is drawn.
namespace UnityEngine
{
	/// <summary>
	/// Render draws nothing here, unlike Unity, which renders the camera's view into its target.
	/// </summary>
	public class Camera : Behaviour
	{
		public static Camera main
		{
			get
			{
				foreach (Camera c in allCameras)
				{
					if (c.CompareTag("MainCamera"))
						return c;
				}
				return null;
			}
		}

		public static Camera[] allCameras
		{
			get { return FindObjectsOfType<Camera>(); }
		}

		public float fieldOfView { get; set; } = 60f;

		public float orthographicSize { get; set; } = 5f;

		public bool orthographic { get; set; }

		public float nearClipPlane { get; set; } = 0.3f;

		public float farClipPlane { get; set; } = 1000f;

		public float depth { get; set; }

		public int cullingMask { get; set; } = -1;

		public Color backgroundColor { get; set; }

		public CameraClearFlags clearFlags { get; set; }

		public RenderTexture targetTexture { get; set; }

		public Rect rect { get; set; } = new Rect(0f, 0f, 1f, 1f);

		float? aspectValue;

		/// <summary>
		/// Without a set value the ratio comes from Screen and ignores rect, unlike Unity, which
		/// uses the camera's pixel rectangle.
		/// </summary>
		public float aspect
		{
			get { return aspectValue ?? (float)Screen.width / Screen.height; }
			set { aspectValue = value; }
		}

		public void CopyFrom(Camera other)
		{
			fieldOfView = other.fieldOfView;
			orthographicSize = other.orthographicSize;
			orthographic = other.orthographic;
			nearClipPlane = other.nearClipPlane;
			farClipPlane = other.farClipPlane;
			depth = other.depth;
			cullingMask = other.cullingMask;
			backgroundColor = other.backgroundColor;
			clearFlags = other.clearFlags;
			targetTexture = other.targetTexture;
			rect = other.rect;
			aspectValue = other.aspectValue;
			transform.position = other.transform.position;
			transform.rotation = other.transform.rotation;
		}

		public void SetTargetBuffers(RenderBuffer colorBuffer, RenderBuffer depthBuffer)
		{
			targetTexture = colorBuffer.owner;
		}

		public Vector3 WorldToScreenPoint(Vector3 position)
		{
			Vector3 v = WorldToViewportPoint(position);
			return new Vector3(v.x * Screen.width, v.y * Screen.height, v.z);
		}

		public Vector3 WorldToViewportPoint(Vector3 position)
		{
			Vector3 local = transform.InverseTransformPoint(position);
			if (orthographic)
				return new Vector3(local.x / (2f * orthographicSize * aspect) + 0.5f, local.y / (2f * orthographicSize) + 0.5f, local.z);
			float h = Mathf.Tan(fieldOfView * 0.5f * Mathf.Deg2Rad) * (local.z == 0f ? 1E-05f : local.z);
			return new Vector3(local.x / (2f * h * aspect) + 0.5f, local.y / (2f * h) + 0.5f, local.z);
		}

		public Vector3 ViewportToWorldPoint(Vector3 position)
		{
			float h = orthographic ? orthographicSize : Mathf.Tan(fieldOfView * 0.5f * Mathf.Deg2Rad) * position.z;
			Vector3 local = new Vector3((position.x - 0.5f) * 2f * h * aspect, (position.y - 0.5f) * 2f * h, position.z);
			return transform.TransformPoint(local);
		}

		public void Render()
		{
		}
	}
}
