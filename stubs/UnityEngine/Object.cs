// Stand-in for the Unity engine (namespace UnityEngine): Object, GameObject, the components, the transform tree.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
	public class Object
	{
		internal bool destroyed;
		string objectName = "";

		public virtual string name
		{
			get { return objectName; }
			set { objectName = value; }
		}

		// A destroyed object compares equal to null, as in Unity.
		public static bool operator ==(Object a, Object b)
		{
			bool aNull = (object)a == null || a.destroyed;
			bool bNull = (object)b == null || b.destroyed;
			if (aNull || bNull) return aNull && bNull;
			return ReferenceEquals(a, b);
		}

		public static bool operator !=(Object a, Object b)
		{
			return !(a == b);
		}

		public static implicit operator bool(Object o)
		{
			return o != null;
		}

		/// <summary>
		/// Unity's Equals also treats a destroyed object as equal to null, as its == does; this
		/// stub compares references only, so a destroyed object never equals null here.
		/// </summary>
		public override bool Equals(object other)
		{
			return ReferenceEquals(this, other);
		}

		public override int GetHashCode()
		{
			return System.Runtime.CompilerServices.RuntimeHelpers.GetHashCode(this);
		}

		public override string ToString()
		{
			return name + " (" + GetType().Name + ")";
		}

		public static void Destroy(Object obj)
		{
			Engine.Destroy(obj);
		}

		public static Object Instantiate(Object original)
		{
			return Engine.Instantiate(original);
		}

		public static Object Instantiate(Object original, Vector3 position, Quaternion rotation)
		{
			Object clone = Engine.Instantiate(original);
			Transform t = clone is GameObject ? ((GameObject)clone).transform : ((Component)clone).transform;
			t.position = position;
			t.rotation = rotation;
			return clone;
		}
	}

	public sealed class GameObject : Object
	{
		internal readonly List<Component> components = new List<Component>();
		internal readonly bool template;
		internal long order;
		bool active = true;
		readonly Transform ownTransform;

		public GameObject() : this("New Game Object") { }

		public GameObject(string name) : this(name, false) { }

		internal GameObject(string name, bool template)
		{
			this.name = name;
			this.template = template;
			ownTransform = new Transform();
			Engine.Attach(this, ownTransform);
			if (!template) Engine.Register(this);
		}

		public Transform transform { get { return ownTransform; } }
		public GameObject gameObject { get { return this; } }
		internal bool activeSelf { get { return active; } }

		internal bool activeInHierarchy
		{
			get { return active && (transform.parent == null || transform.parent.gameObject.activeInHierarchy); }
		}

		public void SetActive(bool value)
		{
			bool was = activeInHierarchy;
			active = value;
			if (!was && activeInHierarchy) Engine.Activated(this);
		}

		public void SetActiveRecursively(bool value)
		{
			bool was = activeInHierarchy;
			SetTree(this, value);
			if (!was && activeInHierarchy) Engine.Activated(this);
		}

		static void SetTree(GameObject go, bool value)
		{
			go.active = value;
			foreach (Transform child in go.transform.children) SetTree(child.gameObject, value);
		}

		public T GetComponent<T>() where T : Component
		{
			return GetComponent(typeof(T)) as T;
		}

		internal Component GetComponent(Type type)
		{
			foreach (Component c in components)
			{
				if (type.IsInstanceOfType(c) && !c.destroyed) return c;
			}
			return null;
		}

		public T AddComponent<T>() where T : Component
		{
			return (T)AddComponent(typeof(T));
		}

		internal Component AddComponent(Type type)
		{
			Component c = (Component)Activator.CreateInstance(type, true);
			Engine.Attach(this, c);
			if (!template && activeInHierarchy) Engine.Awake(c);
			return c;
		}

		public Collider collider { get { return GetComponent<Collider>(); } }
		public Rigidbody rigidbody { get { return GetComponent<Rigidbody>(); } }

		public void SendMessage(string methodName)
		{
			Engine.Send(this, methodName, null, false);
		}

		public void SendMessage(string methodName, object value)
		{
			Engine.Send(this, methodName, value, true);
		}

		// Finds an active object by name, or by a path such as "Root/Child".
		public static GameObject Find(string name)
		{
			string[] parts = name.Split(new[] { '/' }, 2);
			foreach (GameObject go in Engine.scene.ToArray())
			{
				if (go.destroyed || !go.activeInHierarchy || go.name != parts[0]) continue;
				if (parts.Length == 1) return go;
				Transform child = go.transform.Find(parts[1]);
				if (child != null && child.gameObject.activeInHierarchy) return child.gameObject;
			}
			return null;
		}
	}

	public class Component : Object
	{
		internal GameObject owner;

		public GameObject gameObject { get { return owner; } }
		public Transform transform { get { return owner.transform; } }

		public override string name
		{
			get { return owner.name; }
			set { owner.name = value; }
		}

		public T GetComponent<T>() where T : Component
		{
			return owner.GetComponent<T>();
		}

		public Collider collider { get { return owner.collider; } }
		public Rigidbody rigidbody { get { return owner.rigidbody; } }
		public AudioSource audio { get { return owner.GetComponent<AudioSource>(); } }

		public void SendMessage(string methodName)
		{
			owner.SendMessage(methodName);
		}
	}

	public class Behaviour : Component
	{
		/// <summary>
		/// A plain field in this stub, so setting it runs no OnEnable or OnDisable, unlike Unity's
		/// enabled property.
		/// </summary>
		public bool enabled = true;
	}

	public class MonoBehaviour : Behaviour
	{
		internal bool awoken;
		internal bool started;

		public Coroutine StartCoroutine(IEnumerator routine)
		{
			return Engine.StartCoroutine(this, routine);
		}

		public void Invoke(string methodName, float time)
		{
			Engine.Invoke(this, methodName, time, 0f);
		}

		public void InvokeRepeating(string methodName, float time, float repeatRate)
		{
			Engine.Invoke(this, methodName, time, repeatRate);
		}
	}

	public sealed class Transform : Component, IEnumerable
	{
		public Vector3 localPosition;
		public Vector3 localScale = Vector3.one;
		public Vector3 localEulerAngles;
		internal Transform parentTransform;
		internal readonly List<Transform> children = new List<Transform>();

		// Setting the parent keeps the world position and scale, as in Unity.
		public Transform parent
		{
			get { return parentTransform; }
			set
			{
				Vector3 worldPosition = position;
				Vector3 worldScale = lossyScale;
				Vector3 worldAngles = eulerAngles;
				bool was = gameObject.activeInHierarchy;
				if (parentTransform != null) parentTransform.children.Remove(this);
				parentTransform = value;
				if (value != null) value.children.Add(this);
				position = worldPosition;
				Vector3 parentScale = value == null ? Vector3.one : value.lossyScale;
				localScale = new Vector3(Divide(worldScale.x, parentScale.x), Divide(worldScale.y, parentScale.y), Divide(worldScale.z, parentScale.z));
				eulerAngles = worldAngles;
				if (!was && gameObject.activeInHierarchy) Engine.Activated(gameObject);
			}
		}

		static float Divide(float a, float b)
		{
			return b == 0f ? 0f : a / b;
		}

		internal Vector3 lossyScale
		{
			get { return parentTransform == null ? localScale : Vector3.Scale(parentTransform.lossyScale, localScale); }
		}

		// World position = parent's world position + parent's world scale x local position.
		public Vector3 position
		{
			// Parent rotation is ignored here; Unity also rotates the local position by the
			// parent's rotation, and its lossyScale takes rotation into account as well.
			get { return parentTransform == null ? localPosition : parentTransform.position + Vector3.Scale(parentTransform.lossyScale, localPosition); }
			set
			{
				if (parentTransform == null)
				{
					localPosition = value;
					return;
				}
				Vector3 offset = value - parentTransform.position;
				Vector3 s = parentTransform.lossyScale;
				localPosition = new Vector3(Divide(offset.x, s.x), Divide(offset.y, s.y), Divide(offset.z, s.z));
			}
		}

		public Vector3 eulerAngles
		{
			// World angles here are the parent's Euler angles plus the local ones, axis by axis;
			// Unity composes rotations as quaternions, so the two agree only for turns about one
			// axis.
			get { return parentTransform == null ? localEulerAngles : parentTransform.eulerAngles + localEulerAngles; }
			set { localEulerAngles = parentTransform == null ? value : value - parentTransform.eulerAngles; }
		}

		internal Quaternion rotation
		{
			get { return Quaternion.Euler(eulerAngles.x, eulerAngles.y, eulerAngles.z); }
			set { eulerAngles = value.eulerAngles; }
		}

		public void Rotate(Vector3 eulers)
		{
			// Adds to the local Euler angles; Unity's Rotate composes a quaternion in local space,
			// which matches this only for turns about one axis.
			localEulerAngles += eulers;
		}

		// Finds a child, active or not, by name or by a path such as "Child/Grandchild".
		public Transform Find(string path)
		{
			Transform current = this;
			foreach (string part in path.Split('/'))
			{
				Transform next = null;
				foreach (Transform child in current.children)
				{
					if (child.name == part)
					{
						next = child;
						break;
					}
				}
				if (next == null) return null;
				current = next;
			}
			return current;
		}

		public IEnumerator GetEnumerator()
		{
			return children.ToArray().GetEnumerator();
		}
	}
}
