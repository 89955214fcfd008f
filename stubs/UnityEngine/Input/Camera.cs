// Stand-in for Unity's UnityEngine: Camera (projection state and screen/viewport/world conversions).
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public enum CameraClearFlags
	{
		Skybox = 1,
		SolidColor = 2,
		Depth = 3,
		Nothing = 4
	}

	public enum TransparencySortMode
	{
		Default = 0,
		Perspective = 1,
		Orthographic = 2
	}

	public class Camera : Behaviour
	{
		static readonly List<Camera> registered = new List<Camera>();

		public bool orthographic;
		public float orthographicSize = 5f;
		public float fieldOfView = 60f;
		public float nearClipPlane = 0.3f;
		public float farClipPlane = 1000f;
		public float depth;
		public int cullingMask = -1;
		public int eventMask = -1;
		public Rect rect = new Rect(0f, 0f, 1f, 1f);
		public CameraClearFlags clearFlags = CameraClearFlags.Skybox;
		public Color backgroundColor = new Color(0.19f, 0.3f, 0.47f, 0f);
		public TransparencySortMode transparencySortMode = TransparencySortMode.Default;
		float fixedAspect = -1f;

		internal override void OnEngineAdded()
		{
			if (!gameObject.isAsset && !registered.Contains(this)) registered.Add(this);
		}

		internal override void OnEngineRemoved()
		{
			registered.Remove(this);
		}

		bool IsLive
		{
			get { return this != null && enabled && gameObject != null && gameObject.activeInHierarchy; }
		}

		public static Camera main
		{
			get
			{
				foreach (Camera c in registered)
					if (c.IsLive && c.gameObject.CompareTag("MainCamera")) return c;
				return null;
			}
		}

		// Enabled cameras on active objects, lowest depth first.
		public static Camera[] allCameras
		{
			get
			{
				List<Camera> list = new List<Camera>();
				foreach (Camera c in registered)
					if (c.IsLive) list.Add(c);
				Camera[] arr = list.ToArray();
				float[] keys = new float[arr.Length];
				for (int i = 0; i < arr.Length; i++) keys[i] = arr[i].depth;
				Array.Sort(keys, arr);
				// Array.Sort is not stable: restore registration order among equal depths.
				for (int i = 1; i < arr.Length; i++)
				{
					for (int j = i; j > 0 && arr[j - 1].depth == arr[j].depth && registered.IndexOf(arr[j - 1]) > registered.IndexOf(arr[j]); j--)
					{
						Camera t = arr[j]; arr[j] = arr[j - 1]; arr[j - 1] = t;
					}
				}
				return arr;
			}
		}

		public bool isOrthoGraphic
		{
			get { return orthographic; }
			set { orthographic = value; }
		}

		public Rect pixelRect
		{
			get
			{
				float w = Screen.width, h = Screen.height;
				return new Rect(rect.x * w, rect.y * h, rect.width * w, rect.height * h);
			}
			set
			{
				float w = Screen.width, h = Screen.height;
				rect = new Rect(value.x / w, value.y / h, value.width / w, value.height / h);
			}
		}

		public int pixelWidth { get { return (int)pixelRect.width; } }
		public int pixelHeight { get { return (int)pixelRect.height; } }

		public float aspect
		{
			get
			{
				if (fixedAspect > 0f) return fixedAspect;
				Rect p = pixelRect;
				return p.height > 0f ? p.width / p.height : 1f;
			}
			// Unity's Camera has ResetAspect() to drop a set aspect, but none exists here, and
			// only setting a value of zero or less goes back to the ratio computed from pixelRect.
			set { fixedAspect = value; }
		}

		// Camera space: rotation and position of the transform (scale ignored); +z looks forward.
		Vector3 ToLocal(Vector3 world)
		{
			return Quaternion.Inverse(transform.rotation) * (world - transform.position);
		}

		Vector3 ToWorld(Vector3 local)
		{
			return transform.position + transform.rotation * local;
		}

		float HalfHeightAt(float z)
		{
			if (orthographic) return orthographicSize;
			return Mathf.Tan(fieldOfView * 0.5f * Mathf.Deg2Rad) * z;
		}

		public Vector3 WorldToViewportPoint(Vector3 position)
		{
			Vector3 l = ToLocal(position);
			float hh = HalfHeightAt(l.z);
			if (Mathf.Abs(hh) < 1e-12f) hh = 1e-12f;
			float hw = hh * aspect;
			return new Vector3(l.x / (2f * hw) + 0.5f, l.y / (2f * hh) + 0.5f, l.z);
		}

		public Vector3 ViewportToWorldPoint(Vector3 position)
		{
			float hh = HalfHeightAt(position.z);
			float hw = hh * aspect;
			return ToWorld(new Vector3((position.x - 0.5f) * 2f * hw, (position.y - 0.5f) * 2f * hh, position.z));
		}

		public Vector3 ViewportToScreenPoint(Vector3 position)
		{
			Rect p = pixelRect;
			return new Vector3(p.x + position.x * p.width, p.y + position.y * p.height, position.z);
		}

		public Vector3 ScreenToViewportPoint(Vector3 position)
		{
			Rect p = pixelRect;
			float w = p.width != 0f ? p.width : 1f, h = p.height != 0f ? p.height : 1f;
			return new Vector3((position.x - p.x) / w, (position.y - p.y) / h, position.z);
		}

		public Vector3 WorldToScreenPoint(Vector3 position)
		{
			return ViewportToScreenPoint(WorldToViewportPoint(position));
		}

		public Vector3 ScreenToWorldPoint(Vector3 position)
		{
			return ViewportToWorldPoint(ScreenToViewportPoint(position));
		}

		// Ray from the near plane through the viewport point.
		public Ray ViewportPointToRay(Vector3 position)
		{
			Vector3 start = ViewportToWorldPoint(new Vector3(position.x, position.y, nearClipPlane));
			Vector3 dir = orthographic ? transform.rotation * Vector3.forward : start - transform.position;
			return new Ray(start, dir.normalized);
		}

		public Ray ScreenPointToRay(Vector3 position)
		{
			return ViewportPointToRay(ScreenToViewportPoint(position));
		}
	}
}
