// Stand-in for UnityEngine's device parts (webcam, Java bridge, movies, system info, iOS local notifications): the camera serves an image file, the rest is printed or recorded.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Runtime.InteropServices;

namespace UnityEngine {
	public struct WebCamDevice {
		public string name { get; internal set; }
		public bool isFrontFacing { get; internal set; }
	}

	/// <summary>Frames are the image at SourceFile (set by the host), decoded afresh when the path or file changes.</summary>
	public class WebCamTexture : Texture {
		public static string SourceFile;
		public static WebCamDevice[] devices => new[] { new WebCamDevice { name = "Camera", isFrontFacing = false } };
		Color32[] pixels = new Color32[16 * 16];
		string loaded; DateTime stamp;
		public float requestedFPS { get; set; }
		public bool isPlaying { get; private set; }
		/// <summary>
		/// True on every frame while playing, whereas Unity reports true only on a frame in which a
		/// new camera image arrived.
		/// </summary>
		public bool didUpdateThisFrame => isPlaying;
		public int videoRotationAngle => 0;
		public bool videoVerticallyMirrored => false;
		/// <summary>
		/// The device name and requested size are ignored in this stub, unlike Unity, which opens
		/// that device and asks for that resolution; only the requested rate is kept.
		/// </summary>
		public WebCamTexture(string deviceName, int requestedWidth, int requestedHeight, int requestedFPS) {
			this.requestedFPS = requestedFPS;
			w = h = 16;
		}
		public override int width { get { Load(); return w; } }
		public override int height { get { Load(); return h; } }
		public void Play() { isPlaying = true; Load(); }
		public void Stop() { isPlaying = false; }
		public Color32[] GetPixels32() { Load(); return (Color32[])pixels.Clone(); }
		void Load() {
			if (!isPlaying || string.IsNullOrEmpty(SourceFile) || !File.Exists(SourceFile)) return;
			var t = File.GetLastWriteTimeUtc(SourceFile);
			if (loaded == SourceFile && t == stamp) return;
			(pixels, w, h) = Texture2D.Decode(File.ReadAllBytes(SourceFile));
			loaded = SourceFile; stamp = t;
		}
	}

	public class AndroidJavaObject : IDisposable {
		protected readonly string className;
		/// <summary>
		/// No Java object is created and the arguments are dropped, unlike Unity, which constructs
		/// the Java object.
		/// </summary>
		public AndroidJavaObject(string className, params object[] args) { this.className = className; }
		public void CallStatic(string methodName, params object[] args) { }
		// Answers the game's camera bridge from WebCamTexture.SourceFile; other calls answer the default.
		public ReturnType CallStatic<ReturnType>(string methodName, params object[] args) {
			string file = WebCamTexture.SourceFile;
			bool has = !string.IsNullOrEmpty(file) && File.Exists(file);
			object r = null;
			switch (methodName) {
				case "GetCameraTexture": if (has) r = File.ReadAllBytes(file); break;
				case "GetCameraDimens": if (has) { var (_, w, h) = Texture2D.Decode(File.ReadAllBytes(file)); r = new[] { w, h, 0 }; } break;
				case "IsCameraBackFacing": r = true; break;
			}
			return r is ReturnType t ? t : default;
		}
		public void Dispose() { }
		public override string ToString() => "AndroidJavaObject(" + className + ")";
	}
	public class AndroidJavaClass : AndroidJavaObject {
		public AndroidJavaClass(string className) : base(className) { }
	}

	public enum FullScreenMovieControlMode { Full = 0, Minimal = 1, CancelOnInput = 2, Hidden = 3 }
	public enum FullScreenMovieScalingMode { None = 0, AspectFit = 1, AspectFill = 2, Fill = 3 }
	public static class Handheld {
		/// <summary>
		/// Only prints the path and reports success; Unity plays the movie.
		/// </summary>
		public static bool PlayFullScreenMovie(string path, Color bgColor, FullScreenMovieControlMode controlMode, FullScreenMovieScalingMode scalingMode) {
			Console.WriteLine("movie: " + path);
			return true;
		}
	}

	public static class SystemInfo {
		public static string operatingSystem => RuntimeInformation.OSDescription;
	}
}

namespace UnityEngine.iOS {
	[Flags] public enum NotificationType { None = 0, Badge = 1, Sound = 2, Alert = 4 }

	public sealed class LocalNotification {
		public DateTime fireDate { get; set; }
		public string alertBody { get; set; }
		public string alertAction { get; set; }
		public IDictionary userInfo { get; set; } = new Hashtable();
		public override string ToString() => $"{fireDate:yyyy-MM-dd HH:mm:ss} \"{alertBody}\"" + (alertAction != null ? $" [{alertAction}]" : "");
	}

	/// <summary>Records the scheduled notifications and prints each change to stdout; the registered types are kept in notifications.txt in the save folder, as the phone keeps its permission.</summary>
	public static class NotificationServices {
		static readonly List<LocalNotification> scheduled = new List<LocalNotification>();
		static NotificationType? enabled;
		static string FilePath => Path.Combine(Application.persistentDataPath, "notifications.txt");
		public static List<LocalNotification> scheduledLocalNotifications => new List<LocalNotification>(scheduled);
		public static NotificationType enabledNotificationTypes => enabled ??= File.Exists(FilePath) ? Enum.Parse<NotificationType>(File.ReadAllText(FilePath)) : NotificationType.None;
		public static void RegisterForNotifications(NotificationType types) { Keep(types); Console.WriteLine("notifications registered: " + types); }
		public static void UnregisterForRemoteNotifications() { Keep(NotificationType.None); Console.WriteLine("notifications unregistered"); }
		static void Keep(NotificationType types) => File.WriteAllText(FilePath, (enabled = types).ToString());
		internal static void Forget() { enabled = null; scheduled.Clear(); }
		/// <summary>
		/// The notification is only recorded and printed; nothing reaches the system, so it never
		/// fires, unlike Unity.
		/// </summary>
		public static void ScheduleLocalNotification(LocalNotification notification) { scheduled.Add(notification); Console.WriteLine("notification scheduled: " + notification); }
		public static void CancelLocalNotification(LocalNotification notification) { if (scheduled.Remove(notification)) Console.WriteLine("notification cancelled: " + notification); }
	}
}
