/*
 * Keeps a static registry of collections by id, and finds RagTag components under a root by tag
 * name without looking inside nested collections or screens. Awake registers the collection when
 * m_ID is set. OnDestroy unregisters it only if this instance still holds the id, so a later
 * collection registered under the same id keeps its entry. BindAll passes each component in the
 * root's scope that declares tagged members to Bind. Bind uses reflection up the type chain to set
 * tagged fields and properties from the first matching tag, and to hook tagged parameterless
 * methods to clicks or events. Those hooks call Invoke, which starts a coroutine when the method
 * returns an IEnumerator.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;

namespace TalviNia.Tags
{
	// Class: RagTagCollection
	//
	// The RagTags below a GameObject, registered under an id (m_ID) so that
	// others (tutorials, tests) can find tagged objects by collection and tag.
	// It also binds the tagged fields and methods of a component to the
	// tagged objects in its hierarchy (see Bind).
	//
	public class RagTagCollection : MonoBehaviour
	{
		/// <summary>
		/// Static, so it outlives any one collection until ResetStaticVariables swaps in an empty
		/// dictionary. Registering an id that is already present replaces the earlier holder.
		/// </summary>
		private static Dictionary<string, RagTagCollection> registeredCollections = new Dictionary<string, RagTagCollection>();

		public string m_ID;

		public static void ResetStaticVariables()
		{
			registeredCollections = new Dictionary<string, RagTagCollection>();
		}

		public static RagTagCollection TryGetTagCollection(string id)
		{
			if (string.IsNullOrEmpty(id))
			{
				return null;
			}
			RagTagCollection collection;
			// The null test uses Unity's overloaded comparison, so an entry whose collection was
			// destroyed without unregistering yields null rather than a dead object.
			if (registeredCollections.TryGetValue(id, out collection) && collection != null)
			{
				return collection;
			}
			return null;
		}

		protected virtual void Awake()
		{
			if (!string.IsNullOrEmpty(m_ID))
			{
				RegisterCollection();
			}
		}

		protected virtual void OnDestroy()
		{
			UnregisterCollection();
		}

		public void RegisterCollection()
		{
			if (string.IsNullOrEmpty(m_ID))
			{
				return;
			}
			// The indexer overwrites any earlier holder of the same id, which is why
			// UnregisterCollection checks identity before removing.
			registeredCollections[m_ID] = this;
		}

		public void UnregisterCollection()
		{
			RagTagCollection collection;
			// The identity check stops a destroyed collection from removing a newer collection
			// that took over its id.
			if (!string.IsNullOrEmpty(m_ID) && registeredCollections.TryGetValue(m_ID, out collection) && collection == this)
			{
				registeredCollections.Remove(m_ID);
			}
		}

		public RagTag[] GetRegisteredTags(string tag)
		{
			return FindTags(gameObject, tag);
		}

		// The tags under root with this name, leaving out those inside a nested
		// collection or screen (those belong to it).
		public static RagTag[] FindTags(GameObject root, string tag)
		{
			List<RagTag> found = new List<RagTag>();
			// A null root or an empty tag gives an empty array, never null, so callers can read
			// Length directly.
			if (root == null || string.IsNullOrEmpty(tag))
			{
				return found.ToArray();
			}
			// The true argument includes inactive objects, so tags on hidden children are found
			// and bound too.
			foreach (RagTag ragTag in root.GetComponentsInChildren<RagTag>(true))
			{
				if (ragTag.m_Tag == tag && IsInScope(root, ragTag.transform))
				{
					found.Add(ragTag);
				}
			}
			return found.ToArray();
		}

		/// <summary>
		/// Walks from the child's parent up to root, and fails at the first object between them
		/// that is itself a collection or screen. The child's own object is not tested. Example:
		/// root &gt; Panel(RagTagCollection) &gt; Label(RagTag) is out of scope because Panel lies
		/// between them, but a RagTag placed on Panel itself is in scope.
		/// </summary>
		private static bool IsInScope(GameObject root, Transform child)
		{
			Transform current = child.parent;
			while (current != null && current.gameObject != root)
			{
				if (IsScopeRoot(current.gameObject))
				{
					return false;
				}
				current = current.parent;
			}
			return true;
		}

		private static bool IsScopeRoot(GameObject go)
		{
			return go.GetComponent<RagTagCollection>() != null || go.GetComponent<UIScreen>() != null;
		}

		// Binds the tagged members of every component in root's scope that has any:
		// root's own components first, then those of its children.
		public static void BindAll(GameObject root)
		{
			foreach (MonoBehaviour behaviour in root.GetComponentsInChildren<MonoBehaviour>(true))
			{
				// Null entries and the RagTag components themselves are skipped, as is any type
				// with no tagged field or method.
				if (behaviour == null || behaviour is RagTag || !HasTaggedMembers(behaviour.GetType()))
				{
					continue;
				}
				// A nested collection or screen is left to bind its own components, and anything
				// inside one is out of root's scope.
				if (behaviour.gameObject != root && (IsScopeRoot(behaviour.gameObject) || !IsInScope(root, behaviour.transform)))
				{
					continue;
				}
				Bind(behaviour, root);
			}
		}

		// Sets target's [RagTag] fields to the tagged objects under root and hooks
		// its [RagTagButton] / [RagTagEvent] methods to them.
		public static void Bind(MonoBehaviour target, GameObject root)
		{
			// DeclaredOnly plus the BaseType walk is what exposes private members of base classes,
			// which GetFields on the derived type alone would not return.
			const BindingFlags flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
			// Records method names already hooked, so an override visited in a derived type keeps
			// its base declaration from being hooked a second time. Only methods that passed the
			// attribute and parameter checks claim a name.
			HashSet<string> boundMethods = new HashSet<string>();
			for (Type type = target.GetType(); type != null && type != typeof(MonoBehaviour); type = type.BaseType)
			{
				foreach (FieldInfo field in type.GetFields(flags))
				{
					RagTagAttribute attribute = (RagTagAttribute)Attribute.GetCustomAttribute(field, typeof(RagTagAttribute));
					if (attribute != null)
					{
						object value = GetTaggedValue(root, attribute.Tag, field.FieldType);
						if (value != null)
						{
							field.SetValue(target, value);
						}
						else
						{
							// A field whose tag or component is not found is left unchanged.
							// Tagged properties in the same situation get no warning.
							Debug.LogWarning(string.Format("[RagTag] {0}: no \"{1}\" for {2}.{3}", root.name, attribute.Tag, type.Name, field.Name));
						}
					}
				}
				foreach (PropertyInfo property in type.GetProperties(flags))
				{
					RagTagAttribute attribute = (RagTagAttribute)Attribute.GetCustomAttribute(property, typeof(RagTagAttribute));
					if (attribute != null && property.CanWrite)
					{
						object value = GetTaggedValue(root, attribute.Tag, property.PropertyType);
						if (value != null)
						{
							property.SetValue(target, value, null);
						}
					}
				}
				foreach (MethodInfo method in type.GetMethods(flags))
				{
					object[] buttons = method.GetCustomAttributes(typeof(RagTagButtonAttribute), true);
					object[] events = method.GetCustomAttributes(typeof(RagTagEventAttribute), true);
					// Only parameterless methods qualify, because Invoke calls them with a null
					// argument list.
					if ((buttons.Length == 0 && events.Length == 0) || method.GetParameters().Length != 0 || !boundMethods.Add(method.Name))
					{
						continue;
					}
					// A local copy for the closures below to capture.
					MethodInfo toCall = method;
					foreach (RagTagButtonAttribute attribute in buttons)
					{
						foreach (RagTag ragTag in FindTags(root, attribute.Tag))
						{
							// An object without a UIButton gets one, so its click can still reach
							// the handler. Every tag with the name is hooked, not just the first.
							UIButton button = ragTag.GetComponent<UIButton>();
							if (button == null)
							{
								button = ragTag.gameObject.AddComponent<UIButton>();
							}
							EventDelegate.Add(button.onClick, () => Invoke(target, toCall));
						}
					}
					foreach (RagTagEventAttribute attribute in events)
					{
						foreach (RagTag ragTag in FindTags(root, attribute.Tag))
						{
							Component component = ragTag.GetComponent(attribute.ComponentType);
							if (component == null)
							{
								continue;
							}
							// The event is looked up as a public instance field of ComponentType.
							// If no such field exists, or it is not a List<EventDelegate>, nothing
							// is hooked and no warning is logged.
							FieldInfo eventField = attribute.ComponentType.GetField(attribute.EventName, BindingFlags.Instance | BindingFlags.Public);
							List<EventDelegate> list = eventField != null ? eventField.GetValue(component) as List<EventDelegate> : null;
							if (list != null)
							{
								EventDelegate.Add(list, () => Invoke(target, toCall));
							}
						}
					}
				}
			}
		}

		/// <summary>
		/// Uses only the first matching tag. It returns a GameObject or Transform directly, and for
		/// other Component types it calls GetComponent. Any other type gives null.
		/// </summary>
		private static object GetTaggedValue(GameObject root, string tag, Type valueType)
		{
			RagTag[] tags = FindTags(root, tag);
			if (tags.Length == 0)
			{
				return null;
			}
			GameObject go = tags[0].gameObject;
			if (valueType == typeof(GameObject))
			{
				return go;
			}
			if (valueType == typeof(Transform))
			{
				return go.transform;
			}
			if (typeof(Component).IsAssignableFrom(valueType))
			{
				Component component = go.GetComponent(valueType);
				// Turns an object that Unity compares equal to null into a real null, so the plain
				// object null test in Bind catches it.
				return component != null ? component : null;
			}
			return null;
		}

		private static void Invoke(MonoBehaviour target, MethodInfo method)
		{
			// A target destroyed after binding compares equal to null, so late clicks on it do
			// nothing.
			if (target == null)
			{
				return;
			}
			object result = method.Invoke(target, null);
			IEnumerator routine = result as IEnumerator;
			if (routine != null)
			{
				// A method returning an IEnumerator runs as a coroutine on the target, so it stops
				// if the target is disabled or destroyed.
				target.StartCoroutine(routine);
			}
		}

		/// <summary>
		/// Follows the same type walk as Bind and returns at the first field or method carrying a
		/// tag attribute.
		/// </summary>
		private static bool HasTaggedMembers(Type type)
		{
			const BindingFlags flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
			for (; type != null && type != typeof(MonoBehaviour); type = type.BaseType)
			{
				foreach (FieldInfo field in type.GetFields(flags))
				{
					if (Attribute.IsDefined(field, typeof(RagTagAttribute)))
					{
						return true;
					}
				}
				foreach (MethodInfo method in type.GetMethods(flags))
				{
					if (Attribute.IsDefined(method, typeof(RagTagButtonAttribute)) || Attribute.IsDefined(method, typeof(RagTagEventAttribute)))
					{
						return true;
					}
				}
			}
			return false;
		}
	}
}
