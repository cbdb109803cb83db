/*
 * Lists Facebook friends as toggle entries so the player can pick whom to invite. Init builds a
 * fixed pool of entry views once; Fill later loads a friend list into that pool and ticks every
 * loaded entry. Two flags on each entry are kept apart: IsFilled marks a slot that holds a friend,
 * and IsOn is the flag the search filter sets and the row striping reads. Each toggle change
 * routes to FriendSelected, which keeps the counter text and the Select All / Select None buttons
 * in step. GetSelectedFriends returns the ids of filled, ticked entries.
 */
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.UI;

public class InviteFriendsView : MonoBehaviour
{
    public FriendsEntryView FriendEntryPrefab;
    public RectTransform FriendsEntriesContainer;
    public Color          SemiTransparentColor;
    public Button         SelectAllButton;
    public Button         SelectNoneButton;
    public InputField     SearchInputField;
    public RectTransform  FriendsToInviteContainer;
    public RectTransform  NoFriendsToInviteContainer;
    public RectTransform  LoadingFriendsContainer;
    public Text           SelectedCounterText;

    private FriendsEntryView[] _entries;

    /// <summary>
    /// Must run before Fill or any other method that reads _entries. Pool size is fixed at
    /// GameSettings.Instance.MaxFacebookFriends.
    /// </summary>
    public void Init()
    {
        _entries = new FriendsEntryView[GameSettings.Instance.MaxFacebookFriends];
        for (int i = 0; i < GameSettings.Instance.MaxFacebookFriends; i++)
        {
            FriendsEntryView newEntry = Instantiate(FriendEntryPrefab);
            newEntry.transform.SetParent(FriendsEntriesContainer);
            newEntry.transform.localScale = Vector3.one;
            // Any change to the toggle, from a click or from code, recounts the selection through
            // FriendSelected.
            newEntry.ToggleComponent.onValueChanged.AddListener(x => FriendSelected());
            newEntry.IsOn = false;
            _entries[i] = newEntry;
        }
    }

    /// <summary>
    /// Friends beyond the pool size are ignored; leftover slots are cleared. With 3 friends and a
    /// pool of 5, entries 0 to 2 are filled and on, entries 3 and 4 are cleared, and SelectAll sets
    /// the counter to "3 Selected".
    /// </summary>
    internal void Fill(List<object> friends)
    {
        SelectedCounterText.text = string.Empty;
        SearchInputField.text = string.Empty;
        SetNoFriends(false);
        for (int i = 0; i < _entries.Length; i++)
        {
            if (i >= friends.Count)
            {
                _entries[i].IsOn = false;
                _entries[i].IsFilled = false;
            }
            else
            {
                _entries[i].Fill(friends[i]);
                _entries[i].IsOn = true;
            }
        }
        // An empty list swaps the friend list for the no-friends container.
        SetNoFriends(friends.Count == 0);
        SetEntriesBackgroundColor();
        // Each toggle it changes fires FriendSelected, and SelectAll then writes its own count
        // last.
        SelectAll();
    }

    /// <summary>
    /// The match is a case-insensitive substring, so "an" matches "Dana". Empty input restores IsOn
    /// on every filled entry. Unfilled slots are skipped, so their IsOn stays false.
    /// </summary>
    public void SearchFieldUpdated(string input)
    {
        if (string.IsNullOrEmpty(input))
        {
            for (int i = 0; i < _entries.Length; i++)
                _entries[i].IsOn = _entries[i].IsFilled;
        }
        else
        {
            for (int i = 0; i < _entries.Length; i++)
            {
                if (!_entries[i].IsFilled) continue;
                if (_entries[i].FriendName.ToLower().Contains(input.ToLower()))
                    _entries[i].IsOn = true;
                else
                    _entries[i].IsOn = false;
            }   
        }
        SetEntriesBackgroundColor();
    }

    /// <summary>
    /// Alternates only across entries with IsOn set, so hidden entries don't break the pattern.
    /// isStriped flips before each use: the first such entry gets clear, the second
    /// SemiTransparentColor, the third clear again.
    /// </summary>
    private void SetEntriesBackgroundColor()
    {
        bool isStriped = true;
        for (int i = 0; i < _entries.Length; i++)
        {
            if (!_entries[i].IsOn) continue;
            isStriped = !isStriped;
            _entries[i].EntryBackground.color = isStriped ? SemiTransparentColor : Color.clear ;
        }
    }

    public void SelectAll()
    {
        int counter = 0;
        for (int i = 0; i < _entries.Length; i++)
        {
            // Only filled slots are ticked and counted.
            if (!_entries[i].IsFilled) continue;
            _entries[i].ToggleComponent.isOn = true;
            counter++;
        }
        SelectAllButton.gameObject.SetActive(false);
        SelectNoneButton.gameObject.SetActive(true);
        SelectedCounterText.text = string.Format("{0} Selected", counter);
    }

    public void SelectNone()
    {
        // Unticks every slot, filled or not, so the counter is set straight to 0.
        for (int i = 0; i < _entries.Length; i++)
        {
            _entries[i].ToggleComponent.isOn = false;
        }
        SelectAllButton.gameObject.SetActive(true);
        SelectNoneButton.gameObject.SetActive(false);
        SelectedCounterText.text = string.Format("{0} Selected", 0);
    }

    private void FriendSelected()
    {
        // When no slot is filled, allSelected stays true, so Select None is shown with "0
        // Selected".
        bool allSelected = true;
        int counter = 0;
        for (int i = 0; i < _entries.Length; i++)
        {
            if (!_entries[i].IsFilled) continue;
            if (!_entries[i].ToggleComponent.isOn)
                allSelected = false;
            else
                counter++;
        }
        SelectAllButton.gameObject.SetActive(!allSelected);
        SelectNoneButton.gameObject.SetActive(allSelected);
        SelectedCounterText.text = string.Format("{0} Selected", counter);
    }

    public void SetLoading()
    {
        FriendsToInviteContainer.gameObject.SetActive(false);
        LoadingFriendsContainer.gameObject.SetActive(true);
        NoFriendsToInviteContainer.gameObject.SetActive(false);
    }

    /// <summary>
    /// Exactly one of the three containers stays active, as in SetLoading.
    /// </summary>
    private void SetNoFriends(bool enabled)
    {
        FriendsToInviteContainer.gameObject.SetActive(!enabled);
        LoadingFriendsContainer.gameObject.SetActive(false);
        NoFriendsToInviteContainer.gameObject.SetActive(enabled);
    }

    /// <summary>
    /// Reads IsFilled and the toggle's isOn, not IsOn. Ids come back in pool order.
    /// </summary>
    public List<string> GetSelectedFriends()
    {
        List<string> foundFriends = new List<string>();
        for (int i = 0; i < _entries.Length; i++)
        {
            if (!_entries[i].IsFilled || !_entries[i].ToggleComponent.isOn) continue;
            foundFriends.Add(_entries[i].FBid);
        }
        return foundFriends;
    }
}
