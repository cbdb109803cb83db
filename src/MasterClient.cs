/*
 * Acts as the game host once this client becomes master. It loads the room's data, restores a
 * saved game or creates a new one. It then owns seating, dealing, turn timers and AI play, pushing
 * each change to the room through UpdateGameDataInRoom. Events subscribed in Init drive the flow:
 * connects and disconnects edit the seat list while waiting, and moves are validated and applied.
 * In multiplayer an Invoke adds an AI player every AIAdditionTime until the seats are full, which
 * starts the game. Turn timeouts use Invoke, and the AI coroutines stop once _stopAllTimers is
 * set.
 */
using UnityEngine;
using System.Collections.Generic;
using System;
using System.Collections;

public class MasterClient: GameDataManipulator
{
	/// <summary>
	/// DealToClients hands each client this many cards from the front of the shuffled array, so
	/// Cards.Length must be at least clients × 14.
	/// </summary>
	public static int CARDS_TO_DEAL = 14;
	public NonHumanPlayerInfoGenerator NonHumanPlayerInfoGeneratorRef;
	public LocalStorage LocalStorageRef;
	public DatabaseMaster DatabaseMasterrRef;
	public float AIBoardSizeRatio;
	public float MinimalBoardSizeRatio;

	/// <summary>
	/// Upper bound in seconds on any wait before an AI move, even while tweens are still running.
	/// </summary>
	private float MAX_EXECUTION_DELAY_TIME = 3;
	private float MIN_EXECUTION_DELAY_TIME = 0.5f;
	/// <summary>
	/// Shared stop flag checked by every AI coroutine loop. StopAllTimers sets it, and DoAITurn and
	/// DelayedAIMove clear it before they run.
	/// </summary>
	private bool _stopAllTimers = false;
	private MovesData move;

	public MasterClient():base()
	{
	}


	public override void Init ()
	{
		base.Init ();
		MultiplayerMasterRef.EBecameMaster += BecameMasterHandler;
		MultiplayerMasterRef.EPlayerConnected += PlayerConnectedHandler;
		MultiplayerMasterRef.EPlayerDisconnected += PlayerDisconnectedHandler;
		MultiplayerMasterRef.EMoveMade += ClientMoveHandler;
	}

	/// <summary>
	/// State is set to WaitingForPlayer before the local player is added, because AddNewGameClient
	/// refuses clients in any other state. In single player the loop starts at 1 because the local
	/// player already fills one place: a SinglePlayersNum of 4 adds 3 AI players.
	/// </summary>
	private void CreateNewGame(GameData.GameValueType gameValue, GameData.TurnTimeType multiTurnTime, bool isMultiplayer)
	{
		_gameData = new GameData();
		_gameData.IsMultiplayer = isMultiplayer;
		_gameData.State = GameData.GameState.WaitingForPlayer;
		AddNewGameClient(MultiplayerMasterRef.GetPlayerID(), 0, MultiplayerMasterRef.GetBoardSizeRat(), true, DatabaseMasterrRef.Player.FullName, DatabaseMasterrRef.Player.ImageUrl, Mathf.FloorToInt(XPToLevelConverter.GetLevelFromXP(DatabaseMasterrRef.Player.XP))); 
		_gameData.GameValue = gameValue;
		if (isMultiplayer)
		{
			_gameData.TurnTime = multiTurnTime;
			ResetNewAITimerTick();
		}
		else
		{
			_gameData.TurnTime = GameSettingsRef.SingleTurnTime;
			for (int i=1;i<GameSettingsRef.SinglePlayersNum;i++)
			{
				AddNewAIPlayer();
			}
		}
	}

	/// <summary>
	/// Dealing sets the game to Ongoing and starts the timers, so the room update and the analytics
	/// event that follow carry the started game.
	/// </summary>
	public void StartTheGame()
	{
		DealToClients();
		MultiplayerMasterRef.UpdateGameDataInRoom(_gameData);
		AnalyticsMaster.SendGameEvent(_gameData);
	}

