/*
 * Runs the whole start-up sequence from one coroutine. It shows the android logo, unloads the
 * textures of the unused variants and moves the spinner onto the logo. It then loads the "Main"
 * scene asynchronously and waits for the engine's own splash screen to finish. Next it fades and
 * zooms the logo out, pauses, fades a white overlay to clear, and destroys itself. All timing uses
 * unscaled time.
 */
using UnityEngine;

using UnityEngine.UI;
using UnityEngine.SceneManagement;

public class Splash : MonoBehaviour
{
    [SerializeField] private Image tallVersion;
    [SerializeField] private Image wideVersion;
    [SerializeField] private Image androidVersion;

    [SerializeField] private LoadSpinner loadSpinner;

    [SerializeField] private Image whiteFade;

    [SerializeField] private float fadeOutDuration;
    [SerializeField] private float fadeOutZoom;
    [SerializeField] private float fadePauseDuration;
    [SerializeField] private float fadeInDuration;

    protected System.Collections.IEnumerator Start()
    {
        // Keeps this object through the scene load; without it the coroutine would end when "Main"
        // replaces this scene.
        DontDestroyOnLoad(this);

        this.tallVersion.gameObject.SetActive(false);
        this.wideVersion.gameObject.SetActive(false);
        this.androidVersion.gameObject.SetActive(true);
        Image image = this.androidVersion;

        // Only the android image is shown, so the other variants' textures are freed straight
        // away.
        Resources.UnloadAsset(this.wideVersion.sprite.texture);
        Resources.UnloadAsset(this.tallVersion.sprite.texture);

        Hierarchy.ChangeParent(this.loadSpinner, image);

        // Wait for one frame to show logo and spinner.
        yield return null;

        // Load the main scene.
        yield return SceneManager.LoadSceneAsync("Main");

        // Wait a few frames to give the new scene a chance to initialize
        // before closing the play camera.
        yield return null;
        yield return null;
        yield return null;
        yield return null;

        while (Application.isShowingSplashScreen)
            yield return null;

        this.loadSpinner.gameObject.SetActive(false);

        // Fade out the logo.
        float timer = 0;
        while (timer < this.fadeOutDuration)
        {
            float lerp = Mathf.Clamp01(timer / this.fadeOutDuration);

            image.color = new Color(1, 1, 1, 1.0f - lerp);

            // The scale runs from 1 to fadeOutZoom; with a zoom of 1.5, halfway through gives
            // 1.25.
            image.transform.localScale = 
                Vector3.one * Mathf.Lerp(1.0f, this.fadeOutZoom, lerp);

            yield return null;
            timer += Time.unscaledDeltaTime;
        }

        image.gameObject.SetActive(false);
        // Its texture is freed once the logo is hidden, since the image is no longer drawn.
        Resources.UnloadAsset(image.sprite.texture);

        // Pause the fade out.
        timer = 0;
        while (timer < this.fadePauseDuration)
        {
            yield return null;
            timer += Time.unscaledDeltaTime;
        }

        // Stops the overlay from capturing input, so the new scene can be used while the white
        // fades.
        this.whiteFade.raycastTarget = false;

        // Fade in white.
        timer = 0;
        while (timer < this.fadeInDuration)
        {
            float lerp = Mathf.Clamp01(timer / this.fadeInDuration);

            this.whiteFade.color = new Color(1, 1, 1, 1.0f - lerp);

            yield return null;
            timer += Time.unscaledDeltaTime;
        }

        // The final lerp can fall short of 1, leaving a little white alpha, but destroying the
        // object removes the overlay regardless.
        Destroy(this.gameObject);
    }
}
