using UnityEngine;
using System;
using System.Collections.Generic;

/// <summary>
/// Plays the game's sound effects by name through one AudioSource; silent while the player has
/// sounds turned off in the settings.
/// </summary>
public class SoundMaster : MonoBehaviour
{
    public AudioSource AudioSourceRef;
    public SoundNameClip[] Sounds;

    public enum SoundName
    {
        Click,
        MenuLoad,
        LevelUp,
        InitialBonus,
        RateOneStars,
        RateTwoStars,
        RateThreeStars,
        RateFourStars,
        RateFiveStars,
        ShopMoney,
        Win,
        Lose,
        EndTurnV,
        InvalidMove,
        DiscardTileToOpponentsRack,
        TakeTile,
        Undo,
        ArrangeByValue,
        ArrangeByColor,
        FinalRound,
        TimerEnded,
        TimerLastSeconds,
        TurnBegan_Me,
        TurnBegan_Other,
        CardsDropOne,
        CardsDroppedMany,
        Deal,
        TileSelected
    }

    [Serializable]
    public class SoundNameClip
    {
        public SoundName SoundNameRef;
        public AudioClip ClipRef;
    }

    private static SoundMaster _instance;
    private Dictionary<SoundName, AudioClip> _clips;

    /// <summary>
    /// Until this runs every sound request is ignored. When a name is listed twice, the first clip
    /// is used.
    /// </summary>
    public void Init()
    {
        _clips = new Dictionary<SoundName, AudioClip>();
        for (int i = 0; i < Sounds.Length; i++)
        {
            if (!_clips.ContainsKey(Sounds[i].SoundNameRef) && Sounds[i].ClipRef != null)
            {
                _clips.Add(Sounds[i].SoundNameRef, Sounds[i].ClipRef);
            }
        }

        _instance = this;
    }

    /// <summary>
    /// With stopOthers the sounds still playing are cut before this one starts; otherwise it
    /// plays over them. A name with no clip plays nothing.
    /// </summary>
    public static void PlaySound(SoundName soundName, bool stopOthers = false)
    {
        if (_instance == null || GameSettings.Instance == null || !GameSettings.Instance.SoundsOn)
        {
            return;
        }

        AudioClip clip;
        if (!_instance._clips.TryGetValue(soundName, out clip))
        {
            return;
        }

        if (stopOthers)
        {
            _instance.AudioSourceRef.Stop();
        }

        _instance.AudioSourceRef.PlayOneShot(clip);
    }

    /// <summary>
    /// The button press sound (ButtonUtil).
    /// </summary>
    public static void PlayClick()
    {
        PlaySound(SoundName.Click);
    }
}
