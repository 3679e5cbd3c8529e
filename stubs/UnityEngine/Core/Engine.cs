// Stand-in for the engine's player loop: scenes from registered builders, messages by reflection, frames, coroutines, timers, destroy.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine {
	public static partial class Engine {
		static readonly Dictionary<string, Action> builders = new Dictionary<string, Action>();
		internal static readonly List<GameObject> roots = new List<GameObject>();
		internal static readonly List<Component> live = new List<Component>();
		internal static readonly List<Coroutine> routines = new List<Coroutine>();
		internal static readonly List<(float at, MonoBehaviour owner, string method)> timers = new List<(float, MonoBehaviour, string)>();
		internal static readonly List<Object> doomed = new List<Object>();
		static readonly List<(string scene, AsyncOperation op)> loads = new List<(string, AsyncOperation)>();
		static readonly Dictionary<(Type, string, int), MethodInfo> methods = new Dictionary<(Type, string, int), MethodInfo>();
		internal static int hold, frame;

		public static IEnumerable<GameObject> Roots => roots.Where(g => !g.ddol).Concat(roots.Where(g => g.ddol)).ToArray();

		public static void RegisterScene(string name, Action build) => builders[name] = build;

		public static void Boot(string firstScene) {
			var hooks = Hooks();
			foreach (var (m, t) in hooks) if (t == RuntimeInitializeLoadType.BeforeSceneLoad) Call(m);
			Load(firstScene);
			foreach (var (m, t) in hooks) if (t != RuntimeInitializeLoadType.BeforeSceneLoad) Call(m);
		}

		static void Call(MethodInfo m) {
			try { m.Invoke(null, null); } catch (TargetInvocationException e) { Debug.LogException(e.InnerException); }
		}

		static List<(MethodInfo, RuntimeInitializeLoadType)> Hooks() {
			var engineAssembly = typeof(Engine).Assembly.GetName().Name;
			foreach (var a in AppDomain.CurrentDomain.GetAssemblies().ToArray())
				if (!a.IsDynamic) foreach (var r in a.GetReferencedAssemblies()) if (!r.Name.StartsWith("System") && !r.Name.StartsWith("Microsoft")) try { Assembly.Load(r); } catch { }
			var l = new List<(MethodInfo, RuntimeInitializeLoadType)>();
			foreach (var a in AppDomain.CurrentDomain.GetAssemblies())
				if (!a.IsDynamic && a.GetReferencedAssemblies().Any(r => r.Name == engineAssembly))
					foreach (var t in Types(a))
						foreach (var m in t.GetMethods(BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
							if (m.GetCustomAttribute<RuntimeInitializeOnLoadMethodAttribute>() is RuntimeInitializeOnLoadMethodAttribute at) l.Add((m, at.loadType));
			return l;
		}

		static IEnumerable<Type> Types(Assembly a) {
			try { return a.GetTypes(); } catch (ReflectionTypeLoadException e) { return e.Types.Where(t => t != null); }
		}

		internal static void Load(string scene) {
			foreach (var g in roots.Where(g => !g.ddol).ToArray()) DestroyNow(g);
			if (!builders.TryGetValue(scene, out var build)) { Debug.LogError("Scene '" + scene + "' couldn't be loaded"); return; }
			var before = new HashSet<GameObject>(roots);
			hold++;
			try { build(); } finally { hold--; }
			foreach (var g in roots.Where(g => !before.Contains(g)).ToArray()) Wake(g);
		}

		internal static AsyncOperation LoadAsync(string scene) { var op = new AsyncOperation(); loads.Add((scene, op)); return op; }

		public static void Frame(float dt) {
			frame++;
			Time.Advance(dt);
			Input.NextFrame();
			foreach (var (scene, op) in loads.ToArray()) { loads.RemoveAt(0); Load(scene); op.isDone = true; }
			for (bool any = true; any;) {
				any = false;
				foreach (var c in live.ToArray())
					if (!c.m_Started && c.m_Awoken && c.m_Live) {
						c.m_Started = any = true;
						if (Send(c, "Start") is IEnumerator e && c is MonoBehaviour mb) mb.StartCoroutine(e);
					}
			}
			foreach (var c in live.ToArray()) if (c.m_Started && c.m_Live) Send(c, "Update");
			foreach (var r in routines.ToArray()) if (!r.done && r.frame != frame && r.Ready) r.Step();
			foreach (var t in timers.ToArray()) if (Time.time + 1e-5f >= t.at && timers.Remove(t) && t.owner) Send(t.owner, t.method);
			foreach (var c in live.ToArray()) if (c.m_Started && c.m_Live) Send(c, "LateUpdate");
			while (doomed.Count > 0) { var d = doomed.ToArray(); doomed.Clear(); foreach (var o in d) DestroyNow(o); }
			live.RemoveAll(c => c.m_Destroyed);
			routines.RemoveAll(r => r.done);
		}

		public static void Run(float seconds, float step = 1 / 30f) {
			for (float t = 0; t < seconds - 1e-5f; t += step) Frame(Math.Min(step, seconds - t));
		}

		public static void Pause(bool paused) {
			foreach (var c in live.ToArray()) if (c.m_Awoken && c.m_Go != null && !c.m_Destroyed && c.m_Go.activeInHierarchy) Send(c, "OnApplicationPause", paused);
		}

		public static void Reset() {
			foreach (var g in roots.ToArray()) DestroyNow(g);
			roots.Clear(); live.Clear(); routines.Clear(); timers.Clear(); doomed.Clear(); loads.Clear();
			hold = 0; frame = 0;
			Time.Clear(); Input.Clear(); PlayerPrefs.Forget(); iOS.NotificationServices.Forget(); Heyzap.HZIncentivizedAd.Forget();
		}

		internal static MethodInfo Find(Type type, string name, int argc) {
			if (methods.TryGetValue((type, name, argc), out var m)) return m;
			for (var t = type; m == null && t != null && t != typeof(Object); t = t.BaseType)
				m = t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
					.FirstOrDefault(x => x.Name == name && x.GetParameters().Length == argc && !x.IsAbstract);
			return methods[(type, name, argc)] = m;
		}

		/// <summary>Calls a message method on a component if it declares one; an exception is logged, as the engine does.</summary>
		internal static object Send(Component c, string name, params object[] args) {
			var m = Find(c.GetType(), name, args.Length);
			if (m == null) return null;
			try { return m.Invoke(c, args.Length == 0 ? null : args); }
			catch (TargetInvocationException e) { Debug.LogException(e.InnerException); return null; }
		}

		/// <summary>Awake (first time) and OnEnable for the components of an object that is now active, then its children.</summary>
		internal static void Wake(GameObject g) {
			if (hold > 0 || !g.activeInHierarchy) return;
			foreach (var c in g.comps.ToArray()) {
				if (!g.activeInHierarchy) return;
				if (c.m_Destroyed) continue;
				if (!c.m_Awoken) { c.m_Awoken = true; Send(c, "Awake"); }
				if (c.m_On && !c.m_EnabledSent && !c.m_Destroyed && g.activeInHierarchy) { c.m_EnabledSent = true; Send(c, "OnEnable"); }
			}
			foreach (var ch in g.transform.children.ToArray()) Wake(ch.gameObject);
		}

		/// <summary>OnDisable and coroutine stop for the components of an object that is no longer active, then its children.</summary>
		internal static void Sleep(GameObject g) {
			foreach (var c in g.comps.ToArray()) {
				if (c.m_EnabledSent) { c.m_EnabledSent = false; Send(c, "OnDisable"); }
				if (c is MonoBehaviour mb) StopAll(mb);
			}
			foreach (var ch in g.transform.children.ToArray()) Sleep(ch.gameObject);
		}

		internal static Coroutine StartRoutine(MonoBehaviour owner, IEnumerator routine, string method) {
			if (routine == null) return null;
			if (!owner.gameObject.activeInHierarchy) {
				Debug.LogErrorFormat("Coroutine couldn't be started because the game object '{0}' is inactive!", owner.name);
				return null;
			}
			var r = new Coroutine { owner = owner, routine = routine, method = method };
			routines.Add(r);
			r.Step();
			return r;
		}

		internal static void StopAll(MonoBehaviour mb) { foreach (var r in routines) if (r.owner == (object)mb) r.Stop(); }

		internal static void DestroyNow(Object o) {
			if (o is null || o.m_Destroyed) return;
			if (o is GameObject g) {
				if (g.activeInHierarchy) Sleep(g);
				Kill(g);
				var p = g.transform.parent;
				if (p != null) p.children.Remove(g.transform); else roots.Remove(g);
			} else if (o is Component c) {
				if (c is Transform) { DestroyNow(c.gameObject); return; }
				if (c.m_EnabledSent) { c.m_EnabledSent = false; Send(c, "OnDisable"); }
				if (c.m_Awoken) Send(c, "OnDestroy");
				if (c is MonoBehaviour mb) StopAll(mb);
				c.gameObject.comps.Remove(c);
				c.m_Destroyed = true;
			} else o.m_Destroyed = true;
		}

		static void Kill(GameObject g) {
			foreach (var ch in g.transform.children.ToArray()) Kill(ch.gameObject);
			foreach (var c in g.comps.ToArray()) {
				if (c.m_Awoken) Send(c, "OnDestroy");
				if (c is MonoBehaviour mb) StopAll(mb);
				c.m_Destroyed = true;
			}
			g.m_Destroyed = true;
		}
	}
}
