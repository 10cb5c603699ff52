// Stand-in for the Unity engine (namespace UnityEngine): time, input, screen, camera, physics, sound and the log.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	// The game clock, advanced by the host one frame (1/30 s) at a time.
	public static class Time
	{
		public static float deltaTime { get { return Host.FrameTime; } }
		public static float time { get { return (float)Engine.time; } }
		/// <summary>
		/// Both give the game clock here; in Unity, timeSinceLevelLoad restarts at each level load
		/// and realtimeSinceStartup is real time.
		/// </summary>
		public static float timeSinceLevelLoad { get { return time; } }
		public static float realtimeSinceStartup { get { return time; } }
	}

	public enum DeviceOrientation { Unknown, Portrait, PortraitUpsideDown, LandscapeLeft, LandscapeRight, FaceUp, FaceDown }

	public enum ScreenOrientation { Unknown, Portrait, PortraitUpsideDown, LandscapeLeft, LandscapeRight, AutoRotation }

	// Pointer state set by the host; button 0 only.
	public static class Input
	{
		internal static Vector3 position;
		internal static bool held, wasHeld, down, up;

		public static Vector3 mousePosition { get { return position; } }
		public static DeviceOrientation deviceOrientation { get; internal set; }

		public static bool GetMouseButton(int button) { return button == 0 && held; }
		public static bool GetMouseButtonDown(int button) { return button == 0 && down; }
		public static bool GetMouseButtonUp(int button) { return button == 0 && up; }

		internal static void NextFrame()
		{
			down = held && !wasHeld;
			up = !held && wasHeld;
			wasHeld = held;
		}
	}

	public static class Screen
	{
		/// <summary>
		/// Fixed at 1024 by 768 in this stub; Unity reports the real screen size.
		/// </summary>
		public static int width { get { return 1024; } }
		public static int height { get { return 768; } }
		public static ScreenOrientation orientation { get; set; }
	}

	// An orthographic camera: one world unit is half the screen's height at size 1.
	public class Camera : Behaviour
	{
		public float orthographicSize = 1f;

		public static Camera main
		{
			get
			{
				// Unity's main is the first enabled camera tagged MainCamera; this stub ignores
				// tags and takes the first active, enabled camera.
				foreach (Camera c in Engine.cameras)
				{
					if (c.enabled && !c.destroyed && c.gameObject.activeInHierarchy) return c;
				}
				return null;
			}
		}

		float aspect { get { return (float)Screen.width / Screen.height; } }

		public Vector3 ScreenToWorldPoint(Vector3 p)
		{
			Vector3 c = transform.position;
			return new Vector3(c.x + (p.x / Screen.width * 2f - 1f) * orthographicSize * aspect,
				c.y + (p.y / Screen.height * 2f - 1f) * orthographicSize, c.z + p.z);
		}

		public Vector3 WorldToScreenPoint(Vector3 w)
		{
			Vector3 c = transform.position;
			return new Vector3(((w.x - c.x) / (orthographicSize * aspect) + 1f) * 0.5f * Screen.width,
				((w.y - c.y) / orthographicSize + 1f) * 0.5f * Screen.height, w.z - c.z);
		}

		public Ray ScreenPointToRay(Vector3 p)
		{
			return new Ray(ScreenToWorldPoint(p), Vector3.forward);
		}
	}

	public class Collider : Component
	{
		public bool enabled = true;

		public virtual Bounds bounds { get { return new Bounds(transform.position, Vector3.zero); } }
	}

	public class BoxCollider : Collider
	{
		public Vector3 center;
		public Vector3 size = Vector3.one;

		// Bounds = world position and size x world scale.
		public override Bounds bounds
		{
			get
			{
				Vector3 s = Vector3.Scale(transform.lossyScale, size);
				return new Bounds(transform.position + Vector3.Scale(transform.lossyScale, center), new Vector3(Math.Abs(s.x), Math.Abs(s.y), Math.Abs(s.z)));
			}
		}
	}

	public class Rigidbody : Component
	{
	}

	public static class Physics
	{
		// Every active, enabled collider whose bounds come within the radius of the ray, seen along z.
		public static RaycastHit[] SphereCastAll(Ray ray, float radius, float maxDistance)
		{
			List<RaycastHit> hits = new List<RaycastHit>();
			// maxDistance and the ray's direction are ignored here, unlike Unity.
			foreach (Collider c in Engine.Colliders())
			{
				Bounds b = c.bounds;
				float dx = Math.Max(0f, Math.Abs(ray.origin.x - b.center.x) - b.extents.x);
				float dy = Math.Max(0f, Math.Abs(ray.origin.y - b.center.y) - b.extents.y);
				if (dx * dx + dy * dy > radius * radius) continue;
				RaycastHit hit = new RaycastHit();
				hit.collider = c;
				hit.point = new Vector3(ray.origin.x, ray.origin.y, b.min.z);
				hits.Add(hit);
			}
			return hits.ToArray();
		}
	}

	// No sound device: clips are never loaded and sources play nothing.
	public class AudioClip : Object
	{
	}

	public class AudioSource : Behaviour
	{
		public AudioClip clip;
		public float pitch = 1f;

		public void Play() { }
		public void Stop() { }
		public void PlayOneShot(AudioClip oneShot) { }
	}

	public static class Debug
	{
		public static void Log(object message)
		{
			Console.WriteLine(message);
		}

		public static void LogError(object message)
		{
			Console.WriteLine("Error: " + message);
		}
	}

	public class WaitForSeconds
	{
		internal readonly float seconds;

		public WaitForSeconds(float seconds)
		{
			this.seconds = seconds;
		}
	}

	public sealed class Coroutine
	{
		internal MonoBehaviour owner;
		internal System.Collections.IEnumerator routine;
		internal bool done;
		internal int resumeFrame;
		internal double resumeTime;
		internal Coroutine waitFor;
	}
}
