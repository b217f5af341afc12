// Stand-in for Unity's UnityEngine.GameObject: a named object holding components, with an active flag and a place in a hierarchy.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
	public sealed class GameObject : Object
	{
		internal readonly List<Component> components = new List<Component>();
		readonly Transform ownTransform;
		bool active = true;

		public GameObject() : this("New Game Object")
		{
		}

		public GameObject(string name) : this(name, true, "Untagged", 0)
		{
		}

		public GameObject(string name, params Type[] components) : this(name)
		{
			foreach (Type t in components)
				AddComponent(t);
		}

		internal GameObject(string name, bool active, string tag, int layer)
		{
			this.name = name;
			this.active = active;
			this.tag = tag;
			this.layer = layer;
			ownTransform = new Transform();
			ownTransform.gameObject = this;
			components.Add(ownTransform);
			StandIn.FrameLoop.SceneObjects.Add(this);
		}

		public Transform transform
		{
			get { return ownTransform; }
		}

		public GameObject gameObject
		{
			get { return this; }
		}

		public string tag { get; set; }

		public int layer { get; set; }

		public bool activeSelf
		{
			get { return active; }
		}

		public bool activeInHierarchy
		{
			get
			{
				if (destroyed || !active)
					return false;
				Transform p = ownTransform.parent;
				return p == null || p.gameObject.activeInHierarchy;
			}
		}

		public void SetActive(bool value)
		{
			if (active == value)
				return;
			active = value;
			Activate();
		}

		public bool CompareTag(string tag)
		{
			return this.tag == tag;
		}

		// Calls Awake/OnEnable/OnDisable on this object and below where their active state changed.
		internal void Activate()
		{
			foreach (Component c in components.ToArray())
			{
				Behaviour b = c as Behaviour;
				if (b != null)
					b.Refresh();
			}
			foreach (Transform child in ownTransform.children.ToArray())
				child.gameObject.Activate();
		}

		public T AddComponent<T>() where T : Component
		{
			return (T)AddComponent(typeof(T));
		}

		public Component AddComponent(Type componentType)
		{
			if (componentType == typeof(Transform))
				return ownTransform;
			foreach (object a in componentType.GetCustomAttributes(typeof(RequireComponent), true))
			{
				Type needed = ((RequireComponent)a).required;
				if (needed == null || GetComponent(needed) != null)
					continue;
				if (needed.IsAbstract)
					Debug.LogError("Adding component " + componentType.Name + " needs a " + needed.Name + ", which is abstract and can't be added");
				else
					AddComponent(needed);
			}
			Component c = (Component)Activator.CreateInstance(componentType, true);
			StandIn.SerializedDefaults.Fill(c);
			c.gameObject = this;
			components.Add(c);
			Behaviour b = c as Behaviour;
			if (b != null)
				b.Refresh();
			return c;
		}

		public T GetComponent<T>()
		{
			return (T)(object)GetComponent(typeof(T));
		}

		public Component GetComponent(Type type)
		{
			foreach (Component c in components)
			{
				if (Alive(c) && type.IsInstanceOfType(c))
					return c;
			}
			return null;
		}

		public T[] GetComponents<T>()
		{
			return GetComponents(typeof(T)).Cast<T>().ToArray();
		}

		public Component[] GetComponents(Type type)
		{
			return components.Where(c => Alive(c) && type.IsInstanceOfType(c)).ToArray();
		}

		public T GetComponentInChildren<T>()
		{
			return GetComponentInChildren<T>(false);
		}

		public T GetComponentInChildren<T>(bool includeInactive)
		{
			return (T)(object)GetComponentInChildren(typeof(T), includeInactive);
		}

		public Component GetComponentInChildren(Type type, bool includeInactive)
		{
			return GetComponentsInChildren(type, includeInactive).FirstOrDefault();
		}

		public T[] GetComponentsInChildren<T>()
		{
			return GetComponentsInChildren<T>(false);
		}

		public T[] GetComponentsInChildren<T>(bool includeInactive)
		{
			return GetComponentsInChildren(typeof(T), includeInactive).Cast<T>().ToArray();
		}

		public Component[] GetComponentsInChildren(Type type, bool includeInactive)
		{
			List<Component> found = new List<Component>();
			Collect(type, includeInactive, found);
			return found.ToArray();
		}

		void Collect(Type type, bool includeInactive, List<Component> found)
		{
			if (!includeInactive && !activeInHierarchy)
				return;
			found.AddRange(GetComponents(type));
			foreach (Transform child in ownTransform.children)
				child.gameObject.Collect(type, includeInactive, found);
		}

		public T GetComponentInParent<T>()
		{
			return (T)(object)GetComponentInParent(typeof(T));
		}

		public Component GetComponentInParent(Type type)
		{
			return GetComponentsInParent(type, false).FirstOrDefault();
		}

		public Component[] GetComponentsInParent(Type type, bool includeInactive)
		{
			List<Component> found = new List<Component>();
			for (Transform t = ownTransform; t != null; t = t.parent)
			{
				if (includeInactive || t.gameObject.activeInHierarchy)
					found.AddRange(t.gameObject.GetComponents(type));
			}
			return found.ToArray();
		}

		public void SendMessage(string methodName)
		{
			SendMessage(methodName, null, SendMessageOptions.RequireReceiver);
		}

		public void SendMessage(string methodName, object value)
		{
			SendMessage(methodName, value, SendMessageOptions.RequireReceiver);
		}

		public void SendMessage(string methodName, SendMessageOptions options)
		{
			SendMessage(methodName, null, options);
		}

		public void SendMessage(string methodName, object value, SendMessageOptions options)
		{
			bool received = false;
			foreach (Component c in components.ToArray())
			{
				MonoBehaviour m = c as MonoBehaviour;
				if (Alive(m) && StandIn.Messages.Send(m, methodName, value))
					received = true;
			}
			if (!received && options == SendMessageOptions.RequireReceiver)
				Debug.LogError("SendMessage " + methodName + " has no receiver!");
		}

		public static GameObject Find(string name)
		{
			foreach (GameObject go in StandIn.FrameLoop.SceneObjects.ToArray())
			{
				if (!go.activeInHierarchy)
					continue;
				if (name.Contains("/"))
				{
					string path = name.TrimStart('/');
					string first = path.Split('/')[0];
					if (go.transform.parent == null && go.name == first)
					{
						Transform t = path.Length == first.Length ? go.transform : go.transform.Find(path.Substring(first.Length + 1));
						if (t != null && t.gameObject.activeInHierarchy)
							return t.gameObject;
					}
				}
				else if (go.name == name)
				{
					return go;
				}
			}
			return null;
		}

		/// <summary>
		/// A tag that is not defined gives an empty array here, unlike Unity, which throws.
		/// </summary>
		public static GameObject[] FindGameObjectsWithTag(string tag)
		{
			return StandIn.FrameLoop.SceneObjects.Where(g => g.activeInHierarchy && g.tag == tag).ToArray();
		}

		/// <summary>
		/// Only a mesh filter with an empty mesh named after the type and a renderer are added,
		/// unlike Unity, which also gives real geometry and a matching collider.
		/// </summary>
		public static GameObject CreatePrimitive(PrimitiveType type)
		{
			GameObject go = new GameObject(type.ToString());
			go.AddComponent<MeshFilter>().mesh = new Mesh { name = type.ToString() };
			go.AddComponent<MeshRenderer>();
			return go;
		}

		internal override void DestroyNow()
		{
			if (destroyed)
				return;
			bool wasActive = activeInHierarchy;
			foreach (Transform child in ownTransform.children.ToArray())
				child.gameObject.DestroyNow();
			foreach (Component c in components.ToArray())
			{
				if (!(c is Transform))
					c.DestroyNow();
			}
			if (ownTransform.parent != null)
				ownTransform.SetParentRaw(null);
			ownTransform.DestroyNowRaw();
			StandIn.FrameLoop.SceneObjects.Remove(this);
			base.DestroyNow();
		}
	}
}
