/*
 * Keeps this client's copy of the room's GameData in step with the multiplayer master and drives
 * the 2D and 3D views from it. Init wires the handlers to view and master events.
 * GameDataChangedHandler compares each new GameData with the cached _gameData to choose a full
 * refresh, a rearrange or a timer update, charges the entry fee on start, and computes ranks,
 * scores, coins and XP on end. Local moves are validated and applied before being sent, and
 * _turnEndedOnSlaveButNotOnMaster carries a turn-ending move into the next master update.
 */
using UnityEngine;
using UnityEngine.Events;
using System;
using System.Collections.Generic;
using System.Linq;

/// <summary>
/// Slaves registration and communication with MultiplayerMaster
/// </summary>

public class SlaveClient : GameDataManipulator 
{
	public LocalStorage LocalStorageRef;
	public GameView3D GameView3DRef;
	public GameView2D GameView2DRef;
	public DatabaseMaster DatabaseMasterRef;

	#region Private members

	/// <summary>
	/// Set by PlayerMoveHandler and cleared at the end of every GameDataChangedHandler call, so it
	/// affects exactly one update.
	/// </summary>
	bool _turnEndedOnSlaveButNotOnMaster; //If this is turned on, the next game data change forces a whole view refresh

	#endregion

	#region Events

	/// <summary>
	/// Raised only by LeaveGame, with both arguments true.
	/// </summary>
	public event Action<bool, bool> ELeaveGame;

	#endregion

	//init
	public override void Init()
	{
		// base.Init runs first; afterwards moves from either view reach PlayerMoveHandler and
		// master updates reach GameDataChangedHandler.
		base.Init();
		GameView3DRef.EPlayerClickedATile += CardSelectedHandler;
		GameView3DRef.ETilesHoverBoard += TilesHoverHandle;
		GameView3DRef.EMoveMade += PlayerMoveHandler;
		GameView2DRef.EMoveMade += PlayerMoveHandler; 
		GameView2DRef.ELeaveRequested += LeaveGameRequested;
		MultiplayerMasterRef.EGameDataChanged += GameDataChangedHandler; 
	}

	/// <summary>
	/// With the cache cleared, the next master update takes the first-data path: a whole refresh
	/// without animation.
	/// </summary>
	internal void Reset()
	{
		_gameData = null;
		GameView2DRef.SetTimer(-1);
	}


