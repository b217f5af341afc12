// Stand-in for Unity's UnityEngine.Object: named engine objects, Instantiate/Destroy/Find, and the null convention for destroyed objects.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
	public class Object
	{
		static int nextInstanceId = 1;
		internal static readonly StandIn.Registry<Object> Live = new StandIn.Registry<Object>();

		string objectName = "";
		readonly int instanceId;
		internal bool destroyed;
		internal bool destroyPending;
		internal bool dontDestroyOnLoad;

		public Object()
		{
			instanceId = System.Threading.Interlocked.Increment(ref nextInstanceId);
			Live.Add(this);
		}

		public virtual string name
		{
			get { return objectName; }
			set { objectName = value; }
		}

		public int GetInstanceID()
		{
			return instanceId;
		}

		public override int GetHashCode()
		{
			return instanceId;
		}

		public override bool Equals(object other)
		{
			Object o = other as Object;
			if (ReferenceEquals(o, null) && other != null)
				return false;
			return Same(this, o);
		}

		public override string ToString()
		{
			return (name ?? "") + " (" + GetType().FullName + ")";
		}

		internal static bool Alive(Object o)
		{
			return !ReferenceEquals(o, null) && !o.destroyed;
		}

		static bool Same(Object a, Object b)
		{
			bool aNull = !Alive(a);
			bool bNull = !Alive(b);
			if (aNull || bNull)
				return aNull && bNull;
			return ReferenceEquals(a, b);
		}

		public static bool operator ==(Object a, Object b)
		{
			return Same(a, b);
		}

		public static bool operator !=(Object a, Object b)
		{
			return !Same(a, b);
		}

		public static implicit operator bool(Object o)
		{
			return Alive(o);
		}

		// ---- Instantiate ----

		public static T Instantiate<T>(T original) where T : Object
		{
			return (T)Instantiate((Object)original);
		}

		public static T Instantiate<T>(T original, Transform parent) where T : Object
		{
			return (T)Instantiate((Object)original, parent, false);
		}

		public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation) where T : Object
		{
			return (T)Instantiate((Object)original, position, rotation);
		}

		public static Object Instantiate(Object original)
		{
			return Copy(original, null, false, null, null);
		}

		public static Object Instantiate(Object original, Transform parent)
		{
			return Copy(original, parent, false, null, null);
		}

		public static Object Instantiate(Object original, Transform parent, bool instantiateInWorldSpace)
		{
			return Copy(original, parent, instantiateInWorldSpace, null, null);
		}

		public static Object Instantiate(Object original, Vector3 position, Quaternion rotation)
		{
			return Copy(original, null, true, position, rotation);
		}

		static Object Copy(Object original, Transform parent, bool worldStays, Vector3? position, Quaternion? rotation)
		{
			if (!Alive(original))
				throw new ArgumentException("The Object you want to instantiate is null.");
			GameObject sourceGo = original as GameObject;
			Component sourceComponent = original as Component;
			if (sourceComponent != null)
				sourceGo = sourceComponent.gameObject;
			if (sourceGo == null)
			{
				// MemberwiseClone keeps the original's name and shares every reference-type field
				// with it, such as a Material's property dictionary. Unity appends "(Clone)" to
				// the name and gives the copy its own data.
				Object plain = (Object)original.MemberwiseClone();
				plain.AfterClone(original);
				return plain;
			}

			Dictionary<Object, Object> map = new Dictionary<Object, Object>(ReferenceEqualityComparer.Instance);
			GameObject copy = CloneTree(sourceGo, map);
			copy.name = sourceGo.name + "(Clone)";
			foreach (Object made in map.Values)
			{
				Component c = made as Component;
				if (c != null && !(c is Transform))
					Remap(c, map);
			}
			// Placed as Unity places it (the original's world pose, or the one given) before Awake runs.
			Transform t = copy.transform;
			Transform st = sourceGo.transform;
			if (st.parent != null)
			{
				t.position = st.position;
				t.rotation = st.rotation;
				t.localScale = st.lossyScale;
			}
			if (position.HasValue)
			{
				t.position = position.Value;
				t.rotation = rotation.Value;
			}
			if (parent != null)
			{
				bool keepWorld = position.HasValue || worldStays;
				t.SetParent(parent, keepWorld, false);
				if (!keepWorld)
					t.CopyLocal(st);
			}
			copy.Activate();
			if (sourceComponent != null)
				return map[sourceComponent];
			return copy;
		}

		static GameObject CloneTree(GameObject source, Dictionary<Object, Object> map)
		{
			GameObject copy = new GameObject(source.name, source.activeSelf, source.tag, source.layer);
			map[source] = copy;
			Transform st = source.transform;
			Transform ct = copy.transform;
			ct.CopyLocal(st);
			map[st] = ct;
			foreach (Component c in source.components)
			{
				if (c is Transform || !Alive(c))
					continue;
				// MemberwiseClone copies every field, private and non-serialized ones included.
				// Unity's Instantiate copies only serialized fields and leaves the rest at the
				// values the class itself gives them.
				Component cc = (Component)c.MemberwiseClone();
				cc.AfterClone(c);
				cc.gameObject = copy;
				copy.components.Add(cc);
				map[c] = cc;
			}
			for (int i = 0; i < st.childCount; i++)
			{
				GameObject child = CloneTree(st.GetChild(i).gameObject, map);
				child.transform.SetParentRaw(ct);
			}
			return copy;
		}

		static void Remap(Component c, Dictionary<Object, Object> map)
		{
			for (Type t = c.GetType(); t != null && t != typeof(Object); t = t.BaseType)
			{
				if (t.Assembly == typeof(Object).Assembly && t.Namespace == "UnityEngine" && (t == typeof(Component) || t == typeof(Behaviour) || t == typeof(MonoBehaviour)))
					continue;
				foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
				{
					object v = f.GetValue(c);
					object r = RemapValue(v, map, f.FieldType);
					if (!ReferenceEquals(r, v))
						f.SetValue(c, r);
				}
			}
		}

		static object RemapValue(object v, Dictionary<Object, Object> map, Type declared)
		{
			if (v == null)
				return null;
			Object o = v as Object;
			if (o != null)
			{
				Object r;
				return map.TryGetValue(o, out r) ? r : v;
			}
			Array array = v as Array;
			if (array != null && array.Rank == 1 && !array.GetType().GetElementType().IsPrimitive)
			{
				Array copy = (Array)array.Clone();
				for (int i = 0; i < copy.Length; i++)
					copy.SetValue(RemapValue(copy.GetValue(i), map, null), i);
				return copy;
			}
			Type vt = v.GetType();
			if (vt.IsGenericType && vt.GetGenericTypeDefinition() == typeof(List<>))
			{
				IList list = (IList)Activator.CreateInstance(vt, v);
				for (int i = 0; i < list.Count; i++)
					list[i] = RemapValue(list[i], map, null);
				return list;
			}
			if (vt.IsGenericType && vt.GetGenericTypeDefinition() == typeof(Dictionary<,>))
			{
				IDictionary source = (IDictionary)v;
				IDictionary dict = (IDictionary)Activator.CreateInstance(vt);
				foreach (DictionaryEntry e in source)
					dict[RemapValue(e.Key, map, null)] = RemapValue(e.Value, map, null);
				return dict;
			}
			// Unity makes the copy's other collections (a linked list, set, queue) anew: it shares none with the original.
			if (vt.IsGenericType && vt.Namespace == "System.Collections.Generic" && v is IEnumerable)
				return Activator.CreateInstance(vt, v);
			return v;
		}

		internal virtual void AfterClone(Object source)
		{
			destroyed = false;
			destroyPending = false;
			dontDestroyOnLoad = false;
			typeof(Object).GetField("instanceId", BindingFlags.Instance | BindingFlags.NonPublic).SetValue(this, System.Threading.Interlocked.Increment(ref nextInstanceId));
			Live.Add(this);
		}

		// ---- Destroy ----

		public static void Destroy(Object obj)
		{
			Destroy(obj, 0f);
		}

		public static void Destroy(Object obj, float t)
		{
			if (!Alive(obj) || obj.destroyPending)
				return;
			if (t > 0f)
			{
				StandIn.FrameLoop.After(t, () => Destroy(obj));
				return;
			}
			obj.destroyPending = true;
			StandIn.FrameLoop.PendingDestroy.Add(obj);
		}

		public static void DestroyImmediate(Object obj)
		{
			DestroyImmediate(obj, false);
		}

		public static void DestroyImmediate(Object obj, bool allowDestroyingAssets)
		{
			// allowDestroyingAssets is ignored here. Unity refuses to destroy an asset unless it
			// is true.
			if (!Alive(obj))
				return;
			obj.DestroyNow();
		}

		internal virtual void DestroyNow()
		{
			destroyed = true;
			Live.Remove(this);
		}

		public static void DontDestroyOnLoad(Object target)
		{
			GameObject go = target as GameObject;
			Component c = target as Component;
			if (c != null)
				go = c.gameObject;
			if (go != null)
				go.transform.root.gameObject.dontDestroyOnLoad = true;
			else if (Alive(target))
				target.dontDestroyOnLoad = true;
		}

		// ---- Find ----

		public static T FindObjectOfType<T>() where T : Object
		{
			return (T)FindObjectOfType(typeof(T));
		}

		public static Object FindObjectOfType(Type type)
		{
			return FindObjectsOfType(type).FirstOrDefault();
		}

		public static T[] FindObjectsOfType<T>() where T : Object
		{
			return FindObjectsOfType(typeof(T)).Cast<T>().ToArray();
		}

		public static Object[] FindObjectsOfType(Type type)
		{
			List<Object> found = new List<Object>();
			foreach (Object o in Live.ToArray())
			{
				if (o.destroyed || !type.IsInstanceOfType(o))
					continue;
				GameObject go = o as GameObject;
				Component c = o as Component;
				if (c != null)
					go = c.gameObject;
				if (go != null && !go.activeInHierarchy)
					continue;
				found.Add(o);
			}
			// An array of the type asked for, as Unity hands it back (callers cast it to T[]).
			Object[] typed = (Object[])Array.CreateInstance(typeof(Object).IsAssignableFrom(type) ? type : typeof(Object), found.Count);
			found.CopyTo(typed);
			return typed;
		}
	}
}
