/*
 * Drives the camera through static calls on a Java bridge class and republishes its frames through
 * the WebCamStream events. OnEnable starts the preview and reads the width, height and rotation
 * the bridge reports. It then allocates an RGBA32 texture of that size, announces it, and starts
 * two coroutines. One re-sends a centered autofocus area every adjustFocusPeriod seconds, and the
 * other decodes an encoded frame from the bridge into the texture every second frame. OnDisable
 * stops both coroutines, destroys the texture and stops the preview.
 */
using UnityEngine;

/// <summary>
/// A `WebCamStream` implementation that bridges with Android Java code to provide
/// access to the camera on Android.
/// </summary>
public class AndroidHackedUpWebCamStream : WebCamStream
{
        [SerializeField]
        int captureSize;
        /// <summary>
        /// Passed to GetCameraTexture on every pull.
        /// </summary>
        [SerializeField]
        int requestedCaptureQuality;
        /// <summary>
        /// Scales the autofocus square in AdjustFocus; a value of 1 gives a 1000-unit square
        /// centered on the origin.
        /// </summary>
        [SerializeField]
        float captureSizeFactor;
        /// <summary>
        /// Seconds of unscaled time between autofocus updates.
        /// </summary>
        [SerializeField]
        float adjustFocusPeriod;
        [SerializeField]
        CameraFacings cameraFacing;

        int captureWidth;
        int captureHeight;
        /// <summary>
        /// Stored as the negation of the bridge's value. If it is still 0 after reading, a default
        /// is picked from the camera facing.
        /// </summary>
        int videoRotationAngle;
        Texture2D copyTexture;
        AndroidJavaClass bridge;

        protected void OnEnable()
        {
                // The Java class is only created outside the editor and is kept across enable
                // cycles.
                if ((bridge == null) && !Application.isEditor)
                {
                        bridge = new AndroidJavaClass("com.torvara.camerafocushook.Bridge");
                }

                Debug.LogFormat(this, "Starting web cam bridge");
                bridge.CallStatic("StartPreview", (int)cameraFacing, 0, captureSize);

                // Read as width, height and rotation in degrees. When the bridge returns null, the
                // previous values are kept.
                var dimens = bridge.CallStatic<int[]>("GetCameraDimens");
                if (dimens != null)
                {
                        captureWidth = dimens[0];
                        captureHeight = dimens[1];
                        // Negated before it is passed on, e.g. a reported 90 becomes -90.
                        videoRotationAngle = -dimens[2];
                }
                bool isBackFacing = bridge.CallStatic<bool>("IsCameraBackFacing");
                // A zero angle is replaced with -90 for a back camera and -270 for a front one.
                if (videoRotationAngle == 0)
                {
                        videoRotationAngle = isBackFacing ? -90 : -270;
                }
                Debug.LogFormat(this, "Web cam bridge reports it's at {0}x{1} (videoRotationAngle={2}, isBackFacing={3})",
                        captureWidth, captureHeight, videoRotationAngle, isBackFacing);
                // The texture is rebuilt when it is missing or its size differs. Because OnDisable
                // destroys it, each enable reaches this branch and raises the configuration event.
                if (copyTexture == null || copyTexture.width != captureWidth || copyTexture.height != captureHeight)
                {
                        if (copyTexture != null)
                        {
                                DestroyImmediate(copyTexture);
                                copyTexture = null;
                        }
                        copyTexture = new Texture2D(captureWidth, captureHeight, TextureFormat.RGBA32, false);
                        // The mirrored flag is the inverse of back-facing, so front cameras are
                        // reported as mirrored.
                        RaiseDidChangeConfiguration(copyTexture, isBackFacing, videoRotationAngle, !isBackFacing);
                }

                // The coroutines are started by name, and StopAllCoroutines in OnDisable ends both
                // of them.
                StartCoroutine("AdjustFocusRoutine");
                StartCoroutine("PullImageRoutine");
        }

        protected void OnDisable()
        {
                StopAllCoroutines();
                if (copyTexture != null)
                {
                        DestroyImmediate(copyTexture);
                        copyTexture = null;
                }

                Debug.LogFormat(this, "Stopping web cam bridge");
                bridge.CallStatic("StopPreview");
        }

        protected void Start()
        {

        }

        protected System.Collections.IEnumerator AdjustFocusRoutine()
        {
                while (true)
                {
                        // The timer restarts each cycle and counts unscaled time, so focus updates
                        // continue even while timeScale is 0.
                        float timer = 0f;
                        while (timer < adjustFocusPeriod)
                        {
                                yield return null;
                                timer += Time.unscaledDeltaTime;
                        }
                        AdjustFocus();
                }
        }

        void AdjustFocus()
        {
                // The square is centered on zero. With captureSizeFactor 0.5 it spans -250 to 250
                // and is sent as x=-250, y=-250, width=500, height=500.
                var captureRect = new Rect(
                        captureSizeFactor * -500f, captureSizeFactor * -500f,
                        captureSizeFactor * 1000f, captureSizeFactor * 1000f);
                bridge.CallStatic("SetSizedAutofocusAreas",
                        Mathf.RoundToInt(captureRect.x), Mathf.RoundToInt(captureRect.y),
                        Mathf.RoundToInt(captureRect.width), Mathf.RoundToInt(captureRect.height));
        }

        protected System.Collections.IEnumerator PullImageRoutine()
        {
                while (true)
                {
                        // Two yields mean one pull on every second rendered frame.
                        yield return null;
                        yield return null;
                        PullImage();
                }
        }

        void PullImage()
        {
                if (copyTexture != null)
                {
                        // The bridge returns encoded image bytes, and LoadImage decodes them into
                        // the texture, replacing its contents.
                        var textureData = bridge.CallStatic<byte[]>("GetCameraTexture", requestedCaptureQuality);
                        copyTexture.LoadImage(textureData);
                        copyTexture.Apply();

                        RaiseDidReceiveFrame();
                }
        }

        /// <summary>
        /// Returns false with null data and zero size while no texture exists; otherwise returns
        /// the texture's current pixels and size.
        /// </summary>
        public override bool GetPixels(out Color32[] data, out int width, out int height)
        {
                if (copyTexture == null)
                {
                        data = null;
                        width = 0;
                        height = 0;
                        return false;
                }
                data = copyTexture.GetPixels32();
                width = copyTexture.width;
                height = copyTexture.height;
                return true;
        }

        /// <summary>
        /// These numeric values are what StartPreview receives as its first argument.
        /// </summary>
        public enum CameraFacings
        {
                Back = 0,
                Front = 1,
        }
}