	//handler - gets the new game data from the master
	void GameDataChangedHandler()
	{
		GameData newGameData = MultiplayerMasterRef.GetRoomGameData();

		bool viewWholeRefresh = false;
		bool doChangeGameData = false;
		bool doArrange = false;
		bool doUpdateTimers = false;
		bool skipAnimation = false;

		// First data after Init or Reset: the cache is set to the new data itself, so the
		// comparisons below find no difference and only these forced flags apply.
		if (_gameData == null)
		{
			viewWholeRefresh = true;
			doChangeGameData = true;
			skipAnimation = true;
			doUpdateTimers = false;
			_gameData = newGameData;
		}


		//--// on disconnection / game closed by master

		if (newGameData == null) 
		{
			// A null GameData clears both the cached and the locally saved game.
			LocalStorageRef.SavedGameData = null;
			_gameData = null;
		}
		else 
		{
			//--// update whole view (set client num of racks, etc.)
			
			//--// update players if changed
			newGameData.SetRackPositionsFromLocalData(_gameData, MultiplayerMasterRef.GetPlayerID());

			// A change of state or turn number, or a turn already ended locally, forces a whole
			// refresh, and any whole refresh also counts as changed data.
			viewWholeRefresh |= newGameData.State != _gameData.State ||
				newGameData.CurrentTurnNum != _gameData.CurrentTurnNum || 
				_turnEndedOnSlaveButNotOnMaster;
			doChangeGameData |= newGameData.MasterID != _gameData.MasterID || viewWholeRefresh;
			
			//find these changes
			//new game data follows local players changes
			if (_gameData.Clients.Count != newGameData.Clients.Count)
			{
				doArrange = true;
			}

			//client made a move
			for (int i = 0; i < newGameData.Clients.Count; i++)
			{
				if (_gameData.ClientsByIDs.ContainsKey(newGameData.Clients[i].ID))
				{
					// Only a strictly higher move number counts as new; PlayerMoveHandler bumps
					// the local number for accepted moves, so the master echoing the same move
					// does not re-apply it. A client missing from the cache always counts as a
					// change.
					doChangeGameData |= newGameData.ClientsByIDs[newGameData.Clients[i].ID].CurrentMoveNum > _gameData.ClientsByIDs[newGameData.Clients[i].ID].CurrentMoveNum;
				}
				else
				{
					doChangeGameData = true;
				}
			}

			//pausing / resuming
			doUpdateTimers |= !(newGameData.IsPaused == _gameData.IsPaused);

			// Both flags are computed before the cache is replaced below, because gameJustStarted
			// compares old and new state; gameJustFinished looks only at the new state.
			bool gameJustStarted = _gameData.State == GameData.GameState.WaitingForPlayer && newGameData.State == GameData.GameState.Ongoing;
			bool gameJustFinished = newGameData.State == GameData.GameState.Ended;

			if (doChangeGameData || doArrange || doUpdateTimers)
			{
				// The cache is replaced only when something relevant changed; otherwise the older
				// GameData stays.
				_gameData = newGameData;
				//--// save timers data if needed
				SaveTimersData();
			}

			if (gameJustStarted)
			{
				if (_gameData.IsMultiplayer)
				{
					// Multiplayer games charge the game value in coins once, on the step from
					// WaitingForPlayer to Ongoing.
					DatabaseMasterRef.ModifyCoins(-GameSettingsRef.GameValueToCoins(_gameData.GameValue));
					DatabaseMasterRef.IncreasePlayedGamesCount(true);
				}
				else
					DatabaseMasterRef.IncreasePlayedGamesCount(false);
			}

			if (gameJustFinished)
			{
				int totScoreDiff = 0;
				int numOfWinners = 1;
				int coinsToWin = 0;

				for (int i = 0; i < _gameData.Clients.Count; i++)
				{
					_gameData.Clients[i].EndOfGameScore = 0;
					_gameData.Clients[i].EndOfGameCoins = 0;
					_gameData.Clients[i].EndOfGameRank = 0;
					for (int ii = 0; ii < _gameData.CardsByPlayerID[_gameData.Clients[i].ID].Count; ii++)
					{
						Card c = _gameData.CardsByPlayerID[_gameData.Clients[i].ID][ii];

						// Scores are negative: each card left costs its Value plus one and a Joker
						// costs JOKER_VALUE, so Values 4 and 9 left give -15.
						_gameData.Clients[i].EndOfGameScore -= !c.IsJoker ? c.Value + 1 : JOKER_VALUE;
					}
				}

				//set victories by scores
				_gameData.Clients.Sort(delegate(GameClient a, GameClient b) {
               		// Descending by score, so the least negative client comes first.
               		return b.EndOfGameScore - a.EndOfGameScore;
           		} );

				int currentRank = 0;
				// Dense ranking from the second client: a tie shares the previous rank and each
				// new score adds one. Clients tied with the first stay at rank 0 and add to
				// numOfWinners; every other score is summed into totScoreDiff.
				for (int i = 1; i < _gameData.Clients.Count; i++)
				{
					if (_gameData.Clients[i].EndOfGameScore != _gameData.Clients[i - 1].EndOfGameScore)
						currentRank++;

					//while first players has no victories, increment number of winners
					if (currentRank == 0)
						numOfWinners++;
					else
						totScoreDiff += _gameData.Clients[i].EndOfGameScore;

					//set the client's rank
					_gameData.Clients[i].EndOfGameRank = currentRank;
				}

				//set coins, if any
				if (_gameData.IsMultiplayer)
					coinsToWin = Mathf.FloorToInt(GameSettingsRef.GameValueToCoins(_gameData.GameValue) * _gameData.Clients.Count * (1 - GameSettingsRef.HouseCommission));
				else
					coinsToWin = GameSettingsRef.SinglePlayerGameWin * (_gameData.Clients.Count - 1);

				// Winnings and the losers' score total are split among winners, rounded up.
				// Example: a coin value of 100, four clients and a commission of 0.25 give a pot
				// of 300, so two winners get 150 each. Scores 0, 0, -25 give totScoreDiff -25,
				// ceiled to -12, so each winner ends at +12.
				coinsToWin = Mathf.CeilToInt((float)coinsToWin / numOfWinners);
				totScoreDiff = Mathf.CeilToInt((float)totScoreDiff / numOfWinners);
				for (int i = 0; i < _gameData.Clients.Count; i++)
				{
					// XP is looked up by rank, so EndGameXPAddition needs an entry for every rank
					// up to the client count minus one.
					_gameData.Clients[i].EndOfGameXP = GameSettingsRef.EndGameXPAddition[_gameData.Clients[i].EndOfGameRank];
					if (_gameData.Clients[i].EndOfGameRank == 0)
					{
						_gameData.Clients[i].EndOfGameScore -= totScoreDiff;
						_gameData.Clients[i].EndOfGameCoins = coinsToWin;
					}
				}

				GameView2DRef.SetGameOver(_gameData);

				DatabaseMasterRef.ModifyXP(_gameData.ClientsByIDs[MultiplayerMasterRef.GetPlayerID()].EndOfGameXP);
				GameView2DRef.ProfileXPAddition = _gameData.ClientsByIDs[MultiplayerMasterRef.GetPlayerID()].EndOfGameXP;

				int gameValue = (_gameData.IsMultiplayer ? GameSettingsRef.GameValueToCoins(_gameData.GameValue) : 0);
				// Adds back the entry fee charged at start to give the coin total before the game,
				// while the total after adds this client's winnings; both are read before the
				// ModifyCoins call below.
				int prevCoins = DatabaseMasterRef.Player.GoldCoins + gameValue;

				AnalyticsMaster.SendMoneyEvent(prevCoins, (DatabaseMasterRef.Player.GoldCoins + _gameData.ClientsByIDs[MultiplayerMasterRef.GetPlayerID()].EndOfGameCoins),
					DatabaseMasterRef.Player.TotalGamesPlayed
				);
				
				if (_gameData.ClientsByIDs[MultiplayerMasterRef.GetPlayerID()].EndOfGameCoins > 0)
				{
					DatabaseMasterRef.ModifyCoins(_gameData.ClientsByIDs[MultiplayerMasterRef.GetPlayerID()].EndOfGameCoins);
					GameView2DRef.ProfileCoinsAddition = _gameData.ClientsByIDs[MultiplayerMasterRef.GetPlayerID()].EndOfGameCoins;

					SoundMaster.PlaySound(SoundMaster.SoundName.Win, false);
				}
				else
					SoundMaster.PlaySound(SoundMaster.SoundName.Lose, false); 

				//--//

				MultiplayerMasterRef.LeaveRoom();
			}

			// If the master now marks this player as not human, the client leaves and shows the
			// popup instead of updating the view.
			if (!_gameData.ClientsByIDs[MultiplayerMasterRef.GetPlayerID()].IsHuman)
			{
				LeaveGame();
				PopupView.Instance.ShowPopup(PopupView.PopupName.DisconnectedAfter2UnplayedTurns);
			}
			else
			{
				// Only changed or rearranged data redraws, and viewWholeRefresh is passed as the
				// timer-update flag.
				if (doChangeGameData || doArrange)
					ApplyGameDataToView(viewWholeRefresh, skipAnimation);

				//--// update local data
				if (_gameData.State == GameData.GameState.Ongoing)
					LocalStorageRef.SavedGameData = _gameData;
				else
					LocalStorageRef.SavedGameData = null;

				//--// special screens handling

				if (_gameData.State == GameData.GameState.Ongoing && _gameData.IsPaused)
				{
					// A paused ongoing game stores the timer data and freezes the view timer;
					// resuming toggles IsPaused, so doUpdateTimers hides the screen and restarts
					// the timer.
					GameView2DRef.ShowScreen(GameView2D.GameScreenName.GamePaused);
					SaveTimersData();
					GameView2DRef.PauseTimer();
				}
				else if (doUpdateTimers)
				{
					GameView2DRef.ShowScreen(GameView2D.GameScreenName.NoScreens);

					if (_gameData.TurnTime != GameData.TurnTimeType.Unlimited && _gameData.CurrentTurnNum != -1)
						GameView2DRef.SetTimer(TurnTimeRemaning());
				}
			}
		}

		_turnEndedOnSlaveButNotOnMaster = false;
	}

