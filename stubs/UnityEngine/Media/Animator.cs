// Stand-in for UnityEngine.Animator: a state plays for the length the host gives it (none: done at once) and fires the host's animation events.
using System;
using System.Collections.Generic;
using System.Globalization;

namespace UnityEngine {
	public struct AnimatorStateInfo {
		public int fullPathHash { get; internal set; }
		public int shortNameHash { get; internal set; }
		public float normalizedTime { get; internal set; }
		public float length { get; internal set; }
	}

	public struct AnimatorTransitionInfo {
		public float normalizedTime { get; internal set; }
	}

	public abstract class StateMachineBehaviour : ScriptableObject {
		public virtual void OnStateUpdate(Animator animator, AnimatorStateInfo stateInfo, int layerIndex) { }
	}

	public class Animator : Behaviour {
		/// <summary>State name → seconds it plays (host fills; a missing state is done at once).</summary>
		public static Dictionary<string, float> StateLengths = new Dictionary<string, float>();
		/// <summary>State name → animation events: at that time the method ("Name" or "Name:arg") is called on the object's components.</summary>
		public static Dictionary<string, List<(float time, string method)>> StateEvents = new Dictionary<string, List<(float time, string method)>>();
		/// <summary>Parameter name → state the controller moves to when that bool turns true or that trigger is set (host fills).</summary>
		public static Dictionary<string, string> Transitions = new Dictionary<string, string>();
		static readonly Dictionary<int, string> names = new Dictionary<int, string>();

		/// <summary>State name → behaviour whose OnStateUpdate runs while that state plays (host attaches).</summary>
		public Dictionary<string, StateMachineBehaviour> StateBehaviours = new Dictionary<string, StateMachineBehaviour>();
		class Layer { public int hash; public float time; public bool fresh; }
		[NonSerialized] readonly Dictionary<int, Layer> layers = new Dictionary<int, Layer>();
		[NonSerialized] readonly Dictionary<int, object> parameters = new Dictionary<int, object>();

		public static int StringToHash(string name) {
			uint h = 2166136261;
			foreach (char ch in name) h = (h ^ ch) * 16777619;
			lock (names) names[(int)h] = name;
			return (int)h;
		}
		static string Name(int hash) { lock (names) return names.TryGetValue(hash, out var n) ? n : hash.ToString(); }
		static float Length(int hash) => StateLengths.TryGetValue(Name(hash), out float l) ? l : 0;

		public void Play(int stateNameHash, int layer, float normalizedTime) =>
			layers[layer] = new Layer { hash = stateNameHash, time = normalizedTime * Length(stateNameHash), fresh = true };

		public void SetBool(int id, bool value) { parameters[id] = value; if (value) Follow(id); }
		public bool GetBool(int id) => parameters.TryGetValue(id, out var v) && v is bool b && b;
		public void SetFloat(int id, float value) => parameters[id] = value;
		public void SetTrigger(int id) => Follow(id);
		public void SetTrigger(string name) => SetTrigger(StringToHash(name));
		void Follow(int id) { if (Transitions.TryGetValue(Name(id), out var state)) Play(StringToHash(state), 0, 0); }

		// A state without a length is just past its end at once (callers test normalizedTime > 1 - Mathf.Epsilon).
		public AnimatorStateInfo GetCurrentAnimatorStateInfo(int layer) {
			if (!layers.TryGetValue(layer, out var l)) return default;
			float len = Length(l.hash);
			return new AnimatorStateInfo { fullPathHash = l.hash, shortNameHash = l.hash, length = len, normalizedTime = len > 0 ? l.time / len : MathF.BitIncrement(1) };
		}
		public AnimatorTransitionInfo GetAnimatorTransitionInfo(int layer) => default;

		/// <summary>Advances every layer by dt seconds: fires the events passed and the state's behaviour.</summary>
		public void Update(float deltaTime) {
			foreach (var pair in new List<KeyValuePair<int, Layer>>(layers)) {
				Layer l = pair.Value;
				float from = l.time, to = from + deltaTime;
				bool fresh = l.fresh;
				l.time = to; l.fresh = false;
				string name = Name(l.hash);
				if (StateEvents.TryGetValue(name, out var events))
					foreach (var (t, method) in events.ToArray())
						if ((fresh ? t >= from : t > from) && t <= to) Fire(method);
				if (StateBehaviours.TryGetValue(name, out var b) && b != null && layers.TryGetValue(pair.Key, out var now) && now == l)
					b.OnStateUpdate(this, GetCurrentAnimatorStateInfo(pair.Key), pair.Key);
			}
		}
		void Update() => Update(Time.deltaTime);

		void Fire(string ev) {
			int i = ev.IndexOf(':');
			string method = i < 0 ? ev : ev.Substring(0, i);
			foreach (var c in GetComponents<Component>()) {
				var m = Engine.Find(c.GetType(), method, i < 0 ? 0 : 1);
				if (m == null) continue;
				if (i < 0) Engine.Send(c, method);
				else Engine.Send(c, method, Convert.ChangeType(ev.Substring(i + 1), m.GetParameters()[0].ParameterType, CultureInfo.InvariantCulture));
			}
		}
	}
}
