// Stand-in for Unity 3's UnityEngine.Object, GameObject, Component, Behaviour and MonoBehaviour.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
	public class Object
	{
		internal bool destroyed;
		string objectName;
		public virtual string name { get { return objectName; } set { objectName = value; } }

		public static bool operator ==(Object a, Object b) { return Alive(a) ? ReferenceEquals(a, b) : !Alive(b); }
		public static bool operator !=(Object a, Object b) { return !(a == b); }
		public static implicit operator bool(Object o) { return Alive(o); }
		internal static bool Alive(Object o) { return !ReferenceEquals(o, null) && !o.destroyed; }
		public override string ToString() { return name + " (" + GetType().Name + ")"; }

		public static void Destroy(Object obj) { Destroy(obj, 0f); }
		public static void Destroy(Object obj, float t) { if (Alive(obj)) Host.destroyQueue.Add(new KeyValuePair<Object, float>(obj, Time.time + t)); }
		public static void DontDestroyOnLoad(Object target)
		{
			GameObject go = target as GameObject ?? (target is Component ? ((Component)target).gameObject : null);
			if (go != null) go.transform.root.gameObject.keep = true;
		}

		internal static Array Typed<T>(Type type, List<T> items) { return Cloner.Typed(type, items); }
		public static Object FindObjectOfType(Type type) { return FindObjectsOfType(type).FirstOrDefault(); }
		public static Object[] FindObjectsOfType(Type type)
		{
			List<Object> found = new List<Object>();
			foreach (GameObject go in Host.objects.ToArray())
			{
				if (!go.active || go.destroyed) continue;
				if (type.IsInstanceOfType(go)) found.Add(go);
				foreach (Component c in go.components) if (type.IsInstanceOfType(c) && !c.destroyed) found.Add(c);
			}
			return (Object[])Typed(type, found);
		}

		public static Object Instantiate(Object original) { return Instantiate(original, null, null); }
		public static Object Instantiate(Object original, Vector3 position, Quaternion rotation) { return Instantiate(original, (Vector3?)position, (Quaternion?)rotation); }
		static Object Instantiate(Object original, Vector3? position, Quaternion? rotation)
		{
			// Only a GameObject or a component can be cloned here, since anything else fails this
			// cast, whereas Unity's Instantiate also clones assets such as materials.
			GameObject source = original as GameObject ?? ((Component)original).gameObject;
			Dictionary<object, object> map = new Dictionary<object, object>();
			GameObject copy = Cloner.CopyHierarchy(source, null, map);
			copy.transform.SetParent(null);
			if (position.HasValue) copy.transform.position = position.Value;
			if (rotation.HasValue) copy.transform.rotation = rotation.Value;
			foreach (KeyValuePair<object, object> pair in map.ToArray())
				if (pair.Key is Component && !(pair.Key is Transform)) Cloner.CopyFields(pair.Key, pair.Value, map);
			copy.name = source.name + "(Clone)";
			Cloner.Wake(copy);
			return original is GameObject ? (Object)copy : (Object)map[original];
		}
	}

	static class Cloner
	{
		// Unity hands back arrays of the asked type, so that callers may cast them.
		internal static Array Typed<T>(Type type, List<T> items)
		{
			Array a = Array.CreateInstance(type, items.Count);
			for (int i = 0; i < items.Count; i++) a.SetValue(items[i], i);
			return a;
		}

		internal static GameObject CopyHierarchy(GameObject source, Transform parent, Dictionary<object, object> map)
		{
			GameObject copy = new GameObject(source.name, false);
			map[source] = copy;
			map[source.transform] = copy.transform;
			copy.tag = source.tag;
			copy.layer = source.layer;
			copy.selfActive = source.selfActive;
			copy.transform.parentRef = parent;
			if (parent != null) parent.children.Add(copy.transform);
			copy.transform.localPosition = source.transform.localPosition;
			copy.transform.localRotation = source.transform.localRotation;
			copy.transform.localScale = source.transform.localScale;
			foreach (Component c in source.components)
			{
				if (c is Transform || c.destroyed) continue;
				Component made = (Component)Activator.CreateInstance(c.GetType(), true);
				made.gameObject = copy;
				copy.components.Add(made);
				map[c] = made;
			}
			foreach (Transform child in source.transform.children.ToArray())
				CopyHierarchy(child.gameObject, copy.transform, map);
			return copy;
		}

		internal static IEnumerable<FieldInfo> Fields(Type t)
		{
			for (; t != null && t != typeof(Component) && t != typeof(object); t = t.BaseType)
				foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
					yield return f;
		}

		// What Unity's serializer does for a new component: no serialized string, array, list or serializable class is null.
		internal static void FillSerialized(object target, int depth = 0)
		{
			if (depth > 8) return;
			foreach (FieldInfo f in Fields(target.GetType()))
			{
				if (f.IsInitOnly || f.IsNotSerialized || f.IsLiteral || (!f.IsPublic && f.GetCustomAttribute<SerializeField>() == null) || f.GetValue(target) != null) continue;
				Type t = f.FieldType;
				if (t == typeof(string)) f.SetValue(target, "");
				else if (t.IsArray) f.SetValue(target, Array.CreateInstance(t.GetElementType(), 0));
				else if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>)) f.SetValue(target, Activator.CreateInstance(t));
				else if (t.IsClass && !t.IsGenericType && t.IsSerializable && !typeof(Object).IsAssignableFrom(t) && !typeof(Delegate).IsAssignableFrom(t) && t.GetConstructor(Type.EmptyTypes) != null)
				{
					object made = Activator.CreateInstance(t);
					FillSerialized(made, depth + 1);
					f.SetValue(target, made);
				}
			}
		}

		internal static void CopyFields(object from, object to, Dictionary<object, object> map)
		{
			foreach (FieldInfo f in Fields(from.GetType()))
			{
				if (f.IsInitOnly || f.IsNotSerialized || f.FieldType.IsSubclassOf(typeof(Delegate))) continue;
				f.SetValue(to, CopyValue(f.GetValue(from), map));
			}
		}

		static object CopyValue(object value, Dictionary<object, object> map)
		{
			if (value == null) return null;
			object mapped;
			if (map.TryGetValue(value, out mapped)) return mapped;
			Type t = value.GetType();
			if (value is Object || t.IsPrimitive || t.IsEnum || value is string || t.IsValueType) return value;
			if (t.IsArray)
			{
				Array a = (Array)value;
				Array made = Array.CreateInstance(t.GetElementType(), a.Length);
				for (int i = 0; i < a.Length; i++) made.SetValue(CopyValue(a.GetValue(i), map), i);
				return made;
			}
			if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>))
			{
				IList made = (IList)Activator.CreateInstance(t);
				foreach (object o in (IList)value) made.Add(CopyValue(o, map));
				return made;
			}
			if (t.IsSerializable && t.GetConstructor(Type.EmptyTypes) != null)
			{
				object made = Activator.CreateInstance(t);
				map[value] = made;
				CopyFields(value, made, map);
				return made;
			}
			return value;
		}

		internal static void Wake(GameObject go)
		{
			foreach (Transform t in go.transform.children.ToArray()) Wake(t.gameObject);
			Host.objects.Add(go);
			if (go.active && !Host.building) go.Activate();
		}
	}

	public sealed class GameObject : Object
	{
		internal List<Component> components = new List<Component>();
		internal bool selfActive = true;
		internal bool woken;
		internal bool keep;
		public string tag = "Untagged";
		public int layer;
		public Transform transform { get; private set; }

		public GameObject(string name) : this(name, true) { }
		internal GameObject(string name, bool register)
		{
			this.name = name;
			transform = new Transform();
			transform.gameObject = this;
			components.Add(transform);
			if (register) Host.objects.Add(this);
			woken = register && !Host.building;
		}

		public bool active
		{
			get { return selfActive && !destroyed; }
			set
			{
				if (selfActive == value) return;
				selfActive = value;
				if (Host.building || !Host.objects.Contains(this)) return;
				if (value) Activate(); else Deactivate();
			}
		}
		public void SetActive(bool value) { active = value; }
		public void SetActiveRecursively(bool state)
		{
			foreach (Transform t in transform.children.ToArray()) t.gameObject.SetActiveRecursively(state);
			active = state;
		}

		internal void Activate()
		{
			woken = true;
			foreach (Component c in components.ToArray()) c.Wake();
			foreach (Component c in components.ToArray()) { Behaviour b = c as Behaviour; if (b != null && b.enabled && !c.destroyed) b.Send("OnEnable"); }
		}
		void Deactivate()
		{

			foreach (Component c in components.ToArray())
			{
				MonoBehaviour m = c as MonoBehaviour;
				if (m != null) { m.StopAllCoroutines(); if (m.enabled && m.awoken) m.Send("OnDisable"); }
			}
		}

		public Component AddComponent(Type type)
		{
			// Components named by RequireComponent are not added here, because that attribute
			// keeps no type. Unity adds them along with the new component.
			Component c = (Component)Activator.CreateInstance(type, true);
			c.gameObject = this;
			if (c is MonoBehaviour) Cloner.FillSerialized(c);
			components.Add(c);
			if (active && woken && !Host.building && Host.objects.Contains(this))
			{
				c.Wake();
				Behaviour b = c as Behaviour;
				if (b != null && b.enabled && !c.destroyed) b.Send("OnEnable");
			}
			return c;
		}
		public T AddComponent<T>() where T : Component { return (T)AddComponent(typeof(T)); }
		public Component GetComponent(Type type) { return components.FirstOrDefault(c => type.IsInstanceOfType(c) && !c.destroyed); }
		public T GetComponent<T>() where T : class { return GetComponent(typeof(T)) as T; }
		public Component[] GetComponents(Type type) { return (Component[])Typed(type, components.Where(c => type.IsInstanceOfType(c) && !c.destroyed).ToList()); }
		public T[] GetComponents<T>() where T : class { return GetComponents(typeof(T)).Cast<T>().ToArray(); }
		public T GetComponentInChildren<T>() where T : class { return GetComponentsInChildren(typeof(T)).FirstOrDefault() as T; }
		public Component[] GetComponentsInChildren(Type type) { return GetComponentsInChildren(type, false); }
		public Component[] GetComponentsInChildren(Type type, bool includeInactive)
		{
			List<Component> found = new List<Component>();
			Collect(type, includeInactive, found);
			return (Component[])Typed(type, found);
		}
		public T[] GetComponentsInChildren<T>() where T : class { return GetComponentsInChildren(typeof(T)).Cast<T>().ToArray(); }
		public T[] GetComponentsInChildren<T>(bool includeInactive) where T : class { return GetComponentsInChildren(typeof(T), includeInactive).Cast<T>().ToArray(); }
		void Collect(Type type, bool includeInactive, List<Component> found)
		{
			if (destroyed) return;
			if (active || includeInactive) found.AddRange(GetComponents(type));
			foreach (Transform t in transform.children) t.gameObject.Collect(type, includeInactive, found);
		}

		public void SendMessage(string method) { SendMessage(method, null); }
		/// <summary>
		/// A method that no component defines is skipped in silence here. Unity instead logs an
		/// error unless SendMessageOptions.DontRequireReceiver is given.
		/// </summary>
		public void SendMessage(string method, object value) { foreach (Component c in components.ToArray()) { MonoBehaviour m = c as MonoBehaviour; if (m != null) m.Send(method, value); } }
		public void SendMessageUpwards(string method, object value) { for (Transform t = transform; t != null; t = t.parent) t.gameObject.SendMessage(method, value); }
		public void BroadcastMessage(string method) { foreach (Transform t in transform.children.ToArray()) t.gameObject.BroadcastMessage(method); SendMessage(method); }
		/// <summary>
		/// The options are ignored, since a missing receiver is never reported in this stub anyway.
		/// </summary>
		public void BroadcastMessage(string method, SendMessageOptions options) { BroadcastMessage(method); }

		public Collider collider { get { return GetComponent<Collider>(); } }
		public Renderer renderer { get { return GetComponent<Renderer>(); } }
		public Animation animation { get { return GetComponent<Animation>(); } }
		public AudioSource audio { get { return GetComponent<AudioSource>(); } }
		public Rigidbody rigidbody { get { return GetComponent<Rigidbody>(); } }
		public Camera camera { get { return GetComponent<Camera>(); } }

		public static GameObject Find(string path)
		{
			string[] parts = path.Trim('/').Split('/');
			foreach (GameObject go in Host.objects.ToArray())
			{
				if (!go.active || go.destroyed || go.name != parts[0] || (path.StartsWith("/") && go.transform.parent != null)) continue;
				Transform found = parts.Length == 1 ? go.transform : go.transform.Find(string.Join("/", parts, 1, parts.Length - 1));
				if (found != null && found.gameObject.active) return found.gameObject;
			}
			return null;
		}
		public static GameObject FindGameObjectWithTag(string tag) { return FindGameObjectsWithTag(tag).FirstOrDefault(); }
		/// <summary>
		/// A tag that is not defined gives an empty array in this stub, unlike Unity, which throws.
		/// </summary>
		public static GameObject[] FindGameObjectsWithTag(string tag) { return Host.objects.Where(g => g.active && g.tag == tag).ToArray(); }
	}

	public class Component : Object
	{
		GameObject owner;
		internal bool awoken;
		public GameObject gameObject { get { return owner; } internal set { owner = value; } }
		public override string name { get { return owner.name; } set { owner.name = value; } }
		public Transform transform { get { return owner.transform; } }
		public string tag { get { return owner.tag; } set { owner.tag = value; } }
		public Collider collider { get { return owner.collider; } }
		public Renderer renderer { get { return owner.renderer; } }
		public Animation animation { get { return owner.animation; } }
		public AudioSource audio { get { return owner.audio; } }
		public Rigidbody rigidbody { get { return owner.rigidbody; } }
		public Camera camera { get { return owner.camera; } }
		public Component GetComponent(Type type) { return owner.GetComponent(type); }
		public T GetComponent<T>() where T : class { return owner.GetComponent<T>(); }
		public T[] GetComponents<T>() where T : class { return owner.GetComponents<T>(); }
		public T GetComponentInChildren<T>() where T : class { return owner.GetComponentInChildren<T>(); }
		public Component[] GetComponentsInChildren(Type type) { return owner.GetComponentsInChildren(type); }
		public T[] GetComponentsInChildren<T>() where T : class { return owner.GetComponentsInChildren<T>(); }
		public T[] GetComponentsInChildren<T>(bool includeInactive) where T : class { return owner.GetComponentsInChildren<T>(includeInactive); }

		internal virtual void Tick() { }
		internal virtual void Wake()
		{
			if (awoken) return;
			awoken = true;
			if (this is MonoBehaviour) ((MonoBehaviour)this).Send("Awake");
		}
	}

	public class Behaviour : Component
	{
		bool isEnabled = true;
		public bool enabled
		{
			get { return isEnabled; }
			set
			{
				if (isEnabled == value) return;
				isEnabled = value;
				if (gameObject != null && gameObject.active && awoken) Send(value ? "OnEnable" : "OnDisable");
			}
		}
		internal virtual object Send(string method, object arg = null) { return null; }
	}

	public class MonoBehaviour : Behaviour
	{
		internal bool started;
		static readonly Dictionary<Type, Dictionary<string, MethodInfo>> methods = new Dictionary<Type, Dictionary<string, MethodInfo>>();

		internal static MethodInfo FindMethod(Type type, string name)
		{
			Dictionary<string, MethodInfo> known;
			if (!methods.TryGetValue(type, out known)) methods[type] = known = new Dictionary<string, MethodInfo>();
			MethodInfo m;
			if (known.TryGetValue(name, out m)) return m;
			for (Type t = type; t != null && m == null && t != typeof(MonoBehaviour); t = t.BaseType)
				m = t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
					.Where(x => x.Name == name && x.GetParameters().Length <= 1).OrderBy(x => x.GetParameters().Length).FirstOrDefault();
			return known[name] = m;
		}

		internal override object Send(string method, object arg = null)
		{
			MethodInfo m = FindMethod(GetType(), method);
			if (m == null || destroyed) return null;
			if (m.GetParameters().Length == 1 && arg == null && m.GetParameters()[0].ParameterType.IsValueType) return null;
			object result;
			try
			{
				result = m.Invoke(this, m.GetParameters().Length == 1 ? new object[] { arg } : null);
			}
			catch (TargetInvocationException e)
			{
				Host.Report(e.InnerException);
				return null;
			}
			if (result is IEnumerator) return StartCoroutine((IEnumerator)result);
			return result;
		}

		public Coroutine StartCoroutine(IEnumerator routine) { return StartCoroutine(routine, null); }
		public Coroutine StartCoroutine(string methodName) { return StartCoroutine(methodName, null); }
		public Coroutine StartCoroutine(string methodName, object value)
		{
			MethodInfo m = FindMethod(GetType(), methodName);
			if (m == null) { Debug.LogError("Coroutine '" + methodName + "' couldn't be started!"); return null; }
			return StartCoroutine((IEnumerator)m.Invoke(this, m.GetParameters().Length == 1 ? new object[] { value } : null), methodName);
		}
		Coroutine StartCoroutine(IEnumerator routine, string methodName)
		{
			Coroutine c = new Coroutine(this, routine, methodName);
			Host.coroutines.Add(c);
			c.Advance();
			return c;
		}
		public void StopCoroutine(string methodName) { foreach (Coroutine c in Host.coroutines) if (c.owner == this && c.methodName == methodName) c.done = true; }
		public void StopAllCoroutines() { foreach (Coroutine c in Host.coroutines) if (c.owner == this) c.done = true; }

		public void Invoke(string methodName, float time) { Host.invokes.Add(new Host.Invocation { owner = this, method = methodName, due = Time.time + time }); }
		public void CancelInvoke() { Host.invokes.RemoveAll(i => i.owner == this); }
		public void CancelInvoke(string methodName) { Host.invokes.RemoveAll(i => i.owner == this && i.method == methodName); }
		public static void print(object message) { Debug.Log(message); }
	}

	public enum SendMessageOptions { DontRequireReceiver }

	public class YieldInstruction { }

	public sealed class WaitForSeconds : YieldInstruction
	{
		internal float seconds;
		public WaitForSeconds(float seconds) { this.seconds = seconds; }
	}


	public sealed class Coroutine : YieldInstruction
	{
		internal MonoBehaviour owner;
		internal IEnumerator routine;
		internal string methodName;
		internal bool done;
		internal int resumeFrame;
		internal float resumeTime;
		internal Coroutine waitingFor;
		internal Coroutine(MonoBehaviour owner, IEnumerator routine, string methodName) { this.owner = owner; this.routine = routine; this.methodName = methodName; }

		internal bool Due { get { return !done && Time.frameCount >= resumeFrame && Time.time >= resumeTime && (waitingFor == null || waitingFor.done); } }

		internal void Advance()
		{
			bool more;
			try { more = routine.MoveNext(); }
			catch (Exception e) { done = true; Host.Report(e); return; }
			if (!more) { done = true; return; }
			object y = routine.Current;
			waitingFor = null;
			resumeFrame = Time.frameCount + 1;
			resumeTime = 0;
			if (y is WaitForSeconds) resumeTime = Time.time + ((WaitForSeconds)y).seconds;
			else if (y is Coroutine) waitingFor = (Coroutine)y;
			else if (y is IEnumerator) waitingFor = owner.StartCoroutine((IEnumerator)y);
			if (waitingFor != null && waitingFor.done) { waitingFor = null; resumeFrame = Time.frameCount; Advance(); }
		}
	}

	[AttributeUsage(AttributeTargets.Field)] public sealed class HideInInspector : Attribute { }
	[AttributeUsage(AttributeTargets.Field)] public sealed class SerializeField : Attribute { }
	[AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
	public sealed class RequireComponent : Attribute { public RequireComponent(Type type) { } }
}