	/// <summary>
	/// A repeated connect for an ID already seated adds nothing, but the room data is still pushed.
	/// Only an actual new client restarts the AI timer, and that may start the game if the seats
	/// are now full.
	/// </summary>
	void PlayerConnectedHandler (string id, int seatNum, float boardRatio, string playerName, string playersImageURL, int playersLevel)
	{
		bool playerAlreadyIn = false;
		for (int i=0;i<_gameData.Clients.Count;i++)
		{
			if (_gameData.Clients[i].ID == id) {playerAlreadyIn = true; break;}
		}
		if (!playerAlreadyIn)
		{
			GameClient newClient = AddNewGameClient(id, seatNum, boardRatio, true, playerName, playersImageURL, playersLevel);
			if (newClient != null) ResetNewAITimerTick();
		}
		MultiplayerMasterRef.UpdateGameDataInRoom(_gameData);
	}

	/// <summary>
	/// Once the game has started, a disconnected player keeps their seat and nothing is pushed.
	/// </summary>
	void PlayerDisconnectedHandler (string id)
	{
		//If game hadent started , remove player
		if (_gameData.State == GameData.GameState.WaitingForPlayer)
		{
			for(int i=0; i<_gameData.Clients.Count;i++)
			{
				if (_gameData.Clients[i].ID == id)
				{
					_gameData.Clients.RemoveAt(i);
					_gameData.FinalizeAction();
				}
			}
			UpdateMaxPlayersLimit();
			MultiplayerMasterRef.UpdateGameDataInRoom(_gameData);
		}
	}

	/// <summary>
	/// The room's human limit is the free seats left after AI players: if AVALIBLE_SEATS were 4
	/// with one AI seated, MaxPlayers becomes 3.
	/// </summary>
	private void UpdateMaxPlayersLimit()
	{
		int NonHumanPlayersNum =0;
		for (int i =0; i<_gameData.Clients.Count; i++)
		{
			if (!_gameData.Clients[i].IsHuman) NonHumanPlayersNum++;
		}
		MultiplayerMasterRef.MaxPlayers = GameDataManipulator.AVALIBLE_SEATS - NonHumanPlayersNum;
	}

	/// <summary>
	/// On a switchover the room's game data is taken as is, and the AI timer resumes only for a
	/// multiplayer game still waiting. Otherwise a locally saved game wins over a new one, and a
	/// room MaxPlayers above 1 means multiplayer. A saved single-player game that is running is
	/// resumed paused. Its turn end is set to server time plus the seconds left at quit, unless
	/// that value is -1 or less. An ended game is neither timed nor pushed.
	/// </summary>
	void BecameMasterHandler (bool fromSwitchover, float timeRemainingOnQuit)
	{
		_gameData = MultiplayerMasterRef.GetRoomGameData();
		if (fromSwitchover)
		{
			if (_gameData.IsMultiplayer)
			{
					if (_gameData.State == GameData.GameState.WaitingForPlayer)
					{
						ResetNewAITimerTick();
					}
			}
		}
		else
		{
			GameData savedGame = LocalStorageRef.SavedGameData;
			if (savedGame == null)
			{
				bool multi = (MultiplayerMasterRef.MaxPlayers > 1);
				if (multi)
				{
					CreateNewGame(MultiplayerMasterRef.GetRoomValue(), MultiplayerMasterRef.GetRoomTurnTime(), true);
				}
				else
				{
					CreateNewGame(GameData.GameValueType.Low, GameData.TurnTimeType.Unlimited, false);
				}	
			}
			else
			{
				_gameData = savedGame;
				if (!_gameData.IsMultiplayer && _gameData.State == GameData.GameState.Ongoing)
				{
					if (timeRemainingOnQuit > -1)
					{
						_gameData.EndOfCurrentTurnServerTime = MultiplayerMasterRef.GetServerTime()+ timeRemainingOnQuit;
					}
					if (!_gameData.IsPaused)
					{
						_gameData.IsPaused = true;
					}
					// Recording the pause start lets SetPauseSingle(false) shift the turn end by
					// the time spent away.
					_gameData.StartOfPause = DateTime.Now.Ticks;
				}
			}
		}
		_gameData.MasterID = MultiplayerMasterRef.GetPlayerID();

		if (_gameData.State != GameData.GameState.Ended)
		{
			if (_gameData.State == GameData.GameState.Ongoing)
			{
				StartTurnTimerAndAI();
			}
			MultiplayerMasterRef.UpdateGameDataInRoom(_gameData);		
		}
	}

