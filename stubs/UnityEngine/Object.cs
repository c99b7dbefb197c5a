// Stand-in for Unity's object model: Object, GameObject, Component, Behaviour, MonoBehaviour (registry, messages, coroutines).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
	public class Object
	{
		string _name = string.Empty;
		internal bool destroyed;

		public string name
		{
			get { return this is Component c && c.gameObject != null ? c.gameObject.name : _name; }
			set { if (this is Component c && c.gameObject != null) c.gameObject.name = value; else _name = value; }
		}

		static bool IsNull(Object o) { return ReferenceEquals(o, null) || o.destroyed; }

		public static implicit operator bool(Object exists) { return !IsNull(exists); }
		public static bool operator ==(Object x, Object y)
		{
			bool xn = IsNull(x), yn = IsNull(y);
			if (xn || yn) return xn && yn;
			return ReferenceEquals(x, y);
		}
		public static bool operator !=(Object x, Object y) { return !(x == y); }
		public override bool Equals(object other) { return other is Object o ? this == o : other == null && IsNull(this); }
		public override int GetHashCode() { return System.Runtime.CompilerServices.RuntimeHelpers.GetHashCode(this); }
		public override string ToString() { return name + " (" + GetType().Name + ")"; }

		public static Object Instantiate(Object original)
		{
			if (original is GameObject go) return go.Clone();
			if (original is Component c) return c.gameObject.Clone().GetComponent(c.GetType());
			// Any other Object type throws here, unlike Unity, which also clones other objects
			// such as ScriptableObjects.
			throw new ArgumentException("the stand-in instantiates GameObjects and Components only");
		}

		public static Object Instantiate(Object original, Vector3 position, Quaternion rotation)
		{
			Object clone = Instantiate(original);
			Transform t = clone is GameObject g ? g.transform : ((Component)clone).transform;
			t.position = position;
			t.rotation = rotation;
			return clone;
		}

		public static void Destroy(Object obj)
		{
			if (!IsNull(obj)) Host.pendingDestroy.Add(obj);
		}

		public static void DestroyImmediate(Object obj)
		{
			// No OnDisable or OnDestroy message is sent here, unlike Unity, where DestroyImmediate
			// calls them on the destroyed behaviours.
			if (obj is GameObject go) go.DestroyNow();
			else if (obj is Component c) c.DestroyNow();
			else if (!ReferenceEquals(obj, null)) obj.destroyed = true;
		}
	}

	public class ScriptableObject : Object { }

	public class TrackedReference
	{
		public static implicit operator bool(TrackedReference exists) { return !ReferenceEquals(exists, null); }
	}

	public enum SendMessageOptions { RequireReceiver, DontRequireReceiver }

	public class GameObject : Object
	{
		internal readonly List<Component> components = new List<Component>();
		internal bool activeSelf = true;
		internal bool isAsset;
		internal string tag = "Untagged";
		public int layer { get; set; }

		public GameObject() : this("New Game Object") { }

		public GameObject(string name)
		{
			this.name = name;
			isAsset = Host.buildingAsset;
			AddComponentInternal(typeof(Transform));
			if (!isAsset) Host.objects.Add(this);
		}

		public Transform transform { get { return (Transform)components[0]; } }

		internal bool activeInHierarchy
		{
			get { return activeSelf && !destroyed && (transform.parent == null || transform.parent.gameObject.activeInHierarchy); }
		}

		public bool active
		{
			get { return activeInHierarchy; }
			set { SetActive(value); }
		}

		public void SetActive(bool value)
		{
			if (activeSelf == value) return;
			activeSelf = value;
			// Activating only wakes components not yet awoken, and no OnEnable or OnDisable
			// message is sent either way, unlike Unity.
			if (value) AwakeAll();
		}

		public void SetActiveRecursively(bool state)
		{
			activeSelf = state;
			foreach (Transform child in transform.children.ToArray())
				child.gameObject.SetActiveRecursively(state);
			if (state) AwakeAll();
		}

		internal void AwakeAll()
		{
			if (!activeInHierarchy || isAsset || Host.loadingScene) return;
			foreach (Component c in components.ToArray())
				c.AwakeOnce();
			foreach (Transform child in transform.children.ToArray())
				child.gameObject.AwakeAll();
		}

		public static GameObject Find(string name)
		{
			foreach (GameObject go in Host.objects)
				if (!go.destroyed && go.name == name && go.activeInHierarchy) return go;
			return null;
		}

		public T AddComponent<T>() where T : Component { return (T)AddComponent(typeof(T)); }

		public Component AddComponent(Type componentType)
		{
			Component c = AddComponentInternal(componentType);
			// Only the requested component is woken here. Components it pulled in through
			// RequireComponent wait for a later AwakeAll, whereas Unity wakes them along with it.
			if (activeInHierarchy && !isAsset && !Host.loadingScene) c.AwakeOnce();
			return c;
		}

		internal Component AddComponentInternal(Type componentType)
		{
			Component c = (Component)Activator.CreateInstance(componentType, true);
			c.gameObject = this;
			components.Add(c);
			foreach (RequireComponent rc in componentType.GetCustomAttributes(typeof(RequireComponent), true))
				if (GetComponent(rc.type) == null) AddComponentInternal(rc.type);
			return c;
		}

		public T GetComponent<T>() where T : Component { return (T)GetComponent(typeof(T)); }

		public Component GetComponent(Type type)
		{
			foreach (Component c in components)
				if (!c.destroyed && type.IsInstanceOfType(c)) return c;
			return null;
		}

		public Component GetComponent(string type)
		{
			foreach (Component c in components)
				if (!c.destroyed && c.GetType().Name == type) return c;
			return null;
		}

		internal void CollectInChildren<T>(List<T> list, bool includeInactive)
		{
			if (!includeInactive && !activeInHierarchy) return;
			foreach (Component c in components)
				if (!c.destroyed && c is T t) list.Add(t);
			foreach (Transform child in transform.children)
				child.gameObject.CollectInChildren(list, includeInactive);
		}

		public T[] GetComponentsInChildren<T>() where T : Component
		{
			List<T> list = new List<T>();
			CollectInChildren(list, false);
			return list.ToArray();
		}

		public Renderer renderer { get { return GetComponent<Renderer>(); } }
		public Camera camera { get { return GetComponent<Camera>(); } }
		public Rigidbody rigidbody { get { return GetComponent<Rigidbody>(); } }
		public ParticleSystem particleSystem { get { return GetComponent<ParticleSystem>(); } }
		public GUIText guiText { get { return GetComponent<GUIText>(); } }

		public void SendMessage(string methodName) { SendMessage(methodName, null, SendMessageOptions.RequireReceiver, false); }
		public void SendMessage(string methodName, SendMessageOptions options) { SendMessage(methodName, null, options, false); }
		public void SendMessage(string methodName, object value) { SendMessage(methodName, value, SendMessageOptions.RequireReceiver, true); }

		void SendMessage(string methodName, object value, SendMessageOptions options, bool hasValue)
		{
			bool received = false;
			// Receivers are called even on an inactive GameObject, unlike Unity, which sends no
			// messages to inactive objects.
			foreach (Component c in components.ToArray())
			{
				if (!(c is MonoBehaviour) || c.destroyed) continue;
				received |= Messages.Has(c.GetType(), methodName);
				MethodInfo m = Messages.Find(c.GetType(), methodName, hasValue ? value : null, hasValue);
				if (m == null) continue;
				try { m.Invoke(c, m.GetParameters().Length == 0 ? null : new[] { value }); }
				catch (TargetInvocationException e) { Debug.LogException(e.InnerException); }
			}
			if (!received && options == SendMessageOptions.RequireReceiver)
				Debug.LogError("SendMessage " + methodName + " has no receiver!");
		}

		internal GameObject Clone()
		{
			Dictionary<object, object> map = new Dictionary<object, object>();
			GameObject clone = CloneHierarchy(map, null);
			foreach (KeyValuePair<object, object> pair in map)
				if (pair.Key is Component src && !(src is Transform))
					Messages.CopyFields(src, (Component)pair.Value, map);
			clone.name = name + "(Clone)";
			clone.AwakeAll();
			return clone;
		}

		GameObject CloneHierarchy(Dictionary<object, object> map, Transform parent)
		{
			bool was = Host.buildingAsset;
			Host.buildingAsset = false;
			GameObject go = new GameObject(name);
			Host.buildingAsset = was;
			go.activeSelf = activeSelf;
			go.layer = layer;
			go.tag = tag;
			map[this] = go;
			Transform t = go.transform;
			t.localPositionRaw = transform.localPositionRaw;
			t.localRotationRaw = transform.localRotationRaw;
			t.localScaleRaw = transform.localScaleRaw;
			if (parent != null) t.SetParentKeepLocal(parent);
			map[transform] = t;
			foreach (Component c in components)
				if (!(c is Transform) && !c.destroyed) map[c] = go.AddComponentInternal(c.GetType());
			foreach (Transform child in transform.children)
				child.gameObject.CloneHierarchy(map, t);
			return go;
		}

		internal void DestroyNow()
		{
			if (destroyed) return;
			foreach (Transform child in transform.children.ToArray())
				child.gameObject.DestroyNow();
			foreach (Component c in components)
				c.destroyed = true;
			destroyed = true;
			if (transform.parent != null) transform.parent.children.Remove(transform);
			Host.objects.Remove(this);
		}
	}

	public class Component : Object
	{
		GameObject _gameObject;
		internal bool awoken;

		public GameObject gameObject { get { return _gameObject; } internal set { _gameObject = value; } }
		public Transform transform { get { return _gameObject.transform; } }
		public Renderer renderer { get { return _gameObject.renderer; } }
		public Camera camera { get { return _gameObject.camera; } }
		public Collider collider { get { return GetComponent<Collider>(); } }
		public Rigidbody rigidbody { get { return _gameObject.rigidbody; } }
		public ParticleSystem particleSystem { get { return _gameObject.particleSystem; } }
		public ParticleEmitter particleEmitter { get { return GetComponent<ParticleEmitter>(); } }

		public T GetComponent<T>() where T : Component { return _gameObject.GetComponent<T>(); }
		public Component GetComponent(string type) { return _gameObject.GetComponent(type); }
		public T[] GetComponentsInChildren<T>() where T : Component { return _gameObject.GetComponentsInChildren<T>(); }

		internal void AwakeOnce()
		{
			if (awoken || destroyed) return;
			awoken = true;
			if (this is MonoBehaviour mb)
			{
				Host.behaviours.Add(mb);
				// Messages.Call starts an Awake that returns IEnumerator as a coroutine, while
				// Unity does not run Awake as a coroutine.
				Messages.Call(this, "Awake");
			}
		}

		internal void DestroyNow()
		{
			if (this is Transform) { gameObject.DestroyNow(); return; }
			destroyed = true;
			gameObject.components.Remove(this);
		}
	}

	public class Behaviour : Component
	{
		/// <summary>
		/// This is a plain property here, so changing it sends no OnEnable or OnDisable, unlike
		/// Unity.
		/// </summary>
		public bool enabled { get; set; } = true;
	}

	public class MonoBehaviour : Behaviour
	{
		internal bool started;
		Dictionary<string, Action> handlers;

		// The behaviour's own message method as a delegate (null when it has none), looked up once.
		internal Action Handler(string message)
		{
			if (handlers == null) handlers = new Dictionary<string, Action>();
			if (!handlers.TryGetValue(message, out Action handler))
			{
				MethodInfo m = Messages.NoArgs(GetType(), message);
				handlers[message] = handler = m == null || m.ReturnType != typeof(void) ? null : (Action)Delegate.CreateDelegate(typeof(Action), this, m);
			}
			return handler;
		}

		public Coroutine StartCoroutine(IEnumerator routine)
		{
			Coroutine co = new Coroutine(this, routine);
			co.Step();
			// The coroutine starts even when the GameObject is inactive, whereas Unity refuses to
			// start it and logs an error.
			if (!co.done) Host.coroutines.Add(co);
			return co;
		}

		public static void print(object message) { Debug.Log(message); }

		internal bool isActiveAndEnabled { get { return enabled && !destroyed && gameObject.activeInHierarchy; } }
	}

	public class YieldInstruction { }

	public sealed class WaitForEndOfFrame : YieldInstruction { }

	public sealed class Coroutine : YieldInstruction
	{
		readonly MonoBehaviour owner;
		readonly Stack<IEnumerator> stack = new Stack<IEnumerator>();
		object waitingFor;
		int steppedFrame = -1;
		internal bool done;

		internal Coroutine(MonoBehaviour owner, IEnumerator routine)
		{
			this.owner = owner;
			stack.Push(routine);
		}

		internal bool atEndOfFrame { get { return waitingFor is WaitForEndOfFrame; } }

		internal bool Ready()
		{
			if (steppedFrame == Host.frameCount && !atEndOfFrame) return false;
			if (waitingFor is WWW www) return www.isDone;
			if (waitingFor is Coroutine co) return co.done;
			return true;
		}

		internal void Step()
		{
			steppedFrame = Host.frameCount;
			// Deactivating the owner's GameObject does not end the coroutine here, whereas Unity
			// stops the coroutines of a deactivated object.
			if (owner.destroyed || owner.gameObject.destroyed) { done = true; return; }
			while (stack.Count > 0)
			{
				IEnumerator top = stack.Peek();
				if (!top.MoveNext()) { stack.Pop(); continue; }
				waitingFor = top.Current;
				if (waitingFor is IEnumerator nested) { stack.Push(nested); continue; }
				return;
			}
			done = true;
		}
	}

	static class Messages
	{
		const BindingFlags All = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic;
		static readonly Dictionary<(Type, string), MethodInfo> noArgs = new Dictionary<(Type, string), MethodInfo>();

		static MethodInfo Lookup(Type type, string name, Func<MethodInfo, bool> match)
		{
			for (Type t = type; t != null && t != typeof(MonoBehaviour); t = t.BaseType)
				foreach (MethodInfo m in t.GetMethods(All | BindingFlags.DeclaredOnly))
					if (m.Name == name && match(m)) return m;
			return null;
		}

		internal static bool Has(Type type, string name) { return Lookup(type, name, m => m.GetParameters().Length <= 1) != null; }

		internal static MethodInfo NoArgs(Type type, string name)
		{
			if (!noArgs.TryGetValue((type, name), out MethodInfo m))
				noArgs[(type, name)] = m = Lookup(type, name, x => x.GetParameters().Length == 0);
			return m;
		}

		// Unity's binding: a receiver with one parameter takes the value when the value's type is that parameter's type
		// (or derives from it); a receiver without parameters takes any call.
		internal static MethodInfo Find(Type type, string name, object value, bool hasValue)
		{
			MethodInfo one = Lookup(type, name, m =>
			{
				ParameterInfo[] p = m.GetParameters();
				if (p.Length != 1) return false;
				if (value == null) return !p[0].ParameterType.IsValueType;
				return p[0].ParameterType.IsInstanceOfType(value);
			});
			if (one != null) return one;
			MethodInfo none = NoArgs(type, name);
			if (none != null) return none;
			if (hasValue && Lookup(type, name, m => m.GetParameters().Length == 1) != null)
				Debug.LogError("Failed to call function " + name + " of class " + type.Name + "\nCalling function " + name + " with the wrong parameter type " + (value == null ? "null" : value.GetType().Name));
			return null;
		}

		internal static object Call(object target, string name)
		{
			MethodInfo m = NoArgs(target.GetType(), name);
			if (m == null) return null;
			try
			{
				object result = m.Invoke(target, null);
				if (result is IEnumerator routine && target is MonoBehaviour mb) mb.StartCoroutine(routine);
				return result;
			}
			catch (TargetInvocationException e)
			{
				Debug.LogException(e.InnerException);
				return null;
			}
		}

		// a clone gets the serialized values (public and [SerializeField] fields); references into the cloned hierarchy point at the clones
		static object Remap(object v, Dictionary<object, object> map)
		{
			if (v == null) return null;
			if (map.TryGetValue(v, out object mapped)) return mapped;
			if (v is Array a && !(v is byte[]))
			{
				Array copy = (Array)a.Clone();
				for (int i = 0; i < copy.Length; i++) copy.SetValue(Remap(copy.GetValue(i), map), i);
				return copy;
			}
			if (v is IList list && v.GetType().IsGenericType)
			{
				IList copy = (IList)Activator.CreateInstance(v.GetType());
				foreach (object item in list) copy.Add(Remap(item, map));
				return copy;
			}
			// Other references, such as instances of plain serializable classes, are shared with
			// the source, whereas Unity's Instantiate gives the clone its own copies.
			return v;
		}

		internal static void CopyFields(object src, object dst, Dictionary<object, object> map)
		{
			for (Type t = src.GetType(); t != null && t != typeof(MonoBehaviour) && t != typeof(Behaviour) && t != typeof(Component); t = t.BaseType)
			{
				foreach (FieldInfo f in t.GetFields(All | BindingFlags.DeclaredOnly))
				{
					if (f.IsInitOnly || f.IsLiteral || f.IsDefined(typeof(NonSerializedAttribute), false)) continue;
					if (!f.IsPublic && !f.IsDefined(typeof(SerializeField), false)) continue;
					f.SetValue(dst, Remap(f.GetValue(src), map));
				}
			}
			if (src is Behaviour b) ((Behaviour)dst).enabled = b.enabled;
		}
	}

	[AttributeUsage(AttributeTargets.Class)]
	public sealed class AddComponentMenu : Attribute { public AddComponentMenu(string menuName) { } }
	[AttributeUsage(AttributeTargets.Method)]
	public sealed class ContextMenu : Attribute { public ContextMenu(string itemName) { } }
	[AttributeUsage(AttributeTargets.Field)]
	public sealed class HideInInspector : Attribute { }
	[AttributeUsage(AttributeTargets.Field)]
	public sealed class SerializeField : Attribute { }
	[AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
	public sealed class RequireComponent : Attribute
	{
		internal readonly Type type;
		public RequireComponent(Type requiredComponent) { type = requiredComponent; }
	}
}
