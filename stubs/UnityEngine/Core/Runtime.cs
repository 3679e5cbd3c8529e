// Stand-in for the engine's static services: Time, Application, Debug (to standard error), Input, Screen, SceneManager.
using System;
using System.Collections.Generic;
using System.IO;

namespace UnityEngine {
	public static class Time {
		public static float time { get; private set; }
		public static float deltaTime { get; private set; }
		public static float unscaledTime { get; private set; }
		public static float unscaledDeltaTime { get; private set; }
		public static float timeScale { get; set; } = 1;
		/// <summary>
		/// This value stands still within a frame because only Advance moves it; Unity reads the
		/// real clock.
		/// </summary>
		public static float realtimeSinceStartup => unscaledTime;
		internal static void Advance(float dt) {
			unscaledDeltaTime = dt; unscaledTime += dt;
			deltaTime = dt * timeScale; time += deltaTime;
		}
		internal static void Clear() { time = deltaTime = unscaledTime = unscaledDeltaTime = 0; timeScale = 1; }
	}

	public static class Application {
		public static string persistentDataPath { get; set; } = Path.Combine(Path.GetTempPath(), "game-data");
		public static string dataPath { get; set; } = AppContext.BaseDirectory;
		public static RuntimePlatform platform { get; set; } = RuntimePlatform.LinuxPlayer;
		public static bool isEditor => false;
		public static bool isShowingSplashScreen => false;
		public static int targetFrameRate { get; set; } = -1;
		public static string version { get; set; } = "1.0";
		/// <summary>
		/// This only prints the address, where Unity opens it.
		/// </summary>
		public static void OpenURL(string url) => Console.WriteLine("open url: " + url);
	}

	public static class Debug {
		public static bool isDebugBuild { get; set; }
		static void Write(string kind, string text) => Console.Error.WriteLine(kind + text);
		static string Fmt(string format, object[] args) => args == null || args.Length == 0 ? format : string.Format(format, args);
		public static void Log(object message) => Write("", message?.ToString());
		public static void LogFormat(string format, params object[] args) => Write("", Fmt(format, args));
		/// <summary>
		/// The context object is ignored here and in the other context overloads.
		/// </summary>
		public static void LogFormat(Object context, string format, params object[] args) => Write("", Fmt(format, args));
		public static void LogWarning(object message) => Write("warning: ", message?.ToString());
		public static void LogWarningFormat(string format, params object[] args) => Write("warning: ", Fmt(format, args));
		public static void LogWarningFormat(Object context, string format, params object[] args) => Write("warning: ", Fmt(format, args));
		public static void LogError(object message) => Write("error: ", message?.ToString());
		public static void LogErrorFormat(string format, params object[] args) => Write("error: ", Fmt(format, args));
		public static void LogErrorFormat(Object context, string format, params object[] args) => Write("error: ", Fmt(format, args));
		public static void LogException(Exception exception) => Write("exception: ", exception?.ToString());
	}

	public static class Input {
		static readonly HashSet<KeyCode> pending = new HashSet<KeyCode>(), down = new HashSet<KeyCode>();
		/// <summary>Host: the key is down during the next frame.</summary>
		public static void Press(KeyCode key) => pending.Add(key);
		/// <summary>
		/// A pressed key is down for exactly one frame, so GetKey always matches GetKeyDown; in
		/// Unity, GetKey stays true while the key is held.
		/// </summary>
		public static bool GetKeyDown(KeyCode key) => down.Contains(key);
		public static bool GetKey(KeyCode key) => down.Contains(key);
		internal static void NextFrame() { down.Clear(); down.UnionWith(pending); pending.Clear(); }
		internal static void Clear() { down.Clear(); pending.Clear(); }
	}

	public static class Screen {
		public static int width { get; set; } = 640;
		public static int height { get; set; } = 1136;
	}
}

namespace UnityEngine.SceneManagement {
	public static class SceneManager {
		public static AsyncOperation LoadSceneAsync(string sceneName) => Engine.LoadAsync(sceneName);
	}
}
