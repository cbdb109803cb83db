/*
 * Shows the running application's version in a text field when Init is called.
 */
using UnityEngine;
using UnityEngine.UI;

public class AboutView : MonoBehaviour
{
    public Text VersionText;

    public void Init()
    {
        VersionText.text = "Version: " + Application.version;
    }
}