	/// <summary>
	/// Acts only on an ongoing single-player game. Pausing stops all timers and stamps the pause
	/// start, and unpausing returns early unless the game is actually paused.
	/// </summary>
	internal void SetPauseSingle(bool isPaused)
	{
		if ((_gameData.State == GameData.GameState.Ongoing) && (!_gameData.IsMultiplayer))
		{
			if (isPaused)
			{
				StopAllTimers();
				_gameData.StartOfPause = DateTime.Now.Ticks;
			}
			else
			{
				if (_gameData.IsMultiplayer || (!_gameData.IsPaused)) return; 
				{
					if ((_gameData.TurnTime != GameData.TurnTimeType.Unlimited) || (_gameData.CurrentTurnNum == -1))
					{
						//If we are in unlimited turn time, 
						//we must keep track of unlimited time running on the intial placement
						//(because in this game type, we dont know when this turn ends)
						_gameData.EndOfCurrentTurnServerTime += ((DateTime.Now.Ticks - _gameData.StartOfPause) / (double)TimeSpan.TicksPerSecond);
					}
				}
			}
			_gameData.IsPaused = isPaused;
			MultiplayerMasterRef.UpdateGameDataInRoom(_gameData);
			if (!isPaused)
			{
				StartTurnTimerAndAI();
			}
		}
	}

	/// <summary>
	/// Returns null when the seats are full, the game is not waiting, or no free seat is found. The
	/// board is reset to its minimal height, and its width is recomputed each time a client joins.
	/// A taken wanted seat falls back to the lowest free seat. Adding an AI player lowers the
	/// room's human limit.
	/// </summary>
	private GameClient AddNewGameClient(string id, int wantedSeat, float boardRatio, bool isHuman, string playerName, string playersImageURL, int playersLevel)
	{
		if ((_gameData.Clients.Count == GameDataManipulator.AVALIBLE_SEATS) || (_gameData.State != GameData.GameState.WaitingForPlayer)) return null;
		GameClient client = new GameClient();
		client.IsHuman = isHuman;
		client.ID = id;
		client.FirstMeldPlaced = false;
		client.RackWidth = MIN_RACK_WIDTH;
		client.RackHeight = RACK_HEIGHT; 
		// Small board ratios are raised to MinimalBoardSizeRatio.
		client.BoardSizeRatio = Mathf.Max(boardRatio,MinimalBoardSizeRatio);
		client.IsFinalRound = false;
		_gameData.BoardSizeY = _boardStartY;
		_gameData.BoardSizeHeight= MINIMAL_BOARD_ROW_COUNT;
		_gameData.BoardSizeX = _boardStartX;
		_gameData.BoardSizeWidth = GetBoardWidthFromHeightAndClients(_gameData.BoardSizeHeight);
		client.PlayersName = playerName;
		client.PlayersImageURL = playersImageURL;
		client.PlayersLevel = playersLevel;
		int availableSeat = -1;
		if (!_gameData.IsSeatTaken(wantedSeat))
		{
			availableSeat = wantedSeat;
		}
		else
		{
			for (int i =0;i<GameDataManipulator.AVALIBLE_SEATS;i++)
			{
				if (!_gameData.IsSeatTaken(i))
				{
					availableSeat = i;
					break;
				}
			}
		}
		if (availableSeat > -1)
		{
			_gameData.Clients.Add(client);
			client.Seat = availableSeat;
			_gameData.FinalizeAction();
			if (!isHuman) UpdateMaxPlayersLimit();
			return client;
		}
		return null;
	}

