using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// A one-shot shine: a glare image sweeps across the seat once and hides again.
/// </summary>
public class ShineView : MonoBehaviour
{
    public Image ShineImage;
    public Vector2 StartPosition;
    public Vector2 EndPosition;
    public float Duration = 0.6f;

    private LTDescr _tween;

    /// <summary>
    /// A shine still running is cut short and the sweep starts again from the start position.
    /// </summary>
    public void DoShine()
    {
        if (_tween != null && LeanTween.isTweening(_tween.uniqueId))
        {
            LeanTween.cancel(gameObject);
        }

        ShineImage.gameObject.SetActive(true);
        ShineImage.rectTransform.anchoredPosition = StartPosition;

        _tween = LeanTween.value(gameObject, x =>
        {
            ShineImage.rectTransform.anchoredPosition = x;
        }, StartPosition, EndPosition, Duration).setOnComplete(() => ShineImage.gameObject.SetActive(false));
    }
}
