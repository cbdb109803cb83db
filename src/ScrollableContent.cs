/*
 * Scrolls the assigned ScrollRect smoothly to its top over 0.3 seconds.
 */
using UnityEngine;
using UnityEngine.UI;

public class ScrollableContent : MonoBehaviour
{
    public ScrollRect ScrollRectRef;

    public void TopButton()
    {
        LeanTween.value(gameObject, x =>
        {
            ScrollRectRef.verticalNormalizedPosition = x;
        }, ScrollRectRef.verticalNormalizedPosition, 1, 0.3f);
    }
}
