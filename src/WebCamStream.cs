/*
 * Defines the contract that camera sources implement: a pixel snapshot through GetPixels plus two
 * events. One event fires when the texture, facing, rotation or mirroring changes, and the other
 * when a new frame is ready. C# lets subclasses raise these events only through the protected
 * helpers, which do nothing when no handler is attached.
 */
using UnityEngine;

/// <summary>
/// A general adapter for the `WebCamTexture` that provide a general interface for camera capture.
/// </summary>
public abstract class WebCamStream : MonoBehaviour
{
        public abstract bool GetPixels(out Color32[] data, out int width, out int height);

        /// <summary>
        /// A null texture tells listeners that the camera was released.
        /// </summary>
        public delegate void DidChangeConfigurationDelegate(Texture texture, bool isBackFacing, int videoRotationAngle, bool videoVerticallyMirrored);

        public event DidChangeConfigurationDelegate DidChangeConfiguration;

        public delegate void DidReceiveFrameDelegate();

        public event DidReceiveFrameDelegate DidReceiveFrame;

        protected void RaiseDidChangeConfiguration(Texture texture, bool isBackFacing, int videoRotationAngle, bool videoVerticallyMirrored)
        {
                if (DidChangeConfiguration != null)
                {
                        DidChangeConfiguration(texture, isBackFacing, videoRotationAngle, videoVerticallyMirrored);
                }
        }

        protected void RaiseDidReceiveFrame()
        {
                if (DidReceiveFrame != null)
                {
                        DidReceiveFrame();
                }
        }
}