	//handler - tiles hover on board
	void TilesHoverHandle(int posX, int posY, List<Card> selectedCards)
	{
		// Collects the cards next to the hover position in row posY: cardsLeft walks left from
		// posX - 1 and cardsRight walks right from posX itself, each stopping at the first empty
		// cell or selected card. cardsLeft is built nearest first, so its order runs right to
		// left.
		CreateGrid();
		List<Card> cardsLeft = new List<Card>();
		List<Card> cardsRight = new List<Card>();

		int currentLocation;

		//cards left
		currentLocation = posX - 1;
		bool inLoop;
		do
		{
			Card c = _grid[currentLocation][posY];
			inLoop = c != null;
			inLoop &= !selectedCards.Contains(c);
			if (inLoop)
			{
				cardsLeft.Add(_grid[currentLocation][posY]);
				currentLocation--;
			}
		}
		while (inLoop);

		//cards right
		currentLocation = posX;
		inLoop = false;
		do
		{
			Card c = _grid[currentLocation][posY];
			inLoop = c != null;
			inLoop &= !selectedCards.Contains(c);
			if (inLoop)
			{
				cardsRight.Add(_grid[currentLocation][posY]);
				currentLocation++;
			}
		}
		while (inLoop);
	

		GameView3DRef.SetHover(cardsLeft, cardsRight);
	}

