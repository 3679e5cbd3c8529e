// Stand-in for UnityEngine's rendering parts (Camera, renderers, materials, textures, particles, audio, canvas): they hold values and draw nothing.
using System;
using System.Collections.Generic;
using StbImageSharp;

namespace UnityEngine {
	public class Camera : Behaviour {
		static Camera marked;
		// The camera the host marks, else the first live, enabled camera made.
		public static Camera main {
			// Any enabled camera qualifies, not only one tagged MainCamera as in Unity, and a
			// camera set by the host takes precedence.
			get { if (marked != null) return marked; foreach (var c in Engine.live) if (c is Camera cam && cam.isActiveAndEnabled) return cam; return null; }
			set => marked = value;
		}
		public float orthographicSize = 5, depth, farClipPlane = 1000;
		public Color backgroundColor = new Color(0.19f, 0.3f, 0.47f, 0.02f);
		public int cullingMask = -1;
		public RenderTexture targetTexture { get; set; }
		public void Render() { }
		/// <summary>
		/// World units per pixel for an orthographic view; the conversions below use only the
		/// camera position, so rotation and perspective projection are ignored, unlike Unity.
		/// </summary>
		float Scale => 2 * orthographicSize / Screen.height;
		public Vector3 ScreenToWorldPoint(Vector3 p) {
			Vector3 c = transform.position;
			return new Vector3(c.x + (p.x - Screen.width / 2f) * Scale, c.y + (p.y - Screen.height / 2f) * Scale, c.z + p.z);
		}
		public Vector3 WorldToScreenPoint(Vector3 w) {
			Vector3 c = transform.position;
			return new Vector3((w.x - c.x) / Scale + Screen.width / 2f, (w.y - c.y) / Scale + Screen.height / 2f, w.z - c.z);
		}
		public Vector3 WorldToViewportPoint(Vector3 w) { Vector3 s = WorldToScreenPoint(w); return new Vector3(s.x / Screen.width, s.y / Screen.height, s.z); }
	}

	public class Light : Behaviour { }

	public class Renderer : Component {
		public bool enabled { get; set; } = true;
		public int sortingLayerID, sortingOrder;
		public Material sharedMaterial { get; set; }
		[NonSerialized] Material instance;
		// Like the engine, the first read gives this renderer its own copy of the shared material.
		public Material material {
			get { if (instance == null || instance != sharedMaterial) sharedMaterial = instance = sharedMaterial != null ? new Material(sharedMaterial) : new Material(); return instance; }
			set => sharedMaterial = instance = value;
		}
	}
	public class MeshRenderer : Renderer { }
	public class ParticleSystemRenderer : Renderer { }
	public class SpriteRenderer : Renderer {
		public Sprite sprite { get; set; }
		public Color color { get; set; } = Color.white;
	}

	public class Shader : Object {
		static readonly Dictionary<string, int> ids = new Dictionary<string, int>();
		public static int PropertyToID(string name) { lock (ids) { if (!ids.TryGetValue(name, out int id)) ids[name] = id = ids.Count + 1; return id; } }
	}

	public class Material : Object {
		readonly Dictionary<int, float> floats = new Dictionary<int, float>();
		public Color color { get; set; } = Color.white;
		public Texture mainTexture { get; set; }
		public Material() { name = "Material"; }
		public Material(Material source) {
			name = source.name; color = source.color; mainTexture = source.mainTexture;
			floats = new Dictionary<int, float>(source.floats);
		}
		public void SetFloat(int id, float value) => floats[id] = value;
	}

	public struct SortingLayer {
		static readonly List<string> names = new List<string> { "Default" };
		public static int NameToID(string name) { lock (names) { int i = names.IndexOf(name); if (i < 0) { names.Add(name); i = names.Count - 1; } return i; } }
	}

	public class Texture : Object {
		protected int w, h;
		public virtual int width { get => w; set => w = value; }
		public virtual int height { get => h; set => h = value; }
	}
	public enum TextureFormat { Alpha8 = 1, RGB24 = 3, RGBA32 = 4, ARGB32 = 5 }

	public class Texture2D : Texture {
		Color32[] pixels;
		public Texture2D(int width, int height) : this(width, height, TextureFormat.RGBA32, false) { }
		/// <summary>
		/// The format and mip flag are ignored; pixels are always stored as Color32.
		/// </summary>
		public Texture2D(int width, int height, TextureFormat format, bool mipChain) { w = width; h = height; pixels = new Color32[width * height]; }
		// Decodes a PNG/JPG into the texture, resizing it; rows are kept bottom row first, as the engine does.
		public bool LoadImage(byte[] data) {
			if (data == null || data.Length == 0) return false;
			try { (pixels, w, h) = Decode(data); return true; } catch (Exception) { return false; }
		}
		internal static (Color32[], int, int) Decode(byte[] data) {
			var img = ImageResult.FromMemory(data, ColorComponents.RedGreenBlueAlpha);
			var px = new Color32[img.Width * img.Height];
			for (int y = 0; y < img.Height; y++)
				for (int x = 0; x < img.Width; x++) {
					int s = ((img.Height - 1 - y) * img.Width + x) * 4;
					px[y * img.Width + x] = new Color32(img.Data[s], img.Data[s + 1], img.Data[s + 2], img.Data[s + 3]);
				}
			return (px, img.Width, img.Height);
		}
		public Color32[] GetPixels32() => (Color32[])pixels.Clone();
		public void Apply() { }
	}

