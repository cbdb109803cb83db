/*
 * Shows the background blocker while its object is enabled and hides it when disabled.
 */
using UnityEngine;

public class PopupVisualHandler : MonoBehaviour {

    public virtual void OnEnable()
    {
        BackgroundBlockerView.Show(false);
    }

    void OnDisable()
    {
        BackgroundBlockerView.Hide();
    }
}
