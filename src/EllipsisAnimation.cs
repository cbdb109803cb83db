/*
 * Adds an animated ellipsis to the sibling Text component, appending the dots or, when hebrew is
 * set, putting them in front. Start caches the original text, FixedUpdate rebuilds the text from
 * it each physics step, and OnDisable puts the original back.
 */
using UnityEngine;
using UnityEngine.UI;

public class EllipsisAnimation : MonoBehaviour
{
    private Text text;          // The text to animate.
    private string originalText;

    public bool hebrew;
    private float loadingPointsAnimationStartTime;
    private float loadingPointsAnimationTime = 3f;

    private void OnDisable()
    {
        if (!string.IsNullOrEmpty(originalText))
        {
            text.text = originalText;
        }
    }

    private void Start()
    {
        text = this.gameObject.GetComponent<Text>();
        originalText = text.text;
    }

    void FixedUpdate()
    {
        if (!hebrew)
        {
            text.text = originalText + GetAnimatedLoadingPoints();
        }
        else
        {
            text.text = GetAnimatedLoadingPoints() + originalText ;
        }
    }

    public string GetAnimatedLoadingPoints()
    {
        string result = string.Empty;
        // The cycle is 3 seconds, split into 0.6-second segments: empty, ".", "..", "...". At 2.4
        // seconds or later the start time resets and the result is empty. A gap over 6 seconds,
        // such as the first call long after startup, also restarts the cycle.
        float timeElapsed = Time.realtimeSinceStartup - loadingPointsAnimationStartTime;
        if (timeElapsed > loadingPointsAnimationTime * 2)
        {
            timeElapsed = 0;
            loadingPointsAnimationStartTime = Time.realtimeSinceStartup;
        }

        float segmentTime = loadingPointsAnimationTime / 5f;

        if (timeElapsed < segmentTime * 1)
        {
            result = string.Empty;
        }
        else if (timeElapsed < segmentTime * 2)
        {
            result = ".";
        }
        else if (timeElapsed < segmentTime * 3)
        {
            result = "..";
        }
        else if (timeElapsed < segmentTime * 4)
        {
            result = "...";
        }
        else
        {
            loadingPointsAnimationStartTime = Time.realtimeSinceStartup;
        }

        return result;
    }
}