	/// <summary>
	/// The integer Range excludes its upper bound, so IDs run from AI_100000 to AI_999998 and
	/// levels from 3 to 14. Asking for seat 0 lets AddNewGameClient place the AI in the lowest free
	/// seat.
	/// </summary>
	private void AddNewAIPlayer()
	{
		NonHumanPlayerInfoGenerator.GenderName Gender = UnityEngine.Random.value >= 0.5f ? NonHumanPlayerInfoGenerator.GenderName.Female : NonHumanPlayerInfoGenerator.GenderName.Male;
		AddNewGameClient("AI_" + UnityEngine.Random.Range(100000,999999), 0, AIBoardSizeRatio, false, NonHumanPlayerInfoGeneratorRef.GetAIName(Gender), NonHumanPlayerInfoGeneratorRef.GetRandomAvatar(Gender), UnityEngine.Random.Range(3,15));
	}

	/// <summary>
	/// Invoked by name. It adds an AI player only while the game is still waiting, then always
	/// reschedules itself.
	/// </summary>
	private void AddNewAITimerTick()
	{
		if ((_gameData != null) && (_gameData.State == GameData.GameState.WaitingForPlayer))
		{
			AddNewAIPlayer();
			MultiplayerMasterRef.UpdateGameDataInRoom(_gameData);
		}
		ResetNewAITimerTick();
	}

	private void ResetNewAITimerTick()
	{
		// Cancelling first keeps at most one addition pending. In single player nothing is
		// scheduled.
		CancelInvoke("AddNewAITimerTick");
		if(_gameData.IsMultiplayer)
		{
			if (_gameData.Clients.Count < GameDataManipulator.AVALIBLE_SEATS)
			{
				Invoke("AddNewAITimerTick", GameSettingsRef.AIAdditionTime);
			}
			else
			{
				StartTheGame();
			}	
		}
	}

	/// <summary>
	/// Each card index is inserted at a random position among 0..Count, which yields a random
	/// ordering used to reassign the card IDs. Cards are then dealt in array order: with 2 clients,
	/// cards 0–13 go to the first client and 14–27 to the second, at rack positions 0–13 in row 0.
	/// Everything else stays in the stack. The first seat is chosen at random.
	/// </summary>
	public void DealToClients()
	{
		int theRacksCardsCounter = 0;
		List<int> CardsIDs = new List<int>();
		for (int i =0; i < _gameData.Cards.Length; i++)
		{
			int insertionPos = UnityEngine.Random.Range(0,CardsIDs.Count + 1);
			CardsIDs.Insert(insertionPos, i);
			theRacksCardsCounter++;
		}
		for (int j=0; j < _gameData.Cards.Length; j++)
		{
			_gameData.Cards[j].SetID(CardsIDs[j]);
			_gameData.Cards[j].Location = Card.CardLocation.Stack;
			_gameData.Cards[j].LocationAtStart = Card.CardLocation.Stack;
		}
		theRacksCardsCounter = 0;
		for (int clientCounter =0; clientCounter < _gameData.Clients.Count; clientCounter++)
		{
			for (int i =0; i < MasterClient.CARDS_TO_DEAL; i++)
			{
				_gameData.Cards[theRacksCardsCounter].Location = Card.CardLocation.Player;
				_gameData.Cards[theRacksCardsCounter].LocationAtStart = Card.CardLocation.Player;
				_gameData.Cards[theRacksCardsCounter].OwnerPlayerID = _gameData.Clients[clientCounter].ID;
				_gameData.Cards[theRacksCardsCounter].PositionX = i;
				_gameData.Cards[theRacksCardsCounter].PositionXAtStart = i;
				_gameData.Cards[theRacksCardsCounter].PositionY = 0;
				_gameData.Cards[theRacksCardsCounter].PositionYAtStart = 0;
				_gameData.Cards[theRacksCardsCounter].MoveType = Card.MovmentType.Deal;
				theRacksCardsCounter++;
			}
			_gameData.Clients[clientCounter].InactiveTurns = 0;
			_gameData.Clients[clientCounter].CurrentMoveNum = 0;
		}

		_gameData.CurrentSeat = _gameData.Clients[UnityEngine.Random.Range(0,_gameData.Clients.Count)].Seat;

		_gameData.FinalizeAction();
		// The game becomes Ongoing only after the deal is finalized, and only then are the turn
		// end time and the timers set.
		_gameData.State = GameData.GameState.Ongoing;
		SetTurnEndTime(true);
		StartTurnTimerAndAI();
	}

