using UnityEngine;

public class QualitySelector : MonoBehaviour
{
    /// <summary>
    /// Uses the larger screen side, so a 1920x1080 screen (1920 &gt; 1280) goes up one quality
    /// level.
    /// </summary>
    private void Awake()
    {
        // If the screen is over 720p raise the quality level to compensate.
        float maxDimension = Mathf.Max(Screen.height, Screen.width);
        if (maxDimension > 1280)
        {
            QualitySettings.SetQualityLevel(
                QualitySettings.GetQualityLevel() + 1);
        }

        Application.targetFrameRate = 60;
    }
}
