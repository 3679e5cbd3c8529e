/*
 * Runs Unity's WebCamTexture from Update and republishes it through the WebCamStream events. On
 * the first Update with a camera available, it prefers a back-facing device and creates a square
 * texture of captureSize at requestedFPS, restarting it whenever it is found stopped. Each frame,
 * VerifyWebCamTexture compares the size, facing, rotation and mirroring with the cached values. On
 * any change it raises the configuration event and skips the frame event for that frame; otherwise
 * a frame event fires when the texture has updated. Disabling or destroying the component stops
 * and destroys the texture and announces a null one, so the next Update starts over.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// A `WebCamStream` implementation that uses Unity's `WebCamTexture` to provide
/// access to the camera.
/// </summary>
public class NativeWebCamStream : WebCamStream
{
        [System.Serializable]
        public class WebCamDeviceSorter : IComparer<WebCamDevice>
        {
                /// <summary>
                /// Orders back-facing devices before front-facing ones. Devices with the same
                /// facing compare equal, so List.Sort does not guarantee their order.
                /// </summary>
                public int Compare(WebCamDevice a, WebCamDevice b)
                {
                        if (!a.isFrontFacing && b.isFrontFacing)
                        {
                                return -1;
                        }
                        else if (a.isFrontFacing && !b.isFrontFacing)
                        {
                                return +1;
                        }
                        return 0;
                }
        }

        WebCamTexture webCamTexture;
        [SerializeField]
        int captureSize;
        [SerializeField]
        int requestedFPS;
        int lastWidth;
        int lastHeight;
        /// <summary>
        /// These hold the values last announced in the configuration event; a difference in any of
        /// them triggers a new announcement.
        /// </summary>
        bool lastIsBackFacing;
        int lastRotation;
        bool lastVerticalMirror;

        private static WebCamDeviceSorter webCamDeviceSorter = new WebCamDeviceSorter();

        /// <summary>
        /// Reset at the start of each Update so at most one frame event is raised per rendered
        /// frame.
        /// </summary>
        bool didDispatchFrameReceivedThisFrame;

        protected void OnDestroy()
        {
                Clean(true);
        }

        protected void OnDisable()
        {
                Clean(false);
        }

        protected void Update()
        {
                didDispatchFrameReceivedThisFrame = false;

                ProcessWebCam();
        }

        bool ProcessWebCam()
        {
                if (webCamTexture == null)
                {
                        // The device list is queried on every Update until a camera appears.
                        var devices = new List<WebCamDevice>(WebCamTexture.devices);
                        devices.Sort(webCamDeviceSorter);
                        if (devices.Count == 0)
                        {
                                return false;
                        }

                        WebCamDevice device = devices[0];
                        Debug.LogFormat(this, "Selected web cam device '{0}' (isFrontFacing={1})", device.name, device.isFrontFacing);
                        webCamTexture = new WebCamTexture(devices[0].name, captureSize, captureSize, requestedFPS);
                        // Announces the new texture right away, before it plays; clearCache forces
                        // the event regardless of the cached values.
                        VerifyWebCamTexture(true, !device.isFrontFacing);
                }

                if (!webCamTexture.isPlaying)
                {
                        Debug.LogFormat(this, "Running web cam");
                        webCamTexture.Play();
                        // Play may fail to start, in which case the attempt repeats on the next
                        // Update.
                        if (!webCamTexture.isPlaying)
                        {
                                return false;
                        }
                }

                // The cached facing is passed back in, so only the texture's own properties can
                // trigger a change here.
                if (!VerifyWebCamTexture(false, lastIsBackFacing))
                {
                        return false;
                }

                if (webCamTexture.didUpdateThisFrame && !didDispatchFrameReceivedThisFrame)
                {
                        didDispatchFrameReceivedThisFrame = true;
                        RaiseDidReceiveFrame();
                }

                return true;
        }

        bool VerifyWebCamTexture(bool clearCache, bool isBackFacing)
        {
                int width = webCamTexture.width;
                int height = webCamTexture.height;

                int rotation;
                bool verticalMirror;
                // Rotation and mirroring are read only once both sides exceed 16 pixels; before
                // that they count as 0 and false.
                if (width > 16 && height > 16)
                {
                        rotation = webCamTexture.videoRotationAngle;
                        verticalMirror = webCamTexture.videoVerticallyMirrored;
                }
                else
                {
                        rotation = 0;
                        verticalMirror = false;
                }

                if (clearCache ||
                        width != lastWidth || height != lastHeight ||
                        isBackFacing != lastIsBackFacing ||
                        rotation != lastRotation || verticalMirror != lastVerticalMirror)
                {
                        lastWidth = webCamTexture.width;
                        lastHeight = webCamTexture.height;
                        lastIsBackFacing = isBackFacing;
                        lastRotation = rotation;
                        lastVerticalMirror = verticalMirror;

                        Debug.LogFormat(this, "Web cam texture became {0}x{1}@{2} (videoRotationAngle={3}, videoVerticallyMirrored={4})",
                                width, height, webCamTexture.requestedFPS, rotation, verticalMirror);
                        RaiseDidChangeConfiguration(webCamTexture, lastIsBackFacing, lastRotation, lastVerticalMirror);
                        // Returning false tells ProcessWebCam to skip the frame event on a frame
                        // where the configuration changed.
                        return false;
                }
                return true;
        }

        void Clean(bool isDestroying)
        {
                if (webCamTexture != null)
                {
                        if (webCamTexture.isPlaying)
                        {
                                webCamTexture.Stop();
                        }
                        DestroyImmediate(webCamTexture);
                        webCamTexture = null;
                        // Listeners receive a null texture so they stop showing the destroyed one.
                        RaiseDidChangeConfiguration(null, false, 0, false);
                }
        }

        /// <summary>
        /// Returns the current texture's pixels and size, or false with null data and zeros while
        /// no texture exists.
        /// </summary>
        public override bool GetPixels(out Color32[] data, out int width, out int height)
        {
                if (webCamTexture == null)
                {
                        data = null;
                        width = 0;
                        height = 0;
                        return false;
                }
                data = webCamTexture.GetPixels32();
                width = webCamTexture.width;
                height = webCamTexture.height;
                return true;
        }
}
