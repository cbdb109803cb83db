/*
 * One row of a friends list, filled from a dictionary-like friend object using its "name" and "id"
 * entries. Setting IsOn also shows or hides the row's GameObject, and IsFilled marks rows that
 * have received data.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;

public class FriendsEntryView : MonoBehaviour
{
    public Text FriendNameTextComponent;
    public Image FriendImageComponent;
    public Toggle ToggleComponent;
    public Image EntryBackground;

    bool _isOn;

    internal string FBid;
    internal bool IsFilled;

    internal string FriendName
    {
        get
        {
            return FriendNameTextComponent.text;
        }
    }

    public void Fill(object friend)
    {
        FriendNameTextComponent.text = (friend as IDictionary)["name"] as string;
        FBid = (friend as IDictionary)["id"] as string;
        IsFilled = true;
    }

    internal bool IsOn
    {
        get
        {
            return _isOn;
        }
        set
        {
            _isOn = value;
            base.gameObject.SetActive(_isOn);
        }
    }
}
