// Stand-in for UnityEngine.Object, ScriptableObject, the script attributes and small enums: plain .NET objects.
using System;
using System.Runtime.CompilerServices;

namespace UnityEngine {
	public class Object {
		internal bool m_Destroyed;
		string _name = "";
		public virtual string name { get => _name; set => _name = value; }

		public static bool operator ==(Object a, Object b) {
			bool an = a is null || a.m_Destroyed, bn = b is null || b.m_Destroyed;
			return an || bn ? an && bn : ReferenceEquals(a, b);
		}
		public static bool operator !=(Object a, Object b) => !(a == b);
		public static implicit operator bool(Object o) => !(o is null) && !o.m_Destroyed;
		/// <summary>
		/// Equals is plain reference identity here, so a destroyed object does not Equals null;
		/// Unity's Equals treats it as null, the way == does.
		/// </summary>
		public override bool Equals(object o) => ReferenceEquals(this, o);
		public override int GetHashCode() => RuntimeHelpers.GetHashCode(this);
		public override string ToString() => name + " (" + GetType().FullName + ")";

		public static void Destroy(Object o) { if (o) Engine.doomed.Add(o); }
		public static void DestroyImmediate(Object o) => Engine.DestroyNow(o);
		/// <summary>
		/// This marks the root of the tree even when given a child; Unity accepts only a root
		/// object or a component on one, and warns for a child.
		/// </summary>
		public static void DontDestroyOnLoad(Object o) {
			var g = o as GameObject ?? (o as Component)?.gameObject;
			if (g != null) { var r = g.transform; while (r.parent != null) r = r.parent; r.gameObject.ddol = true; }
		}
		public static T Instantiate<T>(T original) where T : Object => (T)Engine.Clone(original);
		internal Object Shallow() { var o = (Object)MemberwiseClone(); o.m_Destroyed = false; return o; }
	}

	public class ScriptableObject : Object {
		public static T CreateInstance<T>() where T : ScriptableObject => (T)CreateInstance(typeof(T));
		public static ScriptableObject CreateInstance(Type t) { var o = (ScriptableObject)Activator.CreateInstance(t, true); o.name = ""; return o; }
	}

	[AttributeUsage(AttributeTargets.Field)] public sealed class SerializeField : Attribute { }
	[AttributeUsage(AttributeTargets.Field)] public sealed class HideInInspector : Attribute { }
	[AttributeUsage(AttributeTargets.Class, AllowMultiple = true, Inherited = true)]
	public sealed class RequireComponent : Attribute {
		public Type m_Type0;
		public RequireComponent(Type t) { m_Type0 = t; }
	}
	[AttributeUsage(AttributeTargets.Field, Inherited = true)] public abstract class PropertyAttribute : Attribute { public int order { get; set; } }
	public class HeaderAttribute : PropertyAttribute { public readonly string header; public HeaderAttribute(string header) { this.header = header; } }
	public class TooltipAttribute : PropertyAttribute { public readonly string tooltip; public TooltipAttribute(string tooltip) { this.tooltip = tooltip; } }
	public class TextAreaAttribute : PropertyAttribute { }
	public class RangeAttribute : PropertyAttribute { public readonly float min, max; public RangeAttribute(float min, float max) { this.min = min; this.max = max; } }
	public sealed class SelectionBaseAttribute : Attribute { }
	[AttributeUsage(AttributeTargets.Class)]
	public sealed class CreateAssetMenuAttribute : Attribute { public string fileName { get; set; } public string menuName { get; set; } public int order { get; set; } }
	public enum RuntimeInitializeLoadType { AfterSceneLoad = 0, BeforeSceneLoad = 1 }
	[AttributeUsage(AttributeTargets.Method)]
	public sealed class RuntimeInitializeOnLoadMethodAttribute : Attribute {
		public RuntimeInitializeLoadType loadType { get; }
		public RuntimeInitializeOnLoadMethodAttribute() { loadType = RuntimeInitializeLoadType.AfterSceneLoad; }
		public RuntimeInitializeOnLoadMethodAttribute(RuntimeInitializeLoadType loadType) { this.loadType = loadType; }
	}
	public enum RuntimePlatform { OSXEditor = 0, OSXPlayer = 1, WindowsPlayer = 2, WindowsEditor = 7, IPhonePlayer = 8, Android = 11, LinuxPlayer = 13, LinuxEditor = 16, tvOS = 31 }
	public enum KeyCode {
		None = 0, Backspace = 8, Tab = 9, Return = 13, Escape = 27, Space = 32,
		A = 97, B, C, D, E, F, G, H, I, J, K, L, M, N, O, P, Q, R, S, T, U, V, W, X, Y, Z,
		UpArrow = 273, DownArrow, RightArrow, LeftArrow
	}
}

namespace UnityEngine.Scripting {
	[AttributeUsage(AttributeTargets.All)] public sealed class PreserveAttribute : Attribute { }
}

namespace UnityEngine.Assertions {
	/// <summary>
	/// It has no members here, unlike Unity's Assert, which carries the IsTrue and AreEqual checks.
	/// </summary>
	public static class Assert { }
}