	//handler - card selected
	void CardSelectedHandler(Card card)
	{
		// A rack card: the rack is sorted by X position and the card's index is found by CardID,
		// staying 0 if absent, and the selection is the first valid sequence from that index.
		if (card.Location == Card.CardLocation.Player)
		{
			//if clicked on a card on the rack, get the largest sequence included it (from the left).
			List<Card> cardsOnRackSorted = _gameData.CardsByPlayerID[MultiplayerMasterRef.GetPlayerID()];
			CardSort(ref cardsOnRackSorted, CardSortType.XPosition);
			int rackIndex = 0;
			//takes away posible initial perspective index hazard
			for (int i = 0; i < cardsOnRackSorted.Count; i++)
			{
				if (cardsOnRackSorted[i].CardID == card.CardID)
				{
					rackIndex = i;
					break;
				}
			}
			int discardMe;
			GameView3DRef.StartSelection(FindFirstValidSeqFromCardList(cardsOnRackSorted, rackIndex, false, out discardMe).Cards);
		}
		else
		{
			//if clicked on a board card, find the sequence this card belongs to.
			CreateGrid();
			// A board card: the grid is rebuilt, and the first sequence containing the card seeds
			// the selection from the card's index; if no sequence contains it, nothing is
			// selected.
			List<Sequence> allSeq = GetAllSequencesFromRow(-1);
			for (int a = 0; a < allSeq.Count; a++)
			{
				int index = allSeq[a].Cards.IndexOf(card);
				if (index > -1)
				{
					int discardMe;
					GameView3DRef.StartSelection(FindFirstValidSeqFromCardList(allSeq[a].Cards, index, false, out discardMe).Cards);
					break;
				}
			}
		}
	}

