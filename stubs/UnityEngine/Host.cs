// Stand-in for the Unity engine (namespace UnityEngine): the player loop (Awake, Start, Update, coroutines,
// Invoke, SendMessage, Destroy, Instantiate) and the host side that player/ and tests/ drive.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
	public static class Host
	{
		/// <summary>
		/// Each frame advances the game clock by exactly this step, whereas Unity's frame time
		/// follows the real frame rate.
		/// </summary>
		public const float FrameTime = 1f / 30f;
		static bool paused;

		// An empty scene, a fresh clock, and PlayerPrefs read from prefsFile (written there on Save and quit).
		public static void Reset(string prefsFile)
		{
			foreach (GameObject go in Engine.scene.ToArray()) Engine.Kill(go);
			Engine.Clear();
			Input.position = Vector3.zero;
			Input.held = Input.wasHeld = Input.down = Input.up = false;
			Input.deviceOrientation = DeviceOrientation.Unknown;
			Screen.orientation = ScreenOrientation.LandscapeLeft;
			Resources.cache.Clear();
			PlayerPrefs.Load(prefsFile);
			ELANManager.scheduled.Clear();
			Billing.paid = false;
			paused = false;
		}

		// Runs one frame, unless the application is paused.
		public static void Frame()
		{
			if (!paused) Engine.Frame();
		}

		public static void Step(float seconds)
		{
			for (int i = Mathf.CeilToInt(seconds / FrameTime - 0.001f); i > 0; i--) Frame();
		}

		public static void Press(float x, float y)
		{
			Input.position = new Vector3(x, y, 0f);
			Input.held = true;
			Frame();
		}

		public static void Move(float x, float y)
		{
			Input.position = new Vector3(x, y, 0f);
			Frame();
		}

		public static void Release()
		{
			Input.held = false;
			Frame();
		}

		public static void Tap(float x, float y)
		{
			Press(x, y);
			Release();
		}

		// Taps at the screen point of the named object; false when there is none.
		public static bool Tap(string name)
		{
			GameObject go = Named(name);
			if (go == null) return false;
			Vector3 p = ScreenPoint(go);
			Tap(p.x, p.y);
			return true;
		}

		// The newest active object of that name, or whose path ends with it ("Box0/Label").
		public static GameObject Named(string name)
		{
			return Objects.LastOrDefault(go => ("/" + Path(go)).EndsWith("/" + name));
		}

		static string Path(GameObject go)
		{
			Transform parent = go.transform.parent;
			return parent == null ? go.name : Path(parent.gameObject) + "/" + go.name;
		}

		public static Vector3 ScreenPoint(GameObject go)
		{
			Collider c = go.collider;
			return Camera.main.WorldToScreenPoint(c != null && c.enabled ? c.bounds.center : go.transform.position);
		}

		// The active objects of the scene, oldest first.
		public static IEnumerable<GameObject> Objects
		{
			get { return Engine.scene.Where(go => !go.destroyed && go.activeInHierarchy).ToArray(); }
		}

		public static IList<string> Exceptions { get { return Engine.exceptions; } }

		public static DeviceOrientation deviceOrientation
		{
			set { Input.deviceOrientation = value; }
		}

		public static void Pause()
		{
			Engine.Broadcast("OnApplicationPause", true);
			paused = true;
		}

		public static void Resume()
		{
			paused = false;
			Engine.Broadcast("OnApplicationPause", false);
		}

		public static void Quit()
		{
			Engine.Broadcast("OnApplicationQuit", null);
			PlayerPrefs.Save();
		}
	}

	static class Engine
	{
		internal static readonly List<GameObject> scene = new List<GameObject>();
		internal static readonly List<Camera> cameras = new List<Camera>();
		internal static readonly List<string> exceptions = new List<string>();
		static readonly List<Object> doomed = new List<Object>();
		static readonly List<Coroutine> coroutines = new List<Coroutine>();
		static readonly List<Invocation> invocations = new List<Invocation>();
		static readonly Dictionary<string, MethodInfo> methods = new Dictionary<string, MethodInfo>();
		static readonly Dictionary<string, Type> types = new Dictionary<string, Type>();
		internal static int frame;
		internal static double time;
		static long created;

		class Invocation
		{
			internal MonoBehaviour owner;
			internal string method;
			internal double due;
			internal float rate;
		}

		internal static void Clear()
		{
			scene.Clear();
			cameras.Clear();
			exceptions.Clear();
			doomed.Clear();
			coroutines.Clear();
			invocations.Clear();
			frame = 0;
			time = 0;
		}

		internal static void Register(GameObject go)
		{
			go.order = created++;
			scene.Add(go);
		}

		// Unity's serializer never leaves a script's public strings, arrays or lists null.
		internal static void Attach(GameObject go, Component c)
		{
			c.owner = go;
			go.components.Add(c);
			if (c is Camera) cameras.Add((Camera)c);
			if (c.GetType().Assembly == typeof(Engine).Assembly) return;
			foreach (FieldInfo f in c.GetType().GetFields(BindingFlags.Instance | BindingFlags.Public))
			{
				if (f.GetValue(c) != null) continue;
				if (f.FieldType == typeof(string)) f.SetValue(c, "");
				else if (f.FieldType.IsArray) f.SetValue(c, Array.CreateInstance(f.FieldType.GetElementType(), 0));
				else if (f.FieldType.IsGenericType && f.FieldType.GetGenericTypeDefinition() == typeof(List<>)) f.SetValue(c, Activator.CreateInstance(f.FieldType));
			}
		}

		internal static void Awake(Component c)
		{
			MonoBehaviour b = c as MonoBehaviour;
			if (b == null || b.awoken) return;
			b.awoken = true;
			Call(b, "Awake", null, false);
		}

		// Components wake when their object first becomes active in the scene.
		internal static void Activated(GameObject go)
		{
			if (go.template || go.destroyed || !go.activeInHierarchy) return;
			foreach (Component c in go.components.ToArray()) Awake(c);
			foreach (Transform child in go.transform.children.ToArray()) Activated(child.gameObject);
		}

		internal static Type FindType(string name)
		{
			Type t;
			if (types.TryGetValue(name, out t)) return t;
			foreach (Assembly a in AppDomain.CurrentDomain.GetAssemblies())
			{
				t = a.GetType(name) ?? a.GetType("UnityEngine." + name);
				if (t != null) break;
			}
			if (t == null) throw new ArgumentException("no component type " + name);
			types[name] = t;
			return t;
		}

		static MethodInfo Method(Type type, string name, int argCount)
		{
			string key = type.FullName + "." + name + "/" + argCount;
			MethodInfo found;
			if (methods.TryGetValue(key, out found)) return found;
			for (Type t = type; t != null && found == null; t = t.BaseType)
			{
				found = t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
					.FirstOrDefault(m => m.Name == name && m.GetParameters().Length == argCount);
			}
			methods[key] = found;
			return found;
		}

		// Calls a method by name, private ones too; a numeric argument is converted to the parameter's type.
		internal static bool Call(MonoBehaviour target, string name, object value, bool withArg)
		{
			MethodInfo m = Method(target.GetType(), name, withArg ? 1 : 0);
			if (m == null && withArg) m = Method(target.GetType(), name, 0);
			if (m == null) return false;
			object[] args = null;
			if (m.GetParameters().Length == 1)
			{
				Type p = m.GetParameters()[0].ParameterType;
				if (value != null && !p.IsInstanceOfType(value) && value is IConvertible)
				{
					value = p.IsEnum ? Enum.ToObject(p, Convert.ToInt32(value)) : Convert.ChangeType(value, p);
				}
				args = new[] { value };
			}
			try
			{
				IEnumerator routine = m.Invoke(target, args) as IEnumerator;
				if (routine != null) StartCoroutine(target, routine);
			}
			catch (TargetInvocationException e)
			{
				Fail(e.InnerException);
			}
			return true;
		}

		static void Fail(Exception e)
		{
			string line = e.GetType().Name + ": " + e.Message + " " + (e.StackTrace ?? "").Split('\n')[0].Trim();
			exceptions.Add(line);
			Console.WriteLine("Exception: " + line);
		}

		// SendMessage: every script on an active object that has the method receives it; no receiver does nothing.
		internal static void Send(GameObject go, string name, object value, bool withArg)
		{
			// Unlike Unity, whose SendMessage by default logs an error when no script on the
			// object has the method, a missing receiver passes silently here.
			if (go.destroyed || !go.activeInHierarchy) return;
			foreach (Component c in go.components.ToArray())
			{
				if (c is MonoBehaviour && !c.destroyed) Call((MonoBehaviour)c, name, value, withArg);
			}
		}

		internal static void Broadcast(string name, object value)
		{
			foreach (MonoBehaviour b in Behaviours()) Call(b, name, value, value != null);
		}

		static List<MonoBehaviour> Behaviours()
		{
			List<MonoBehaviour> list = new List<MonoBehaviour>();
			foreach (GameObject go in scene.ToArray())
			{
				if (go.destroyed || !go.activeInHierarchy) continue;
				foreach (Component c in go.components)
				{
					MonoBehaviour b = c as MonoBehaviour;
					if (b != null && b.enabled && !b.destroyed) list.Add(b);
				}
			}
			return list;
		}

		internal static IEnumerable<Collider> Colliders()
		{
			foreach (GameObject go in scene.ToArray())
			{
				if (go.destroyed || !go.activeInHierarchy) continue;
				Collider c = go.collider;
				if (c != null && c.enabled) yield return c;
			}
		}

		// Start before the first Update, then NGUI's press and click, Update, coroutines, Invoke, and the frame's Destroys.
		internal static void Frame()
		{
			frame++;
			time += Host.FrameTime;
			Input.NextFrame();
			foreach (MonoBehaviour b in Behaviours())
			{
				if (b.started || !b.awoken || b.destroyed) continue;
				b.started = true;
				Call(b, "Start", null, false);
			}
			UICamera.Process();
			// Only Start and Update are called on scripts each frame; LateUpdate, FixedUpdate and
			// OnGUI are never called here, unlike Unity.
			foreach (MonoBehaviour b in Behaviours())
			{
				if (b.started && b.enabled && !b.destroyed && b.gameObject.activeInHierarchy) Call(b, "Update", null, false);
			}
			foreach (Coroutine c in coroutines.ToArray())
			{
				if (c.done) continue;
				if (c.owner.destroyed)
				{
					c.done = true;
					continue;
				}
				if (frame >= c.resumeFrame && time >= c.resumeTime - 1e-4 && (c.waitFor == null || c.waitFor.done)) Step(c);
			}
			coroutines.RemoveAll(c => c.done);
			foreach (Invocation i in invocations.ToArray())
			{
				if (i.owner.destroyed) invocations.Remove(i);
				if (i.owner.destroyed || time < i.due - 1e-4) continue;
				if (i.rate > 0f) i.due += i.rate;
				else invocations.Remove(i);
				Call(i.owner, i.method, null, false);
			}
			while (doomed.Count > 0)
			{
				Object[] batch = doomed.ToArray();
				doomed.Clear();
				foreach (Object o in batch) Kill(o);
			}
		}

		internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine)
		{
			Coroutine c = new Coroutine();
			c.owner = owner;
			c.routine = routine;
			coroutines.Add(c);
			Step(c);
			return c;
		}

		// Runs a coroutine to its next yield: WaitForSeconds waits game time, a Coroutine is awaited, anything else waits a frame.
		static void Step(Coroutine c)
		{
			bool more;
			try
			{
				more = c.routine.MoveNext();
			}
			catch (Exception e)
			{
				Fail(e);
				more = false;
			}
			if (!more)
			{
				c.done = true;
				return;
			}
			object y = c.routine.Current;
			c.resumeFrame = frame + 1;
			c.resumeTime = y is WaitForSeconds ? time + ((WaitForSeconds)y).seconds : 0;
			c.waitFor = y as Coroutine;
		}

		internal static void Invoke(MonoBehaviour owner, string method, float delay, float rate)
		{
			Invocation i = new Invocation();
			i.owner = owner;
			i.method = method;
			i.due = time + delay;
			i.rate = rate;
			invocations.Add(i);
		}

		// Destroy takes effect at the end of the frame.
		internal static void Destroy(Object obj)
		{
			if ((object)obj != null && !obj.destroyed && !doomed.Contains(obj)) doomed.Add(obj);
		}

		internal static void Kill(Object obj)
		{
			if (obj.destroyed) return;
			GameObject go = obj as GameObject;
			Component c = obj as Component;
			if (go != null)
			{
				if (go.transform.parentTransform != null) go.transform.parentTransform.children.Remove(go.transform);
				KillTree(go);
			}
			else if (c != null)
			{
				c.destroyed = true;
				c.owner.components.Remove(c);
				cameras.Remove(c as Camera);
			}
			else
			{
				obj.destroyed = true;
			}
		}

		static void KillTree(GameObject go)
		{
			go.destroyed = true;
			scene.Remove(go);
			foreach (Component c in go.components)
			{
				c.destroyed = true;
				cameras.Remove(c as Camera);
			}
			foreach (Transform child in go.transform.children) KillTree(child.gameObject);
		}

		// Deep-clones an object with its children and components; references into the original point at the clones.
		internal static Object Instantiate(Object original)
		{
			GameObject source = original as GameObject ?? ((Component)original).gameObject;
			Dictionary<Object, Object> map = new Dictionary<Object, Object>();
			GameObject clone = Clone(source, map);
			foreach (KeyValuePair<Object, Object> pair in map)
			{
				if (pair.Key is Component && !(pair.Key is Transform)) CopyFields((Component)pair.Key, (Component)pair.Value, map);
			}
			clone.name = source.name + "(Clone)";
			clone.transform.localPosition = source.transform.position;
			clone.transform.localScale = source.transform.lossyScale;
			clone.transform.localEulerAngles = source.transform.eulerAngles;
			Activated(clone);
			return original is GameObject ? clone : map[original];
		}

		static GameObject Clone(GameObject source, Dictionary<Object, Object> map)
		{
			GameObject go = new GameObject(source.name);
			go.SetActive(source.activeSelf);
			map[source] = go;
			map[source.transform] = go.transform;
			go.transform.localPosition = source.transform.localPosition;
			go.transform.localScale = source.transform.localScale;
			go.transform.localEulerAngles = source.transform.localEulerAngles;
			foreach (Component c in source.components)
			{
				// iTween components are left off the clone here, unlike Unity's Instantiate, which
				// copies every component of the object and its children.
				if (c is Transform || c is iTween || c.destroyed) continue;
				Component copy = (Component)Activator.CreateInstance(c.GetType(), true);
				Attach(go, copy);
				map[c] = copy;
			}
			foreach (Transform child in source.transform.children)
			{
				GameObject childClone = Clone(child.gameObject, map);
				childClone.transform.parentTransform = go.transform;
				go.transform.children.Add(childClone.transform);
			}
			return go;
		}

		// The engine's own components copy all their state; a script copies its public fields, as Unity serializes them.
		static void CopyFields(Component from, Component to, Dictionary<Object, Object> map)
		{
			if (from is Behaviour) ((Behaviour)to).enabled = ((Behaviour)from).enabled;
			for (Type t = from.GetType(); t != typeof(MonoBehaviour) && t != typeof(Behaviour) && t != typeof(Component); t = t.BaseType)
			{
				bool engineType = t.Assembly == typeof(Engine).Assembly;
				foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
				{
					// Script fields that are private but marked SerializeField are not copied
					// here, though Unity's Instantiate copies them. A List field keeps pointing at
					// the original's list, and a plain class field at the original's object,
					// whereas Unity gives the clone its own copies; only arrays are copied, by
					// Remap.
					if (engineType || f.IsPublic) f.SetValue(to, Remap(f.GetValue(from), map));
				}
			}
		}

		static object Remap(object value, Dictionary<Object, Object> map)
		{
			Object o = value as Object;
			Object mapped;
			if (o != null && map.TryGetValue(o, out mapped)) return mapped;
			Array array = value as Array;
			if (array == null) return value;
			Array copy = (Array)array.Clone();
			for (int i = 0; i < copy.Length; i++) copy.SetValue(Remap(copy.GetValue(i), map), i);
			return copy;
		}
	}
}
