// Stand-in for UnityEngine.GameObject, Component, Behaviour and MonoBehaviour: components on a tree, messages sent by Engine.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine {
	public sealed class GameObject : Object {
		[ThreadStatic] internal static GameObject adding;
		internal readonly List<Component> comps = new List<Component>();
		internal bool ddol, self = true;
		Transform tr;

		public GameObject() : this("New Game Object") { }
		public GameObject(string name, params Type[] components) {
			this.name = name;
			tr = (Transform)Make(typeof(Transform));
			Engine.roots.Add(this);
			foreach (var t in components) AddComponent(t);
		}

		public Transform transform => tr;
		public GameObject gameObject => this;
		public bool activeSelf => self;
		public bool activeInHierarchy => self && !m_Destroyed && (tr.parent == null || tr.parent.gameObject.activeInHierarchy);

		public void SetActive(bool value) {
			if (value == self) return;
			bool was = activeInHierarchy; self = value;
			if (was) Engine.Sleep(this); else Engine.Wake(this);
		}

		Component Make(Type t) {
			var prev = adding; adding = this;
			try { var c = (Component)Activator.CreateInstance(t, true); c.m_Go = this; comps.Add(c); Engine.live.Add(c); return c; }
			finally { adding = prev; }
		}

		public T AddComponent<T>() where T : Component => (T)AddComponent(typeof(T));
		public Component AddComponent(Type t) => AddComponent(t, true);
		internal Component AddComponent(Type t, bool require) {
			if (typeof(Transform).IsAssignableFrom(t)) {
				if (t == typeof(RectTransform) && !(tr is RectTransform)) {
					var old = tr; tr = (Transform)Make(t); comps.Remove(tr); comps[0] = tr; old.m_Destroyed = true;
					tr.Adopt(old);
				}
				return tr;
			}
			// A component added for a RequireComponent is handed out by the first AddComponent of that type.
			var auto = comps.Find(c => c.m_Auto && c.GetType() == t);
			// Unity itself would add a second component of the type here; this stub hands back the
			// one that RequireComponent already added.
			if (auto != null) { auto.m_Auto = false; return auto; }
			if (require) foreach (RequireComponent r in t.GetCustomAttributes(typeof(RequireComponent), true))
				if (!r.m_Type0.IsAbstract && GetComponent(r.m_Type0) == null) AddComponent(r.m_Type0).m_Auto = true;
			var c = Make(t);
			Engine.Wake(this);
			return c;
		}

		public T GetComponent<T>() { foreach (var c in comps) if (c is T t && !c.m_Destroyed) return t; return default; }
		public Component GetComponent(Type t) { foreach (var c in comps) if (t.IsInstanceOfType(c) && !c.m_Destroyed) return c; return null; }
		public T[] GetComponents<T>() { var l = new List<T>(); foreach (var c in comps) if (c is T t && !c.m_Destroyed) l.Add(t); return l.ToArray(); }
		public T[] GetComponentsInChildren<T>(bool includeInactive = false) { var l = new List<T>(); Collect(l, includeInactive); return l.ToArray(); }
		void Collect<T>(List<T> l, bool all) {
			if (!all && !activeInHierarchy) return;
			foreach (var c in comps) if (c is T t && !c.m_Destroyed) l.Add(t);
			foreach (var ch in tr.children) ch.gameObject.Collect(l, all);
		}
		public T GetComponentInParent<T>(bool includeInactive = false) {
			for (var t = tr; t != null; t = t.parent) if (includeInactive || t.gameObject.activeInHierarchy) { var c = t.gameObject.GetComponent<T>(); if (c != null) return c; }
			return default;
		}
		public void GetComponentsInParent<T>(bool includeInactive, List<T> results) {
			results.Clear();
			for (var t = tr; t != null; t = t.parent) if (includeInactive || t.gameObject.activeInHierarchy) results.AddRange(t.gameObject.GetComponents<T>());
		}
	}

	public class Component : Object {
		internal GameObject m_Go;
		internal bool m_Awoken, m_EnabledSent, m_Started, m_Auto;
		protected Component() { m_Go = GameObject.adding; }
		public GameObject gameObject => m_Go;
		public Transform transform => m_Go?.transform;
		public override string name { get => m_Go?.name; set => m_Go.name = value; }
		internal virtual bool m_On => true;
		internal bool m_Live => !m_Destroyed && m_Go != null && m_On && m_Go.activeInHierarchy;

		public T GetComponent<T>() => m_Go.GetComponent<T>();
		public T[] GetComponents<T>() => m_Go.GetComponents<T>();
		public T[] GetComponentsInChildren<T>(bool includeInactive = false) => m_Go.GetComponentsInChildren<T>(includeInactive);
		public T GetComponentInParent<T>(bool includeInactive = false) => m_Go.GetComponentInParent<T>(includeInactive);
		public void GetComponentsInParent<T>(bool includeInactive, List<T> results) => m_Go.GetComponentsInParent(includeInactive, results);
	}

	public class Behaviour : Component {
		bool _enabled = true;
		internal override bool m_On => _enabled;
		public bool enabled {
			get => _enabled;
			set {
				if (_enabled == value) return;
				_enabled = value;
				if (value) { if (m_Awoken && !m_EnabledSent && m_Go.activeInHierarchy && !m_Destroyed) { m_EnabledSent = true; Engine.Send(this, "OnEnable"); } }
				else if (m_EnabledSent) { m_EnabledSent = false; Engine.Send(this, "OnDisable"); }
			}
		}
		public bool isActiveAndEnabled => m_Awoken && m_Live;
	}

	public class MonoBehaviour : Behaviour {
		public Coroutine StartCoroutine(IEnumerator routine) => Engine.StartRoutine(this, routine, null);
		public Coroutine StartCoroutine(string methodName) {
			var m = Engine.Find(GetType(), methodName, 0);
			if (m == null) { Debug.LogError("Coroutine '" + methodName + "' couldn't be started"); return null; }
			return Engine.StartRoutine(this, (IEnumerator)m.Invoke(this, null), methodName);
		}
		public void StopCoroutine(IEnumerator routine) { foreach (var r in Engine.routines) if (r.owner == this && r.routine == routine) r.Stop(); }
		public void StopCoroutine(string methodName) { foreach (var r in Engine.routines) if (r.owner == this && r.method == methodName) r.Stop(); }
		public void StopAllCoroutines() => Engine.StopAll(this);
		public void Invoke(string methodName, float time) => Engine.timers.Add((Time.time + time, this, methodName));
	}
}
