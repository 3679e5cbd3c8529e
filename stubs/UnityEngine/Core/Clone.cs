// Stand-in for Object.Instantiate: deep clone of a GameObject tree with serialized fields copied and inner references re-pointed.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine {
	public static partial class Engine {
		const BindingFlags Fields = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;

		internal static Object Clone(Object original) {
			var src = original as GameObject ?? (original as Component)?.gameObject;
			if (src == null) { var s = original.Shallow(); s.name = original.name + "(Clone)"; return s; }
			var map = new Dictionary<object, object>(ReferenceEqualityComparer.Instance);
			hold++;
			GameObject root;
			try {
				root = Tree(src, map);
				root.name = src.name + "(Clone)";
				foreach (var (a, b) in map) if (a is Component ca) CopyFields(ca, (Component)b, map);
			} finally { hold--; }
			Wake(root);
			return original is GameObject ? root : (Object)map[original];
		}

		static GameObject Tree(GameObject src, Dictionary<object, object> map) {
			var g = new GameObject(src.name);
			g.self = src.self;
			map[src] = g;
			foreach (var c in src.comps) map[c] = c is Transform ? g.AddComponent(c.GetType()) : g.AddComponent(c.GetType(), false);
			var t = g.transform; var st = src.transform;
			t.localPosition = st.localPosition; t.localRotation = st.localRotation; t.localScale = st.localScale;
			if (st is RectTransform sr && t is RectTransform r) { r.sizeDelta = sr.sizeDelta; r.pivot = sr.pivot; r.anchorMin = sr.anchorMin; r.anchorMax = sr.anchorMax; r.localPosition = sr.localPosition; }
			foreach (var ch in st.children) Tree(ch.gameObject, map).transform.SetParent(t, false);
			return g;
		}

		static bool Core(Type t) => t == typeof(Object) || t == typeof(Component) || t == typeof(Behaviour) || t == typeof(MonoBehaviour) || t == typeof(Transform) || t == typeof(RectTransform);

		static void CopyFields(object from, object to, Dictionary<object, object> map, int depth = 0) {
			if (from is Behaviour b) ((Behaviour)to).enabled = b.enabled;
			for (var t = from.GetType(); t != null && !Core(t) && t != typeof(object) && t != typeof(ValueType); t = t.BaseType) {
				bool engine = t.Assembly == typeof(Engine).Assembly;
				foreach (var f in t.GetFields(Fields)) {
					if (typeof(Delegate).IsAssignableFrom(f.FieldType) || f.IsDefined(typeof(NonSerializedAttribute))) continue;
					if (!engine && (f.IsInitOnly || !(f.IsPublic || f.IsDefined(typeof(SerializeField))))) continue;
					f.SetValue(to, Value(f.GetValue(from), map, depth));
				}
			}
		}

		/// <summary>A serialized value in the clone: references inside the tree re-pointed, arrays/lists/serializable classes copied.</summary>
		static object Value(object v, Dictionary<object, object> map, int depth) {
			if (v == null || v is string || v.GetType().IsPrimitive || v.GetType().IsEnum) return v;
			if (v is Object o) return map.TryGetValue(o, out var m) ? m : o;
			if (depth > 8 || v is Delegate) return v;
			if (v is Array a) {
				var n = Array.CreateInstance(a.GetType().GetElementType(), a.Length);
				for (int i = 0; i < a.Length; i++) n.SetValue(Value(a.GetValue(i), map, depth + 1), i);
				return n;
			}
			var type = v.GetType();
			if (v is IList l && type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>)) {
				var n = (IList)Activator.CreateInstance(type);
				foreach (var x in l) n.Add(Value(x, map, depth + 1));
				return n;
			}
			if (type.IsValueType) { var box = Copy.Invoke(v, null); CopyFields(v, box, map, depth + 1); return box; }
			if (type.IsDefined(typeof(SerializableAttribute), false) && !(v is IEnumerable) && type.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null) != null) {
				var n = Activator.CreateInstance(type, true);
				CopyFields(v, n, map, depth + 1);
				return n;
			}
			return v;
		}

		static readonly MethodInfo Copy = typeof(object).GetMethod("MemberwiseClone", BindingFlags.Instance | BindingFlags.NonPublic);
	}
}