	private void ClientMoveHandler (MovesData move)
	{	
		// AI moves carry no card data: the AI turn is computed anew for the given seat.
		if (move.TypeOfMove == MovesData.MoveType.AI)
		{
			DoAITurn(move.MoveMakingSeat, false);
		}
		else
		{
			StartCoroutine(CheckMoveValidity(move));
		}
	}
	/// <summary>
	/// Shared result slot, written by both CheckMoveValidity and ThreadedValidation.
	/// </summary>
	MoveValidationState validationState;
	/// <summary>
	/// Resets the mover's inactive turns, then yields frames until the shared validationState is
	/// set. A valid move increments CurrentMoveNum. Moves that only rearrange the rack are not
	/// pushed to the room. A turn-ending move restarts the timers, and a move that ends the game
	/// stops them. Rejected moves are only printed.
	/// </summary>
	IEnumerator CheckMoveValidity (MovesData move)
	{
		GameClient client = _gameData.ClientsByseats[move.MoveMakingSeat];
		client.InactiveTurns = 0;
		validationState = ValidateAndApplyMove(move, true);
		while (validationState == null)
		{
			yield return null;
		}
		if (validationState.IsValid)
		{
			client.CurrentMoveNum ++;
			if (!validationState.IsRackOnlyMove)
			{
				MultiplayerMasterRef.UpdateGameDataInRoom(_gameData);
				if (_gameData.State == GameData.GameState.Ongoing)
				{
					if (validationState.IsTurnEndingMove)
					{
						StartTurnTimerAndAI();
					}
				}
				else
				{
					StopAllTimers();
				}
			}
		}
		else
		{
			print("Move rejected: " + validationState.DebugError);
		}
	}

	void ThreadedValidation (MovesData move)
	{
		validationState = ValidateAndApplyMove(move, true);
	}

	/// <summary>
	/// Clears the stop flag so that the new ExecuteAiMoves coroutine can run.
	/// </summary>
	private void DoAITurn(int seat, bool addConfirmationMove)
	{
		_stopAllTimers = false;
		List<AIMove> Moves = CalculateAIMoves(seat, addConfirmationMove);
		StartCoroutine(ExecuteAiMoves(Moves, _gameData.ClientsByseats[seat]));
	}

	/// <summary>
	/// The first move waits until at least 1 s has passed since the turn began. In a 60 s turn with
	/// 59.5 s left, 0.5 s has passed, so it waits another 0.5 s. That wait is skipped when
	/// timefromStart is -100 or lower. Each move then waits while the game is paused, and then for
	/// a random 0.7–1.5 s or for running tweens, capped at MAX_EXECUTION_DELAY_TIME. The loop ends
	/// when the game stops being Ongoing or the timers are stopped.
	/// </summary>
	IEnumerator ExecuteAiMoves(List<GameDataManipulator.AIMove> aiMoves, GameClient client)
	{
		//Decide if the AI should perform an extremely long first action , unlimited or limited turns
		float timeRemaining = TurnTimeRemaning();
		float timefromStart = GameSettingsRef.GameTimeValueToTime(_gameData.TurnTime) - timeRemaining; 
		float minimalInitialDelay = 1;
		float targetTime = Time.time + minimalInitialDelay - timefromStart;
		while (!_stopAllTimers)
		{
			if ((timefromStart > -100) && (Time.time < targetTime))
			{
				yield return null;
			}
			else
			{
				break;
			}
		}
		int i = 0;
		while ((i < aiMoves.Count) && (_gameData.State == GameData.GameState.Ongoing) && (!_stopAllTimers))
		{	
			while(_gameData.IsPaused)
			{
				yield return null;
			}
			float delayBeforeMove = UnityEngine.Random.Range(0.7f, 1.5f);
			float startTime = Time.time;
			while (!_stopAllTimers)
			{
				if (((Time.time - startTime < delayBeforeMove) || RummiTweener.AnyTweensRunning()) && (Time.time - startTime < MAX_EXECUTION_DELAY_TIME))
				{
					yield return null;
				}
				else
				{
					break;
				}
			}
			if (!_stopAllTimers)
			{
				ClientMoveHandler(AIMoveToClientMove(aiMoves[i]));
			}
			else
			{
				yield break;
			}
			i++;
		}
	}

