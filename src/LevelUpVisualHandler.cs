/*
 * Shows the background blocker each time the popup is enabled.
 */
using UnityEngine;
using UnityEngine.UI;

public class LevelUpVisualHandler : PopupVisualHandler {

    public override void OnEnable()
    {
        BackgroundBlockerView.Show(true);
    }
}
