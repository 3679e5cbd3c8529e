/*
 * Runs the scanning screen, which turns on the camera stream when its menu opens. Each received
 * frame is center-cropped and queued on the Data Matrix decoder. A decoded text that matches a
 * character marks it scanned, then plays a sound, a bump animation and particles before opening
 * the character's profile. Configuration events from the stream set the preview texture, aspect
 * ratio, rotation and mirroring. Update shows a security message when the preview stays at 16
 * pixels or less for too long. It also autoplays the tutorial once per run when a wide enough
 * picture first arrives, if it has never played. While the bump animation runs, clicks, back
 * presses, new frames and decodes are ignored.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

public class ScanDialog : Singleton<ScanDialog>, BasicButton.IClickHandler, IMenuListener
{
        public const string KeyPrefix = "Scanner.";
        /// <summary>
        /// This saved flag stops the tutorial from autoplaying once it has played successfully.
        /// </summary>
        public const string DidPlayTutorialKey = "Scanner.DidPlayTutorial";

        void IMenuListener.OnBegan()
        {
                // Restarting the timer gives the camera a full securityMessageDuration before the
                // security message can appear.
                webCamStream.enabled = true;
                timeSinceWebCamTextureChanged = 0f;
        }

        void IMenuListener.OnEnded()
        {

        }

        void IMenuListener.OnSuspended()
        {

        }

        void IMenuListener.OnResumed()
        {

        }

        void IMenuListener.OnBackClicked()
        {
                // Back is ignored while the bump animation runs, so the dialog stays shown until
                // the animation's end callback opens the profile.
                if (IsAnimationRunning) return;
                MenuController.Shared.Hide(this);
        }

        [Header("Tutorial")]
        [SerializeField]
        string tutorialVideoName;
        [SerializeField]
        BasicButton replayTutorialButton;
        /// <summary>
        /// didPlayTutorial mirrors the saved flag. didStartTutorial limits the autoplay check to
        /// once per run, even when playing fails.
        /// </summary>
        bool didPlayTutorial;
        bool didStartTutorial;

        [Header("Capture")]
        [SerializeField]
        WebCamStream nativeWebCamStream;
        [SerializeField]
        WebCamStream androidWebCamStream;
        WebCamStream webCamStream;

        [SerializeField]
        AspectRatioFitter previewAspectRatio;
        [SerializeField]
        RawImage previewImage;

        [Header("Decoding")]
        [SerializeField]
        float captureSizeFactor;
        [SerializeField]
        DataMatrixStream dataMatrixStream;

        [Header("Effect")]
        [SerializeField]
        ParticleSystem captureParticle;
        [SerializeField]
        RectTransform bumpTarget;
        [SerializeField]
        BumpAnimation.Config bumpAnimationConfig;
        BumpAnimation bumpAnimation;

        [Header("Fallback")]
        [SerializeField]
        float securityMessageDuration;
        [SerializeField]
        TMPro.TextMeshProUGUI checkSecurityMessage;
        /// <summary>
        /// Seconds since the last configuration event or menu open, counted in unscaled time.
        /// </summary>
        float timeSinceWebCamTextureChanged;

        [Header("Sound")]
        [SerializeField]
        AudioClip scanSuccessfulSound;

        bool BasicButton.IClickHandler.OnClicked(BasicButton source)
        {
                // Returns true during the animation, so the click counts as handled without doing
                // anything.
                if (IsAnimationRunning) return true;
                if (source == replayTutorialButton)
                {
                        PlayTutorialVideo();
                        return true;
                }
                return false;
        }

        /// <summary>
        /// True while the bump animation started by a successful scan has not finished.
        /// </summary>
        public bool IsAnimationRunning { get { return CancelablePromise.IsRunning(bumpAnimation); } }

        protected void Awake()
        {
                Register();

                // Loaded once here; later successful plays update both this field and the saved
                // value.
                didPlayTutorial = Persistence.GetBool(DidPlayTutorialKey, false);
                webCamStream = androidWebCamStream;

                webCamStream.DidChangeConfiguration += OnWebCamTextureChanged;
                webCamStream.DidReceiveFrame += OnWebCamFrameReceived;
        }

        protected void Update()
        {
                // Manage the "Check Security" message that indicates our camera went to shit
                timeSinceWebCamTextureChanged += Time.unscaledDeltaTime;
                // A preview of 16 pixels or less in both directions is treated as no usable
                // picture. The message appears only after securityMessageDuration passes with no
                // new configuration.
                var shouldShowSecurityMessage =
                        (previewImage.texture != null) &&
                        (previewImage.texture.width <= 16) &&
                        (previewImage.texture.height <= 16) &&
                        (timeSinceWebCamTextureChanged > securityMessageDuration);
                if (checkSecurityMessage.gameObject.activeSelf != shouldShowSecurityMessage)
                {
                        checkSecurityMessage.gameObject.SetActive(shouldShowSecurityMessage);
                }

                // Autoplay the first time we can stream a picture in this run
                if (previewImage.texture != null && previewImage.texture.width > 16 && !didStartTutorial)
                {
                        // This is set even when the tutorial was already played, so the check runs
                        // only once per run.
                        didStartTutorial = true;
                        if (!didPlayTutorial)
                        {
                                Debug.LogFormat(this, "Autoplaying tutorial video");
                                PlayTutorialVideo();
                        }
                }
        }

        void OnEnable()
        {
        }

        /// <summary>
        /// Waits five seconds and then runs the decode handler as if a code had been read.
        /// </summary>
        IEnumerator FakeScan()
        {
                yield return new WaitForSeconds(5f);
                OnDataMatrixDecoded();
        }

        public void OnWebCamTextureChanged(Texture texture, bool isBackFacing, int videoRotationAngle, bool videoVerticallyMirrored)
        {
                timeSinceWebCamTextureChanged = 0f;

                previewImage.texture = texture;
                if (texture != null)
                {
                        if (Application.platform == RuntimePlatform.IPhonePlayer && !Application.isEditor)
                        {
                                // for some reason, negating here is correct, but in `WebCamStream`, it's not...
                                videoRotationAngle = -videoRotationAngle;
                        }

                        // The aspect ratio uses the texture's unrotated size, e.g. 640x480 gives
                        // 1.333.
                        previewAspectRatio.aspectRatio = (float)texture.width / (float)texture.height;

                        previewAspectRatio.transform.localEulerAngles = new Vector3(0f, 0f, videoRotationAngle);
                        // Both rects flip the image horizontally through a negative width starting
                        // at 1; the mirrored case also flips it vertically with y=1 and height -1.
                        if (videoVerticallyMirrored)
                        {
                                previewImage.uvRect = new Rect(1f, 1f, -1f, -1f);
                        }
                        else
                        {
                                previewImage.uvRect = new Rect(1f, 0f, -1f, 1f);
                        }
                }
        }

        public void OnWebCamFrameReceived()
        {
                // Only process when there's a vacancy (minor optimization)
                if (dataMatrixStream.FrameQueueVacancies == 0)
                {
                        return;
                }

                if (IsAnimationRunning) return;

                // Attempt to feed the DM decoder; this is happening on the main thread, so throttle it if we must.
                Color32[] fullData;
                int fullWidth;
                int fullHeight;
                if (!webCamStream.GetPixels(out fullData, out fullWidth, out fullHeight))
                {
                        return;
                }
                // The crop side is the shorter side times captureSizeFactor, clamped to that side.
                // For example, 1280x720 with 0.5 gives 360, and a factor above 1 gives 720.
                int cropSize = Mathf.Clamp(Mathf.RoundToInt(Mathf.Min(fullWidth, fullHeight) * captureSizeFactor), 0, Mathf.Min(fullWidth, fullHeight));
                if (cropSize == 0)
                {
                        Debug.LogErrorFormat(this, "Web cam stream is too small to capture from");
                        return;
                }
                Color32[] croppedData = new Color32[cropSize * cropSize];
                for (int croppedX = 0; croppedX < cropSize; ++croppedX)
                {
                        // The crop is centered; for width 1280 and crop 360, columns start at 640
                        // - 180 = 460.
                        int fullX = Mathf.Max(0, fullWidth / 2 - cropSize / 2) + croppedX;
                        for (int croppedY = 0; croppedY < cropSize; ++croppedY)
                        {
                                int fullY = Mathf.Max(0, fullHeight / 2 - cropSize / 2) + croppedY;
                                // Both arrays are row-major with x varying fastest, so the crop
                                // keeps the layout the decoder expects for the given width and
                                // height.
                                croppedData[croppedX + croppedY * cropSize] = fullData[fullX + fullY * fullWidth];
                        }
                }
                dataMatrixStream.AddFrame(croppedData, cropSize, cropSize);
        }

        public void OnDataMatrixDecoded()
        {
                // Ignored during the animation, so a second decode cannot restart it before the
                // profile opens.
                if (IsAnimationRunning) return;

                string scanString = dataMatrixStream.LastDecodedData;
                Character character = Shopdex.Main.GetCharacterWithScanString(scanString);
                if (character != null)
                {
                        bool wasAlreadyScanned;
                        // IsScanned is read before MakeScanned, so a repeat scan can be shown as a
                        // duplicate.
                        using (var save = Persistence.BeginSave())
                        {
                                var record = Player.Shared.GetRecord(character);
                                wasAlreadyScanned = record.IsScanned;
                                record.MakeScanned(save);
                        }
                        SoundPlayer.Play(scanSuccessfulSound);
                        CancelablePromise.UseSlot(ref bumpAnimation, new BumpAnimation(this, bumpTarget, bumpAnimationConfig));
                        captureParticle.Play();
                        // When the animation ends, whether or not it was cancelled, the profile
                        // opens and the particles stop.
                        bumpAnimation.DidEnd((bool wasCancelled) =>
                        {
                                ProfileDialog.Shared.Show(character, wasAlreadyScanned ? ProfileDialog.ShowModes.DuplicateScan : ProfileDialog.ShowModes.AnimatedScan);
                                captureParticle.Stop();
                        });
                }
                else
                {
                        Debug.LogFormat(this, "Scanned string '{0}' doesn't match any character", scanString);
                }
        }

        static int NegSafeMod(int x, int m)
        {
                // Gives a result in 0..m-1 for positive m, e.g. x=-1 and m=360 gives (-1 + 360) %
                // 360 = 359.
                return ((x % m) + m) % m;
        }


        bool PlayTutorialVideo()
        {
                // CancelOnInput lets a tap end the video; a false return leaves the tutorial
                // marked as unplayed.
                bool didPlay = Handheld.PlayFullScreenMovie(tutorialVideoName, Color.black, FullScreenMovieControlMode.CancelOnInput, FullScreenMovieScalingMode.AspectFill);
                if (didPlay)
                {
                        Debug.LogFormat(this, "Played tutorial video");
                        // The flag is saved only on the first successful play, so replays do not
                        // write again.
                        if (!didPlayTutorial)
                        {
                                didPlayTutorial = true;
                                using (var save = Persistence.BeginSave())
                                {
                                        save.SetBool(DidPlayTutorialKey, true);
                                }
                        }
                }
                else
                {
                        Debug.LogErrorFormat(this, "Failed to play tutorial video");
                }
                return didPlay;
        }
}