	//Turn Time----------------------------------------------------------------
	private void StartTurnTimerAndAI()
	{
		CancelInvoke("TurnTimeout");
		if (!_gameData.IsPaused)
		{
			if ((_gameData.TurnTime == GameData.TurnTimeType.Unlimited) || (TurnTimeRemaning() + GameSettingsRef.TurnEndGraceTime > 0))
			{
				if (_gameData.CurrentTurnNum > -1)
				{
					if ((_gameData.TurnTime == GameData.TurnTimeType.Unlimited) || TurnTimeRemaning() > 10)
					{
						if (!_gameData.ClientsByseats[_gameData.CurrentSeat].IsHuman)
						{
							StartCoroutine(DelayedAIMove());
						}
					}
				}
				if ((_gameData.CurrentTurnNum == -1) || (_gameData.TurnTime != GameData.TurnTimeType.Unlimited))
				{
					Invoke("TurnTimeout", TurnTimeRemaning()  + GameSettingsRef.TurnEndGraceTime);
				}
			}
			else //Client connected in mid turn and time is already up
			{
				TurnTimeout();
			}
		}
	}

	/// <summary>
	/// Waits at least MIN_EXECUTION_DELAY_TIME and while tweens run, for no more than
	/// MAX_EXECUTION_DELAY_TIME, then plays the current seat with a confirmation move added.
	/// </summary>
	IEnumerator DelayedAIMove()
	{
		float startTime = Time.time;
		_stopAllTimers = false;
		while (!_stopAllTimers)
		{
			if ((RummiTweener.AnyTweensRunning() || ((Time.time - startTime) < MIN_EXECUTION_DELAY_TIME)) && (Time.time - startTime < MAX_EXECUTION_DELAY_TIME))
			{
				yield return null;
			}
			else
			{
				break;
			}
		}
		if (!_stopAllTimers)
		{
			DoAITurn(_gameData.CurrentSeat, true);
		}
	}

	/// <summary>
	/// At timeout the master first tries to confirm the current seat's move. If that confirmation
	/// is rejected, the player draws a card and the turn ends. The initial placement turn simply
	/// ends. The result is pushed, and the next turn is timed if the game goes on.
	/// </summary>
	void TurnTimeout()
	{
		if (_gameData.CurrentTurnNum > -1)
		{
			MovesData TimeOutMove = new MovesData();
			TimeOutMove.TypeOfMove = MovesData.MoveType.Confirm;
			TimeOutMove.MoveMakingSeat = _gameData.CurrentSeat;
			if (!ValidateAndApplyMove(TimeOutMove, true).IsValid)
			{
				DealCardToCurrentPlayer();
				EndTurn();
			}
		}
		else
		{
			EndTurn();
		}
		MultiplayerMasterRef.UpdateGameDataInRoom(_gameData);
		if (_gameData.State == GameData.GameState.Ongoing)
			StartTurnTimerAndAI();
	}

	/// <summary>
	/// Stops the AI-addition and timeout invokes, and stops the AI coroutines at their next check.
	/// </summary>
	internal void StopAllTimers()
	{
		CancelInvoke("AddNewAITimerTick");
		CancelInvoke("TurnTimeout");
		_stopAllTimers = true;
	}

	/// <summary>
	/// Sends the game analytics event when ending the turn ends the game.
	/// </summary>
	protected override void EndTurn ()
	{
		base.EndTurn ();
		if (_gameData.State == GameData.GameState.Ended)
		{
			AnalyticsMaster.SendGameEvent(_gameData);
		}
	}

	/// <summary>
	/// Validation can also end the game, so the same analytics check follows it.
	/// </summary>
	override protected MoveValidationState ValidateAndApplyMove(MovesData movesData, bool slaveHasTimeOrMaster)
	{
		MoveValidationState ValidationState = base.ValidateAndApplyMove(movesData, slaveHasTimeOrMaster);
		if (_gameData.State == GameData.GameState.Ended)
		{
			AnalyticsMaster.SendGameEvent(_gameData);
		}
		return ValidationState;
	}
}
