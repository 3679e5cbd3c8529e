/*
 * Queues cropped camera frames and decodes at most one per Update with ZXing's Data Matrix reader,
 * oldest first. Each successful decode stores its text and invokes dataMatrixDecoded. Callers
 * check FrameQueueVacancies before calling AddFrame, because AddFrame itself never rejects a
 * frame.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;
using ZXing;
using ZXing.Common;
using ZXing.Datamatrix;

public class DataMatrixStream : MonoBehaviour
{
        private List<Frame> frameQueue;
        [SerializeField]
        int frameQueueMax;
        private DataMatrixReader reader;
        [SerializeField]
        UnityEvent dataMatrixDecoded;
        /// <summary>
        /// Overwritten on each successful decode and never cleared; failed decodes leave it
        /// unchanged.
        /// </summary>
        string lastDecodedData;

        public string LastDecodedData { get { return lastDecodedData; } }

        protected void Awake()
        {
                frameQueue = new List<Frame>();
                reader = new DataMatrixReader();
        }

        public int FrameQueueVacancies
        {
                // Clamped at zero, e.g. a maximum of 2 with 3 frames queued gives 0, not -1.
                get { return Mathf.Max(frameQueueMax - frameQueue.Count, 0); }
        }

        public void AddFrame(Color32[] data, int width, int height)
        {
                // The pixels are copied so the queued frame does not change if the caller later
                // reuses its array.
                Color32[] dataCopy = new Color32[data.Length];
                for (int i = 0; i < data.Length; i++)
                {
                        dataCopy[i] = data[i];
                }
                frameQueue.Add(new Frame() { Data = dataCopy, Width = width, Height = height, });
        }

        protected void Update()
        {
                // Process at most one thing a frame
                if (frameQueue.Count > 0)
                {
                        Frame currentFrame = frameQueue[0];
                        frameQueue.RemoveAt(0);

                        string data = Process(currentFrame);
                        if (data != null)
                        {
                                lastDecodedData = data;
                                Debug.LogFormat(this, "Processed data matrix '{0}'", data);
                                dataMatrixDecoded.Invoke();
                        }
                }
        }

        string Process(Frame frame)
        {
                LuminanceSource luminanceSource = new Color32LuminanceSource(frame.Data, frame.Width, frame.Height);
                Binarizer binarizer = new HybridBinarizer(luminanceSource);
                BinaryBitmap binaryBitmap = new BinaryBitmap(binarizer);
                ZXing.Result result = reader.decode(binaryBitmap);
                // The reader is reset after every attempt so no state from one frame carries into
                // the next.
                reader.reset();
                if (result == null)
                {
                        // Null means no code was found, and Update then does nothing for this
                        // frame.
                        return null;
                }
                return result.Text;
        }

        private class Frame
        {
                public Color32[] Data;
                public int Width;
                public int Height;
        }
}
