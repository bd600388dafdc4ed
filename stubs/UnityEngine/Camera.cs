// Stand-in for Unity's Camera (UnityEngine): an orthographic camera over a fixed 1280x720 screen; converts between
// screen pixels and world points. Camera.main is the enabled camera on an active object tagged "MainCamera".
namespace UnityEngine
{
	public sealed class Camera : Behaviour
	{
		const int ScreenWidth = 1280;
		const int ScreenHeight = 720;

		[SerializeField]
		float m_OrthographicSize = 5f;

		public static Camera main
		{
			get
			{
				foreach (GameObject go in EngineHost.AllGameObjects())
				{
					if (!go.IsLive || go.m_Tag != "MainCamera") continue;
					Camera cam = go.GetComponent<Camera>();
					if (cam != null && cam.enabled) return cam;
				}
				return null;
			}
		}

		// Half the height of the view in world units.
		public float orthographicSize { get { return m_OrthographicSize; } set { m_OrthographicSize = value; } }
		public int pixelHeight { get { return ScreenHeight; } }

		// Screen pixels (0,0 bottom left) to world; z is the distance in front of the camera.
		public Vector3 ScreenToWorldPoint(Vector3 position)
		{
			Vector3 cam = transform.position;
			float unitsPerPixel = 2f * m_OrthographicSize / ScreenHeight;
			return new Vector3(cam.x + (position.x - ScreenWidth / 2f) * unitsPerPixel,
				cam.y + (position.y - ScreenHeight / 2f) * unitsPerPixel,
				cam.z + position.z);
		}

		public Vector3 WorldToScreenPoint(Vector3 position)
		{
			Vector3 cam = transform.position;
			float pixelsPerUnit = ScreenHeight / (2f * m_OrthographicSize);
			return new Vector3(ScreenWidth / 2f + (position.x - cam.x) * pixelsPerUnit,
				ScreenHeight / 2f + (position.y - cam.y) * pixelsPerUnit,
				position.z - cam.z);
		}
	}
}
