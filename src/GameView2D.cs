/*
 * Drives the 2D in-game overlay: seats, turn highlight, countdown, move buttons, waiting and
 * game-over screens, notifications, the sliding top-right menu and the final-round banner. Player
 * buttons become events: move buttons wrap a MovesData in EMoveMade, and leave, pause and
 * play-again raise their own events. SetPlayers is called with fresh GameData and compares it with
 * the last-known seat, turn and stack-count fields, so sounds and the final-round banner fire once
 * per change rather than on every refresh. SetTimer runs a tween that writes TimeRemaining and
 * schedules TimeOut, which disables the move buttons. Init captures the resting positions that
 * CloseMenu and the banner return to.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class GameView2D : BaseView, IBackButtonResponder
{
	public event GameView3D.DMoveMadeDel EMoveMade;
	public event MenuView.DMenuEvent EPlayNow;
	public event MenuView.DMenuEvent ESinglePlay;
    public event System.Action<bool> ELeaveRequested;
    public event System.Action<bool> EPauseClicked;

	public GameSettings GameSettingsRef;
	public Text NotificationText;
	public RectTransform NotificationCont;

	public RectTransform FinalRoundTextBG;
	public Text FinalRoundText;
	/// <summary>
	/// Resting banner position, captured in Init; PlayFinalRoundAnimation snaps back to it when its
	/// movement finishes.
	/// </summary>
	private Vector2 _finalRoundOriginalPosition;
	public CanvasGroup FinalRoundCanvasGroup;
	public AnimationCurve FinalRoundAnimationCurve;

	public GameScreenGameObject[] GameScreens;
	public ButtonUtil StartGameButton;
	public ButtonUtil LeaveGameButton;
	public ButtonUtil LeaveGameButtonCentered;
	public Text PopupContentText;
	public GameObject LoadingIcon;
	
	public CanvasGroup TakeTileButton;
	public CanvasGroup FinalRoundButton;
    public Button UndoButton;
	public Button ConfirmButton;
	public Button ArrangeValueButt;
	public Button ArrangeColorButt;
	public Text StackCountText;
	public Image PauseButtonCont;
	
	public EndGameEntryView[] GameOverItems;
	public Text GameOverCommissionText;
	
	public RectTransform SeatContainer;
	public GameSeatView[] Seats;

	private float _timeRemaining;
	public Text PlayerTimeLeft;
	/// <summary>
	/// Handle of the running countdown tween, kept so SetTimer and PauseTimer can cancel it.
	/// </summary>
	private LTDescr _timerTweenDesc;

	public Text GameValueText;

	public RectTransform BetAmountAndIconContainer;

	public RectTransform TopRightMenu;
	public Button OpenMenuButton;
	public Button CloseMenuButton;
	public Text SoundButtonText;
	/// <summary>
	/// Closed menu position from Init; OpenMenu offsets from it and CloseMenu returns to it.
	/// </summary>
	private Vector2 _menuOriginalPosition;

    /// <summary>
    /// Read-once totals exposed through ProfileXPAddition and ProfileCoinsAddition.
    /// </summary>
    private int _endOfGameXP;
    private int _endOfGameCoins;

	/// <summary>
	/// Set by SetGameOver and read by PlayAgainHandle to choose between EPlayNow and ESinglePlay.
	/// </summary>
	private bool _lastGameIsMultiplayer;

	/// <summary>
	/// Values remembered from the previous SetPlayers call, so turn sounds and the final-round
	/// banner fire only on a change.
	/// </summary>
	private int _lastKnownActiveSeat;
	private bool _lastKnownMyTurn;
	private int _lastKnownStackCount;

    /// <summary>
    /// Toggled by BackButtonClicked so back presses alternate between requesting leave and hiding
    /// the latest popup.
    /// </summary>
    private bool _leaveGamePopupActive;

    private List<GameSeatView> _fullSeats;
    private int _firstPlayerIndex;

    /// <summary>
    /// Hides the bet and commission UI when the settings have no coins, and records the anchored
    /// positions that later animations return to.
    /// </summary>
    public void Init()
	{
        BetAmountAndIconContainer.gameObject.SetActive(GameSettingsRef.ImplementsCoins);
        GameOverCommissionText.gameObject.SetActive(GameSettingsRef.ImplementsCoins);

		_menuOriginalPosition = TopRightMenu.anchoredPosition;
		_finalRoundOriginalPosition = FinalRoundTextBG.anchoredPosition;

        TranslateUtil.ELanguageChanged += UpdateSoundButtonText;
    }

    /// <summary>
    /// Empties every seat and sets the last active seat to -1, so the first SetPlayers treats the
    /// current seat as a new turn; SetTimer(-1f) clears the countdown.
    /// </summary>
    public override bool Activate()
	{
		bool alreadyOn = base.Activate();
		for (int i = 0; i < Seats.Length; i++)
			Seats[i].Fill(null, 0);
		_lastKnownActiveSeat = -1;
		SetTimer(-1f);
		GameValueText.text = string.Empty;
		UpdateSoundButtonText();

        StartCoroutine(SetSeatsTextWidth());
        return alreadyOn;
	}

    private IEnumerator SetSeatsTextWidth()
    {
        yield return null;//wait for one frame to alow having number of seats calculated
        for (int i = 0;i < Seats.Length; i++) {
            // Widths scale with the container: a 540-unit-wide container gives names 540 / 5.4 =
            // 100 and stars 540 / 21.5 ≈ 25.1.
            Seats[i].PlayerName.rectTransform.sizeDelta = new Vector2(SeatContainer.rect.width / 5.4f, 100);
            Seats[i].Star.rectTransform.sizeDelta = new Vector2(SeatContainer.rect.width / 21.5f, 100);
        }
    }

	/// <summary>
	/// Hides every screen, then shows the one matching the request; GameOver waits 1.5 s, and the
	/// delayed call reads _currentScreen when it fires, so it shows whichever screen is current by
	/// then.
	/// </summary>
	public void ShowScreen(GameScreenName screen)
	{
        _currentScreen = screen;

        for (int i = 0; i < GameScreens.Length; i++)
            GameScreens[i].GameObjectRef.SetActive(false);

        float delay = 0f;
        if (screen == GameScreenName.GameOver)
            delay = 1.5f;

        if (delay == 0f)
            MakeScreenVisible();
        else
            Invoke("MakeScreenVisible", delay);

        // Sets buttons, popup text and analytics per screen; GameOver has no case, so the buttons
        // keep their previous state.
        switch (screen)
		{
			case GameScreenName.MasterWaitingForPlayersWithoutStart:
				LeaveGameButton.gameObject.SetActive(true);
				StartGameButton.gameObject.SetActive(true);
				LeaveGameButtonCentered.gameObject.SetActive(false);
				// The owner sees the start button, but it stays disabled until the WithStart
				// screen is shown.
				StartGameButton.SetInteractable(false);
                PopupContentText.text = TranslateUtil.Translate("waitingforplayers");
                LoadingIcon.gameObject.SetActive(false);
                AnalyticsMaster.SendPageView(AnalyticsMaster.PageViewType.WaitForGameMasterAlone);
                break;
			case GameScreenName.MasterWaitingForPlayersWithStart:
				StartGameButton.gameObject.SetActive(true);
				LeaveGameButton.gameObject.SetActive(true);
				LeaveGameButtonCentered.gameObject.SetActive(false);
				StartGameButton.SetInteractable(true);

                PopupContentText.text = TranslateUtil.Translate("youarethetableowner") + "\n" + TranslateUtil.Translate("youcanstartthegame");
                LoadingIcon.gameObject.SetActive(false);
                AnalyticsMaster.SendPageView(AnalyticsMaster.PageViewType.WaitForGameMasterWithPlayers);
                break;
			case GameScreenName.SlaveWaitingForPlayers:
				StartGameButton.gameObject.SetActive(false);
				LeaveGameButton.gameObject.SetActive(false);
				LeaveGameButtonCentered.gameObject.SetActive(true);

                PopupContentText.text = TranslateUtil.Translate("waitingforplayers");
                LoadingIcon.gameObject.SetActive(false);
                AnalyticsMaster.SendPageView(AnalyticsMaster.PageViewType.WaitForGameSlave);
                break;
			case GameScreenName.InitializingGame:
				StartGameButton.gameObject.SetActive(false);
				LeaveGameButton.gameObject.SetActive(false);
				LeaveGameButtonCentered.gameObject.SetActive(false);

				PopupContentText.text = string.Empty;
				LoadingIcon.gameObject.SetActive(true);
                AnalyticsMaster.SendPageView(AnalyticsMaster.PageViewType.WaitForGameInit);
                break;
			case GameScreenName.GamePaused:
				CloseMenu(true);
				break;
            case GameScreenName.NoScreens:
                AnalyticsMaster.SendPageView(AnalyticsMaster.PageViewType.InGame);
                break;
        }
	}

    /// <summary>
    /// Activates every entry whose name equals _currentScreen; if none match, all screens stay
    /// hidden.
    /// </summary>
    void MakeScreenVisible()
    {
        for (int i = 0; i < GameScreens.Length; i++)
            if (_currentScreen == GameScreens[i].GameScreenNameRef)
                GameScreens[i].GameObjectRef.SetActive(true);
    }

	/// <summary>
	/// Returns without changes when playerID is not in the game.
	/// </summary>
	internal void SetPlayers(GameData gameData, string playerID)
	{
		if (!gameData.ClientsByIDs.ContainsKey(playerID))
			return;
		int mySeat = gameData.ClientsByIDs[playerID].Seat;

		for (int i = 0; i < Seats.Length; i++)
		{
			// Rotates seats so the local player always sits at view index 0: with 4 seats and
			// mySeat 2, view 0..3 show seats 2, 3, 0, 1.
			int xSeat = (i + mySeat) % Seats.Length;
			if (gameData.ClientsByseats.ContainsKey(xSeat))
			{
				Seats[i].Fill(gameData.ClientsByseats[xSeat], gameData.CardsByPlayerID[gameData.ClientsByseats[xSeat].ID].Count);
				// A seat counts as on turn only once the game has begun (turn number above -1).
				bool xIsSeatTurn = gameData.CurrentTurnNum > -1 && gameData.CurrentSeat == xSeat;
				// The turn-start sound plays only when the active seat differs from the last call
				// and the previous turn was not the local player's, e.g. seat 1 to seat 2 plays
				// it, but seat 0 (mine) to seat 1 does not.
				if (xIsSeatTurn && gameData.CurrentSeat != _lastKnownActiveSeat)
					if (!_lastKnownMyTurn)
						SoundMaster.PlaySound(gameData.ClientsByseats[xSeat].ID == playerID ? SoundMaster.SoundName.TurnBegan_Me : SoundMaster.SoundName.TurnBegan_Other, true);
				// The second flag is true on turn 0, or when the current seat is taken by the
				// local player.
				Seats[i].SetTurnState(
					xIsSeatTurn,
					gameData.CurrentTurnNum == 0 || (gameData.IsSeatTaken(gameData.CurrentSeat) && gameData.ClientsByseats[gameData.CurrentSeat].ID == playerID)
				);
			}
			else
				Seats[i].Fill(null, 0);
		}

        // Stored as -1 before the game starts, so the next real turn always counts as a change.
        _lastKnownActiveSeat = gameData.CurrentTurnNum > -1 ? gameData.CurrentSeat : -1;
		_lastKnownMyTurn = _lastKnownActiveSeat == gameData.ClientsByIDs[playerID].Seat;

		// The banner fires once, when the stack goes from a positive count to 0; it starts at 0,
		// so an already empty stack never triggers it.
		if (_lastKnownStackCount > 0 && gameData.StackCards.Count == 0)
			PlayFinalRoundAnimation();

		_lastKnownStackCount = gameData.StackCards.Count;

		// Moves are allowed only in an ongoing, started game, on the local player's seat, with
		// time left or an unlimited turn time.
		if (gameData.State == GameData.GameState.Ongoing && gameData.CurrentTurnNum > -1 && gameData.CurrentSeat == gameData.ClientsByIDs[playerID].Seat
			&& (TimeRemaining > 0 || gameData.TurnTime == GameData.TurnTimeType.Unlimited))
		{
			ArrangeValueButt.interactable = true;
			ArrangeColorButt.interactable = true;
			bool xMoveMade = false;

			// A move counts as made when any board card started the turn in a player's hand, which
			// switches Take to Confirm and Undo.
			for (int i = 0; i < gameData.BoardCards.Count; i++)
			{
				if (gameData.BoardCards[i].LocationAtStart == Card.CardLocation.Player)
				{
					xMoveMade = true;
					break;
				}
			}

			SetControlState(xMoveMade ? ControlState.Confirm : ControlState.Take, gameData.StackCards.Count);
		}
		else
        {
            ArrangeValueButt.interactable = gameData.CurrentTurnNum > -1;
            ArrangeColorButt.interactable = gameData.CurrentTurnNum > -1;
            SetControlState(ControlState.NotMyTurn, gameData.StackCards.Count);
        }

		if (gameData.IsMultiplayer)
		{
			// Multiplayer pot: coin value × players × (1 − commission), floored; e.g. 100 coins, 4
			// players, 0.1 commission gives 360.
			GameValueText.text = Mathf.FloorToInt(GameSettingsRef.GameValueToCoins(gameData.GameValue) * gameData.Clients.Count * (1f - GameSettingsRef.HouseCommission)).ToString();
		}
		else
		{
			// Single-player prize scales with the opponents: a win of 50 with 4 clients shows 150.
			GameValueText.text = (GameSettingsRef.SinglePlayerGameWin * (gameData.Clients.Count - 1)).ToString();
		}
	}

	internal void SetTimer(float timeRemaining)
	{
		// Any running countdown tween is cancelled first, so two tweens never write TimeRemaining
		// at once.
		if (_timerTweenDesc != null && LeanTween.isTweening(_timerTweenDesc.id))
			LeanTween.cancel(_timerTweenDesc.id);
		// A negative value, such as the -1 from Activate, clears the timer text and its pending
		// TimeOut and starts no countdown.
		if (timeRemaining > -1)
		{
			TimeRemaining = timeRemaining;
			// A linear tween from timeRemaining to 0 over timeRemaining seconds, so the value
			// tracks real seconds and reaches 0 just as TimeOut fires.
			_timerTweenDesc = LeanTween.value(gameObject, x => TimeRemaining = x, timeRemaining, 0f, timeRemaining).setEase(LeanTweenType.linear);
			// Cancelling first leaves at most one pending TimeOut.
			CancelInvoke("TimeOut");
			Invoke("TimeOut", timeRemaining);
		}
		else
		{
			CancelInvoke("TimeOut");
			PlayerTimeLeft.text = string.Empty;
		}
	}

	/// <summary>
	/// Pausing stops the tween and timeout but keeps TimeRemaining, so the display freezes at its
	/// last value.
	/// </summary>
	internal void PauseTimer()
	{
		CancelInvoke("TimeOut");
		if (_timerTweenDesc != null && LeanTween.isTweening(_timerTweenDesc.id))
			LeanTween.cancel(_timerTweenDesc.id);
	}

	public float TimeRemaining
	{
		get
		{
			return _timeRemaining;
		}
		set
		{
			// Ceilings make 4.2 show as 5, and sounds play only when the whole number changes: 0
			// plays TimerEnded, 1 to 5 play TimerLastSeconds.
			int xInt = Mathf.CeilToInt(value);
			// Read before _timeRemaining is overwritten, so the comparison is against the previous
			// value.
			int xPreviousInt = Mathf.CeilToInt(_timeRemaining);
			if (xInt != xPreviousInt)
            {
                if (xInt == 0)
                    SoundMaster.PlaySound(SoundMaster.SoundName.TimerEnded);
                else if (xInt < 6)
                    SoundMaster.PlaySound(SoundMaster.SoundName.TimerLastSeconds);
			}
            
			PlayerTimeLeft.text = xInt.ToString();
			_timeRemaining = value;
		}
	}

    private enum ControlState
    {
        Take,
        Confirm,
        NotMyTurn
    }

    /// <summary>
    /// Take and final-round buttons are mutually exclusive by tile count: an empty stack shows the
    /// final-round button instead. The count is also written to StackCountText, which
    /// SetCurrentButtonDisabled reads later.
    /// </summary>
    private void SetControlState(ControlState controlState, int remainingTiles)
	{
		switch (controlState)
		{
			case ControlState.NotMyTurn:
                if (remainingTiles > 0)
                { 
				TakeTileButton.gameObject.SetActive(true);
				TakeTileButton.interactable = false;
				FinalRoundButton.gameObject.SetActive(false);
                }
                else
                {
                    FinalRoundButton.gameObject.SetActive(true);
                    FinalRoundButton.interactable = false;
                    TakeTileButton.gameObject.SetActive(false);
                }
                UndoButton.gameObject.SetActive(false);
				ConfirmButton.gameObject.SetActive(false);
                break;
            case ControlState.Take:
                if (remainingTiles > 0)
                { 
                TakeTileButton.gameObject.SetActive(true);
                TakeTileButton.interactable = true;
                FinalRoundButton.gameObject.SetActive(false);
                }
                else
                {
                    FinalRoundButton.gameObject.SetActive(true);
                    FinalRoundButton.interactable = true;
                    TakeTileButton.gameObject.SetActive(false);
                }
                UndoButton.gameObject.SetActive(false);
				ConfirmButton.gameObject.SetActive(false);
			break;
			case ControlState.Confirm:
				TakeTileButton.gameObject.SetActive(false);
				TakeTileButton.interactable = false;
                FinalRoundButton.gameObject.SetActive(false);
                UndoButton.gameObject.SetActive(true);
				ConfirmButton.gameObject.SetActive(true);
			break;
		}

		StackCountText.text = remainingTiles.ToString();
	}

	/// <summary>
	/// Chooses between the buttons from the shown stack text, which depends on SetControlState
	/// having written it.
	/// </summary>
	private void SetCurrentButtonDisabled()
    {
		if(StackCountText.text == "0")
		{
			FinalRoundButton.gameObject.SetActive(true);
			FinalRoundButton.interactable = false;
			TakeTileButton.gameObject.SetActive(false);
			UndoButton.gameObject.SetActive(false);
			ConfirmButton.gameObject.SetActive(false);
		}
		else
        {
			TakeTileButton.gameObject.SetActive(true);
			TakeTileButton.interactable = false;
			FinalRoundButton.gameObject.SetActive(false);
			UndoButton.gameObject.SetActive(false);
			ConfirmButton.gameObject.SetActive(false);
		}
	}

    internal void SetPauseEnabled(bool enabled)
    {
        PauseButtonCont.gameObject.SetActive(enabled);
    }

    /// <summary>
    /// When time runs out, all move buttons are disabled; no move is sent.
    /// </summary>
    private void TimeOut()
	{
		SetCurrentButtonDisabled();
	}

	/// <summary>
	/// Closes the menu instantly, then asks to leave with true; BackToMenu passes false.
	/// </summary>
	public void LeaveHandle()
	{
		CloseMenu(false);
        ELeaveRequested(true);
	}

    /// <summary>
    /// The first back press requests leaving and marks the popup active; the next press hides the
    /// latest popup and clears the mark.
    /// </summary>
    public void BackButtonClicked()
    {
        if (_leaveGamePopupActive)
        {
            PopupView.Instance.HideLatestPopup(); 
            _leaveGamePopupActive = false;
        }
        else
        {
            LeaveHandle();
            _leaveGamePopupActive = true;
        }
    }

	public void BackToMenu()
	{
		CloseMenu(false);
		ELeaveRequested(false);
    }

	/// <summary>
	/// Raises the leave request first, then the play event chosen by the last game type.
	/// </summary>
	public void PlayAgainHandle()
	{
		ELeaveRequested(false);
		if (_lastGameIsMultiplayer)
			EPlayNow();
		else
			ESinglePlay();
	}

	/// <summary>
	/// Each move handler sends a MovesData with only TypeOfMove set.
	/// </summary>
	public void TakeHandle()
	{
		MovesData xMD = new MovesData();
		xMD.TypeOfMove = MovesData.MoveType.TakeTile;
		EMoveMade(xMD);
	}

	public void ConfirmHandle()
	{
		MovesData xMD = new MovesData();
		xMD.TypeOfMove = MovesData.MoveType.Confirm;
		EMoveMade(xMD);
	}

    public void UndoHandle()
    {
        MovesData xMD = new MovesData();
        xMD.TypeOfMove = MovesData.MoveType.UndoMove;
        EMoveMade(xMD);
    }

	public void ArrangeByColorHandle()
	{
		MovesData xMD = new MovesData();
		xMD.TypeOfMove = MovesData.MoveType.ArrangeByColor;
		EMoveMade(xMD);
	}

	public void ArrangeByValueHandle()
	{
		MovesData xMD = new MovesData();
		xMD.TypeOfMove = MovesData.MoveType.ArrangeByValue;
		EMoveMade(xMD);
	}

	public void PauseHandle()
	{
		EPauseClicked(true);
	}

	public void UnpauseHandle()
	{
		EPauseClicked(false);
	}

	public void DoAIMove()
	{
		MovesData xMD = new MovesData();
		xMD.TypeOfMove = MovesData.MoveType.AI;
		EMoveMade(xMD);
	}

	/// <summary>
	/// Fills one row per client in list order; extra rows are hidden with alpha 0 and stay active;
	/// i % 2 == 0 flags alternate rows.
	/// </summary>
	internal void SetGameOver(GameData gameData)
	{
		for (int i = 0; i < GameOverItems.Length; i++)
		{
			if (i < gameData.Clients.Count)
			{
				GameOverItems[i].EntryCanvasGroup.alpha = 1f;
                GameOverItems[i].Fill(gameData.Clients[i].EndOfGameRank, gameData.Clients[i].PlayersName, gameData.Clients[i].EndOfGameScore, gameData.Clients[i].EndOfGameXP, gameData.Clients[i].EndOfGameCoins, i % 2 == 0);
                // The coin icon keeps its current state only when coins are implemented; otherwise
                // it is hidden.
                GameOverItems[i].CoinIcon.gameObject.SetActive(GameOverItems[i].CoinIcon.gameObject.activeSelf && GameSettingsRef.ImplementsCoins);
                GameOverItems[i].CoinsEarnedText.gameObject.SetActive(GameSettingsRef.ImplementsCoins);
            }
			else
            {
				GameOverItems[i].EntryCanvasGroup.alpha = 0f;
            }
		}

        _lastGameIsMultiplayer = gameData.IsMultiplayer;
	}

	/// <summary>
	/// Each new notification restarts the 3.5 s hide timer, so only the last one's timer counts.
	/// </summary>
	public void InGameNotification(string status)
	{
		NotificationCont.gameObject.SetActive(true);
		NotificationText.text = status;
		CancelInvoke("HideNotification");
		Invoke("HideNotification", 3.5f);
	}

	public void HideNotification()
	{
		NotificationCont.gameObject.SetActive(false);
	}

	public void OpenMenu()
	{
		// The open position is the closed one lowered by the menu height minus 10: y 0 with height
		// 200 opens to -190.
		Vector2 xNewPos = new Vector2(_menuOriginalPosition.x, _menuOriginalPosition.y - TopRightMenu.rect.height + 10);
		float xTime = 0.3f;
		LeanTween.value(gameObject, x => TopRightMenu.anchoredPosition = x, TopRightMenu.anchoredPosition, xNewPos, xTime);
		OpenMenuButton.gameObject.SetActive(false);
		CloseMenuButton.gameObject.SetActive(true);
	}

	/// <summary>
	/// With animate false the menu snaps to its closed position with no tween.
	/// </summary>
	public void CloseMenu(bool animate = true)
	{
		Vector2 xNewPos = _menuOriginalPosition;
		float xTime = 0.3f;
		if (animate)
			LeanTween.value(gameObject, x => TopRightMenu.anchoredPosition = x, TopRightMenu.anchoredPosition, xNewPos, xTime);
		else
			TopRightMenu.anchoredPosition = _menuOriginalPosition;
		OpenMenuButton.gameObject.SetActive(true);
		CloseMenuButton.gameObject.SetActive(false);
	}

	public void SoundPressed()
	{
		GameSettingsRef.SoundsOn = !GameSettingsRef.SoundsOn;
		UpdateSoundButtonText();
	}

	private void UpdateSoundButtonText()
	{
		// The "sound" label gets the translated "on" or "off" word, with a leading space.
		SoundButtonText.text = TranslateUtil.Translate("sound", TranslateUtil.TextStyleName.Title, null, null, " " + TranslateUtil.Translate(SoundsString()));
	}

	private string SoundsString()
	{
		if (GameSettingsRef.SoundsOn)
			return "on";
		return "off";
	}

	/// <summary>
	/// Read-and-clear: the first read returns the total and resets it, so a second read gives 0;
	/// negative values are stored as 0.
	/// </summary>
	internal int ProfileXPAddition
	{
		get
		{
			int xXP = _endOfGameXP;
			_endOfGameXP = 0;
			return xXP;
		}
		set
		{
			_endOfGameXP = Mathf.Max(value, 0);
		}
	}

	internal int ProfileCoinsAddition
	{
		get
		{
			int xCoins = _endOfGameCoins;
			_endOfGameCoins = 0;
			return xCoins;
		}
		set
		{
			_endOfGameCoins = Mathf.Max(value, 0);
		}
	}

	/// <summary>
	/// Over 2 s the banner rises by Screen.height / 1.3 along the curve, fading in over about 0.29
	/// s and out over 0.2 s from about 1.78 s.
	/// </summary>
	internal void PlayFinalRoundAnimation()
	{
        SoundMaster.PlaySound(SoundMaster.SoundName.FinalRound);
		FinalRoundText.text = TranslateUtil.Translate("finalround");
		Vector2 xNewPos = new Vector2(_finalRoundOriginalPosition.x, _finalRoundOriginalPosition.y + Screen.height / 1.3f);
		float xTime = 2f;
		LeanTween.value(gameObject, x => FinalRoundTextBG.anchoredPosition = x, FinalRoundTextBG.anchoredPosition, xNewPos, xTime).setEase(FinalRoundAnimationCurve).setOnComplete(()=> FinalRoundTextBG.anchoredPosition = _finalRoundOriginalPosition);
        LeanTween.value(gameObject, x => FinalRoundCanvasGroup.alpha = x, 0f, 1f, xTime/7f);
        LeanTween.value(gameObject, x => FinalRoundCanvasGroup.alpha = x, 1f, 0f, xTime/10f).setDelay(xTime - xTime/9f) ;

    }

    /// <summary>
    /// Values here pair with GameScreenGameObject entries to choose which screen object is shown.
    /// </summary>
    public enum GameScreenName
	{
		InitializingGame = 0,
		MasterWaitingForPlayersWithoutStart = 1,
		MasterWaitingForPlayersWithStart = 2,
		SlaveWaitingForPlayers = 3,
		GameOver = 4,
		GamePaused = 5,
        NoScreens = 6

	}

    /// <summary>
    /// Set by ShowScreen and read by MakeScreenVisible, including its delayed call.
    /// </summary>
    private GameScreenName _currentScreen;


    /// <summary>
    /// Links a screen name to its GameObject so GameScreens can be set up per entry.
    /// </summary>
    [System.Serializable]
    public class GameScreenGameObject
    {
        public GameScreenName GameScreenNameRef;
        public GameObject GameObjectRef;
    }
}
