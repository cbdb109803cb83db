/*
 * Base for screens that switch their GameObject on and off; Activate and Deactivate return whether
 * the state actually changed. Each frame, subclasses implementing IBackButtonResponder get
 * BackButtonClicked when Escape (the Android back key) is pressed.
 */
using UnityEngine;

public class BaseView : MonoBehaviour
{
    internal bool IsViewActive;

    public virtual bool Activate()
    {
        bool result = !IsViewActive;

        IsViewActive = true;
        this.gameObject.SetActive(true);

        return result;
    }

    public bool Deactivate()
    {
        bool result = IsViewActive;

        IsViewActive = false;
        this.gameObject.SetActive(false);

        return result;
    }

    void Update()
    {
        if (this as IBackButtonResponder != null)
        {
            if (Input.GetKeyDown(KeyCode.Escape))
            {
                (this as IBackButtonResponder).BackButtonClicked();
            }
        }
    }
}