	//handler - a move was made (an undo is also a move)
	void PlayerMoveHandler(MovesData movesData)
	{
		// The seat is stamped from this player's client before either path uses it.
		movesData.MoveMakingSeat = _gameData.ClientsByIDs[MultiplayerMasterRef.GetPlayerID()].Seat;

		// AI moves skip local validation and go straight to the master.
		if (movesData.TypeOfMove == MovesData.MoveType.AI)
			MultiplayerMasterRef.TransmitMoveToMaster(movesData);
		else
		{
			//move was made, get the new game data, and validate it against the old one
			MoveValidationState state = ValidateAndApplyMove(movesData, _gameData.TurnTime == GameData.TurnTimeType.Unlimited || TurnTimeRemaning() > 0);

			// Validation is told whether time remains: always with unlimited turn time, otherwise
			// only while TurnTimeRemaning is positive.
			if (state.IsValid)
			{
				ApplyGameDataToView(false);
				// A turn-ending move sets the flag so the master's next update forces a whole
				// refresh.
				_turnEndedOnSlaveButNotOnMaster = state.IsTurnEndingMove;

				//move number increased for local acceptance
				_gameData.ClientsByseats[movesData.MoveMakingSeat].CurrentMoveNum++;
				//transmit move
				MultiplayerMasterRef.TransmitMoveToMaster(movesData);
			}
			else
			{
				// On rejection the 3D view is rearranged from the cached _gameData without
				// animation, and nothing is sent to the master.
				print("Move rejected: " + state.DebugError);

				//--// show slave error
				if (state.ErrorNotification != MoveValidationState.ErrorNotificationType.None)
					GameView2DRef.InGameNotification(GetMoveRejectedString(state.ErrorNotification));

				//invalid movebackup gamedata, and use it locally
				StartCoroutine(GameView3DRef.ArrangeFromGameData(_gameData, MultiplayerMasterRef.GetPlayerID(), true));
			}

			//--// play sound

			switch (movesData.TypeOfMove)
			{
				// Only Confirm's sound depends on validity; TakeTile picks its sound from
				// WasJokerAdded, and move types not listed play nothing.
				case MovesData.MoveType.Confirm:
					if (state.IsValid)
						SoundMaster.PlaySound(SoundMaster.SoundName.EndTurnV);
					else
						SoundMaster.PlaySound(SoundMaster.SoundName.InvalidMove);
					break;
				case MovesData.MoveType.TakeTile:
					SoundMaster.PlaySound( state.WasJokerAdded ? SoundMaster.SoundName.DiscardTileToOpponentsRack : SoundMaster.SoundName.TakeTile);
					break;
				case MovesData.MoveType.UndoMove:
					SoundMaster.PlaySound(SoundMaster.SoundName.Undo);
					break;
				case MovesData.MoveType.ArrangeByValue:
					SoundMaster.PlaySound(SoundMaster.SoundName.ArrangeByValue);
					break;
				case MovesData.MoveType.ArrangeByColor:
					SoundMaster.PlaySound(SoundMaster.SoundName.ArrangeByColor);
					break;
			}
		}
	}

	//ref - returns the relevant string by the rejection error type
	string GetMoveRejectedString(MoveValidationState.ErrorNotificationType errorType)
	{
		// BoardTileToRack returns a fixed English string, the other listed types are translated,
		// and None or any unlisted type gives String.Empty.
		switch(errorType)
		{
			case MoveValidationState.ErrorNotificationType.BoardTileToRack:
				return "Cannot set board tiles on rack!";
			case MoveValidationState.ErrorNotificationType.FirstMeldManipulation:
				return TranslateUtil.Translate("cannotmanipulatesetsonthetableintheinitialmeld", TranslateUtil.TextStyleName.Regular, null, null, null);
			case MoveValidationState.ErrorNotificationType.FirstMeldSum:
				return TranslateUtil.Translate("yourinitialmovemusthaveavalueof30pointsormore", TranslateUtil.TextStyleName.Regular, null, null, null);
			case MoveValidationState.ErrorNotificationType.InvalidBoard:
				return TranslateUtil.Translate("theboardisinvalid", TranslateUtil.TextStyleName.Regular, null, null, null);
		}

		return String.Empty;
	}