	public enum RenderTextureFormat { ARGB32 = 0, Default = 7 }
	public enum RenderTextureReadWrite { Default = 0, Linear = 1, sRGB = 2 }
	public class RenderTexture : Texture {
		public RenderTexture(int width, int height, int depth, RenderTextureFormat format, RenderTextureReadWrite readWrite) { w = width; h = height; }
	}

	public class Sprite : Object {
		public Texture2D texture { get; private set; }
		public Rect rect { get; private set; }
		public Bounds bounds { get; private set; }
		public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot, float pixelsPerUnit = 100) {
			Vector2 size = rect.size / pixelsPerUnit, center = Vector2.Scale(new Vector2(0.5f, 0.5f) - pivot, size);
			return new Sprite { texture = texture, rect = rect, bounds = new Bounds(center, size), name = texture != null ? texture.name : "" };
		}
	}

	public class AudioClip : Object {
		public float length { get; set; }
	}
	public class AudioSource : Behaviour {
		public AudioClip clip { get; set; }
		public bool loop { get; set; }
		public float volume { get; set; } = 1;
		public float pitch { get; set; } = 1;
		public float time { get; set; }
		public bool isPlaying { get; private set; }
		/// <summary>
		/// No sound is made: only the play clock runs, and Update stops it once it passes the clip
		/// length unless looping.
		/// </summary>
		public void Play() { isPlaying = clip != null; time = 0; }
		public void Stop() { isPlaying = false; }
		void Update() { if (isPlaying && clip != null) { time += Time.deltaTime; if (time >= clip.length && !loop) isPlaying = false; } }
	}

	public class ParticleSystem : Component {
		public bool isPlaying { get; private set; }
		public bool emissionEnabled = true;
		public float startLifetime { get; set; } = 5;
		public int maxParticles { get; set; } = 1000;
		public MinMaxCurve rateOverTime = new MinMaxCurve(10);
		public EmissionModule emission => new EmissionModule(this);
		public void Play() { isPlaying = true; }
		public void Stop() { isPlaying = false; }
		public void Clear() { }
		/// <summary>
		/// Spawns nothing and keeps no particle count, unlike Unity, which emits the particles.
		/// </summary>
		public void Emit(int count) { }

		// A handle on the system's emission settings, as in the engine: writes reach the system.
		public struct EmissionModule {
			readonly ParticleSystem ps;
			internal EmissionModule(ParticleSystem ps) { this.ps = ps; }
			public bool enabled { get => ps.emissionEnabled; set => ps.emissionEnabled = value; }
			public MinMaxCurve rate { get => ps.rateOverTime; set => ps.rateOverTime = value; }
		}
		[Serializable]
		public struct MinMaxCurve {
			public float constantMax { get; set; }
			public MinMaxCurve(float constant) { constantMax = constant; }
		}
	}

	public class Canvas : Behaviour {
		public bool overrideSorting { get; set; }
		public int sortingOrder { get; set; }
	}

	public class CanvasGroup : Behaviour {
		float _alpha = 1; bool _interactable = true;
		public float alpha { get => _alpha; set { if (_alpha != value) { _alpha = value; Changed(); } } }
		public bool interactable { get => _interactable; set { if (_interactable != value) { _interactable = value; Changed(); } } }
		// Tells every component in this subtree that a group above it changed.
		void Changed() {
			foreach (var c in GetComponentsInChildren<Component>()) Engine.Send(c, "OnCanvasGroupChanged");
		}
	}

	public enum DrivenTransformProperties { None = 0, AnchoredPositionX = 2, AnchoredPositionY = 4, AnchoredPosition = 6, AnchorMinX = 16, AnchorMinY = 32, AnchorMaxX = 64, AnchorMaxY = 128, Anchors = 240, SizeDeltaX = 4096, SizeDeltaY = 8192, SizeDelta = 12288 }
	public struct DrivenRectTransformTracker {
		public void Add(Object driver, RectTransform rectTransform, DrivenTransformProperties drivenProperties) { }
		public void Clear() { }
	}

	public static class Gizmos {
		public static Color color { get; set; } = Color.white;
		public static Matrix4x4 matrix { get; set; } = Matrix4x4.identity;
		public static void DrawWireCube(Vector3 center, Vector3 size) { }
	}

	public static class QualitySettings {
		static int level = 2;
		public static int GetQualityLevel() => level;
		public static void SetQualityLevel(int index) => level = index;
	}
}