	//ref
	void ApplyGameDataToView(bool doUpdateTimerData, bool skipAnimation = false)
	{
		// doUpdateTimerData matters only in Ongoing, where the timer is set while a turn is
		// running with limited time and -1 is passed otherwise, as in the other two states.
		switch (_gameData.State)
		{
			case GameData.GameState.WaitingForPlayer:
				if (_gameData.MasterID == MultiplayerMasterRef.GetPlayerID())
				{
					if (_gameData.Clients.Count == 1)
						GameView2DRef.ShowScreen(GameView2D.GameScreenName.MasterWaitingForPlayersWithoutStart);
					else
						GameView2DRef.ShowScreen(GameView2D.GameScreenName.MasterWaitingForPlayersWithStart);
				}
				else
					GameView2DRef.ShowScreen(GameView2D.GameScreenName.SlaveWaitingForPlayers);

				GameView2DRef.SetTimer(-1);
				GameView2DRef.SetPlayers(_gameData, MultiplayerMasterRef.GetPlayerID());
				GameView2DRef.SetPauseEnabled(false);
				break;
			case GameData.GameState.Ended:
				GameView2DRef.ShowScreen(GameView2D.GameScreenName.GameOver);
				StartCoroutine(GameView3DRef.ArrangeFromGameData(_gameData, MultiplayerMasterRef.GetPlayerID(), true));
				GameView2DRef.SetTimer(-1);

				GameView2DRef.SetPlayers(_gameData, MultiplayerMasterRef.GetPlayerID());
				GameView2DRef.SetPauseEnabled(false);
				break;
			case GameData.GameState.Ongoing:
				GameView2DRef.ShowScreen(GameView2D.GameScreenName.NoScreens);
				GameView3DRef.UpdateRackSize(_gameData.ClientsByIDs[MultiplayerMasterRef.GetPlayerID()].RackWidth, _gameData.ClientsByIDs[MultiplayerMasterRef.GetPlayerID()].RackHeight);
				StartCoroutine(GameView3DRef.ArrangeFromGameData(_gameData, MultiplayerMasterRef.GetPlayerID(), skipAnimation));
				if (doUpdateTimerData)
				{
					if (_gameData.CurrentTurnNum > -1 && _gameData.TurnTime != GameData.TurnTimeType.Unlimited)
						GameView2DRef.SetTimer(TurnTimeRemaning());
					else
						GameView2DRef.SetTimer(-1);
				}
				GameView2DRef.SetPlayers(_gameData, MultiplayerMasterRef.GetPlayerID());
				GameView2DRef.SetPauseEnabled(!_gameData.IsMultiplayer); //single player only
				break;
		}
	}
	
	//ref - saves current timers data
	internal void SaveTimersData()
	{
		// Stores the remaining turn time together with the current local time in ticks, as a
		// string; called on every cache replacement and on pause.
		LocalStorageRef.TimersDataOnQuit = TurnTimeRemaning(); 
		LocalStorageRef.AbsoluteTimeOnQuit = System.DateTime.Now.Ticks.ToString();
	}

	#region Scene managment
	
	//handler
	void LeaveGameRequested(bool doPrompt)
	{
		// With a prompt, an ongoing multiplayer game with coins shows the after-fee popup and
		// anything else the before-fee popup; either popup is handed LeaveGame to call.
		if (doPrompt)
		{
			if (_gameData.State == GameData.GameState.Ongoing &&
				_gameData.IsMultiplayer && GameSettingsRef.ImplementsCoins) 
				PopupView.Instance.ShowPopup(PopupView.PopupName.LeaveGameAfterParticipationFee, LeaveGame);
			else
				PopupView.Instance.ShowPopup(PopupView.PopupName.LeaveGameBeforeParticipationFee, LeaveGame);
		}
		else
			LeaveGame();
	}

	//yes/no inithialied popup - decided to leave
	void LeaveGame()
	{
		GameView2DRef.SetTimer(-1);
		ELeaveGame.Invoke(true, true);
	}

	#endregion
}
