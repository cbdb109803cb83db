/*
 * Gives the scene's components the values that a scene's inspector would hold, in two passes
 * around SceneBuilder.Fill. Prefill runs first and sets prefabs, sprites, textures and
 * fixed-length arrays of empty slots. Fill then keeps those values, and for each empty slot it
 * adds a blank placeholder child. Apply runs after Fill and sets settings, names, geometry and
 * translation data. It also moves placeholders under the screens, popups and buttons that hold
 * them, and hides the screens and popups. Apply relies on the placeholders that Fill created, so
 * the call order must be Prefill, Fill, Apply.
 */
using System.IO;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The inspector values that Unity's scene would hold, in one plain place: settings, levels, computer
/// players' names and avatars, the table's geometry, the lobby's counts, prefabs and the translation data.
/// </summary>
public static class Inspector
{
    /// <summary>Before the scene is filled: the prefabs, and the rows, seats and buttons that lists hold.</summary>
    public static void Prefill(SceneBuilder scene)
    {
        ImageURLLoader images = scene.Get<ImageURLLoader>();
        // Six sprites, named avatar0 to avatar5.
        images.PreloadedAvatars = Sprites("avatar", 6);
        images.LoadingAnimationPrefab = scene.Prefab<RectTransform>("LoadingAnimation");

        DebugAndTest console = scene.Get<DebugAndTest>();
        console.ButtonPrefab = scene.Prefab<Toggle>("DebugFilterButton");
        // Fill skips components outside the game's assembly, so the prefab Toggle gets no
        // placeholder graphic; one is added here.
        console.ButtonPrefab.targetGraphic = console.ButtonPrefab.gameObject.AddComponent<Image>();
        console.ButtonPrefab.isOn = true;

        AvatarView avatars = scene.Get<AvatarView>();
        // Each call builds three frames (MaleFrame0 to MaleFrame2, each with a Button) with the
        // avatar image inside. Apply later registers each frame as the button for its avatar URL.
        avatars.MaleAvatarImages = Images(avatars, "Male", 3);
        avatars.FemaleAvatarImages = Images(avatars, "Female", 3);

        scene.Get<LobbyView>().RoomPrefab = scene.Prefab<LobbyRoomView>("LobbyRoom");
        // Fill replaces an array that is non-empty and holds only nulls with one placeholder child
        // per slot. These three null toggles therefore become three placeholder Toggles, which
        // Apply groups and labels.
        scene.Get<LobbyView>().BettingLevelButtons = new Toggle[3];
        scene.Get<InviteFriendsView>().FriendEntryPrefab = scene.Prefab<FriendsEntryView>("FriendEntry");
        scene.Get<ShopView>().ProductViewPrefab = scene.Prefab<ProductView>("Product");
        scene.Get<RateUsView>().RateUsButtons = new Button[5];
        // Both arrays take their length from GameDataManipulator.AVALIBLE_SEATS, so there is one
        // seat view and one end-of-game row per seat.
        scene.Get<GameView2D>().Seats = new GameSeatView[GameDataManipulator.AVALIBLE_SEATS];
        scene.Get<GameView2D>().GameOverItems = new EndGameEntryView[GameDataManipulator.AVALIBLE_SEATS];

        GameView3D table = scene.Get<GameView3D>();
        GameObject tile = new GameObject("Tile");
        // Prefabs is held inactive, so the tile never shows itself.
        tile.transform.SetParent(scene.Prefabs.transform);
        tile.AddComponent<MeshRenderer>().material = new Material();
        table.TilePrefab = tile;
        // Textures are named tile0 upward, one more than Card.NUM_OF_CARDS_TYPES.
        table._tilesTexture = Textures(Card.NUM_OF_CARDS_TYPES + 1);
    }

    /// <summary>After the scene is filled: the values.</summary>
    public static void Apply(SceneBuilder scene)
    {
        GameSettings settings = scene.Get<GameSettings>();
        settings.LocalStorageVersion = "1";
        settings.PhotonVersion = "1.0";
        settings.SingleTurnTimeDefault = GameData.TurnTimeType.Unlimited;
        settings.SinglePlayersNumDefault = 4;
        settings.MultiTurnTimeDefault = GameData.TurnTimeType.Midium;
        settings.MultiGameValueDefault = GameData.GameValueType.High;
        settings.LanguageDefault = TranslateUtil.LanguageName.English;
        settings.SoundsOnDefault = true;
        settings.DifficultyLevelDefault = 1;
        settings.AllowSharing = true;
        settings.MaxFacebookFriends = 50;
        settings.RetryFindRoomCount = 3;
        settings.ClientServerTimeDiffTolerance = 2;
        settings.TurnEndGraceTime = 2;
        settings.FacebookTimeout = 10;
        settings.PhotonConnectionTimeout = 10;
        settings.PhotonEnterLobbyTimeout = 10;
        settings.LoginTimeout = 15;
        settings.EndGameXPAddition = new[] { 50, 30, 20, 10 };
        settings.SinglePlayerGameWin = 100;
        settings.MidValueEntranceCost = 500;
        settings.HighValueEntranceCost = 2000;
        settings.LowValueGoldCost = 100;
        settings.MidValueGoldCost = 500;
        settings.HighValueGoldCost = 2000;
        settings.HouseCommission = 0.1f;
        settings.LevelUpReward = 500;
        settings.GameTimes = new[] { 30, 60, 120 };
        settings.AIAdditionTime = 5;
        settings.DealTime = 2;
        settings.TurnsToKickInactivePlayer = 2;
        settings.TimeToRestartFullyDisconnectedGame = 60;
        settings.TimeToNotifyTimeoutOfRestartFullyDisconnectedGame = 30;

        // Ten ascending XP thresholds.
        scene.Get<XPToLevelConverter>().Levels = new[] { 100, 250, 450, 700, 1000, 1400, 1900, 2500, 3200, 4000 };

        NonHumanPlayerInfoGenerator players = scene.Get<NonHumanPlayerInfoGenerator>();
        players.MaleAvatarURLs = new[] { "avatars/male1.png", "avatars/male2.png", "avatars/male3.png" };
        players.FemaleAvatarURLs = new[] { "avatars/female1.png", "avatars/female2.png", "avatars/female3.png" };
        players.MaleAINames = new[] { "Adam", "Ben", "Carl", "David" };
        players.FemaleAINames = new[] { "Anna", "Bella", "Clara", "Dana" };
        players.SpecialMaleAINames = new[] { "Captain" };
        players.SpecialFemaleAINames = new[] { "Duchess" };
        // Each decoration holds a {0} slot for a name; with string.Format, "*{0}*" and "Adam" give
        // "*Adam*".
        players.NameDecorations = new[] { "*{0}*", "~{0}~" };
        // Each preset avatar's frame is the button that chooses its URL; the scene's EventSystem selects it.
        new GameObject("EventSystem", typeof(UnityEngine.EventSystems.EventSystem)).transform.SetParent(scene.Root.transform);
        AvatarView avatars = scene.Get<AvatarView>();
        // The loop uses the male array's length for both lists. The male and female image and URL
        // arrays must therefore all be equally long (three here), or an index goes out of range.
        for (int i = 0; i < avatars.MaleAvatarImages.Length; i++)
        {
            // The key matches what Program.Click looks up ("AvatarView.ChooseAvatar
            // avatars/male1.png"). The image's parent is the frame that Images gave a Button.
            scene.Buttons["AvatarView.ChooseAvatar " + players.MaleAvatarURLs[i]] = avatars.MaleAvatarImages[i].transform.parent.gameObject;
            scene.Buttons["AvatarView.ChooseAvatar " + players.FemaleAvatarURLs[i]] = avatars.FemaleAvatarImages[i].transform.parent.gameObject;
        }
        scene.Get<LobbyView>().MaxVisibleRooms = 10;
        scene.Get<LobbyView>().MinVisibleRooms = 6;

        scene.Get<MasterClient>().AIBoardSizeRatio = 4f;
        scene.Get<MasterClient>().MinimalBoardSizeRatio = 2.6f;

        DebugAndTest console = scene.Get<DebugAndTest>();
        GameView3D table = scene.Get<GameView3D>();
        table.GameCamera.transform.position = new Vector3(0, 0, -10);
        table.StackLocation = new Vector3(1800, 900, 0);
        table.GridRackRightStep = new Vector2(40, 0);
        table.GridDownStep = new Vector2(0, -60);
        table.RackDownStep = new Vector2(0, -60);
        table.EnemiesLocation = new[] { new Vector2(1800, 500), new Vector2(960, 1050), new Vector2(100, 500) };
        table.Tilesize = new Vector2(40, 60);
        table.BoardScanPadding = 1;
        table.DealPathPosition = new Vector3(960, 540, 0);
        // Example: 160, 400, 1760, 1000 gives a 1600 by 600 rectangle with its bottom-left corner
        // at (160, 400).
        Place(table.BoardPlayArea, 160, 400, 1760, 1000);
        // A 1200 by 160 rectangle with its bottom-left corner at (360, 40).
        Place(table.RackPlayArea.rectTransform, 360, 40, 1560, 200);

        TranslateUtil translations = scene.Get<TranslateUtil>();
        // The XML is read from Data/English.xml under the application's base directory. If the
        // file is missing, File.ReadAllText throws and the scene build stops.
        translations.TranslationXMLs = new[]
        {
            new TranslateUtil.LanguageNameObject
            {
                Language = TranslateUtil.LanguageName.English,
                File = new TextAsset(File.ReadAllText(Path.Combine(System.AppContext.BaseDirectory, "Data", "English.xml"))) { name = "English" }
            }
        };

        // Views that live inside a menu screen or a popup, so they show, start and stop with it. The
        // scene is saved with its screens and popups hidden.
        foreach (MenuView.MenuScreenGameObject screen in scene.Get<MenuView>().MenuScreens)
        {
            screen.ScreenInst.SetActive(false);
            // The screen's enum value indexes ScreenViews. MenuScreenName values must run from 0
            // in the same order as that array, or the lookup picks the wrong views or goes out of
            // range.
            foreach (System.Type view in ScreenViews[(int)screen.MenuScreenNameRef])
            {
                // Moving the view's GameObject under the screen makes it active only while that
                // screen is active.
                scene.Singletons[view].transform.SetParent(screen.ScreenInst.transform);
            }
        }
        PopupView popups = scene.Get<PopupView>();
        foreach (PopupView.PopupNameGameObject popup in popups.Popups)
        {
            popup.GameObjectRef.SetActive(false);
        }
        // Each template button's label becomes its child.
        Under(popups.PopupTemplateLeftButton.gameObject, popups.PopupTemplateLeftButtonText);
        Under(popups.PopupTemplateMiddleButton.gameObject, popups.PopupTemplateMiddleButtonText);
        Under(popups.PopupTemplateRightButton.gameObject, popups.PopupTemplateRightButtonText);
        // Popup finds the entry by name. Fill's NewArray made one entry per PopupName value, so
        // the lookup finds it.
        scene.Get<InviteFriendsView>().transform.SetParent(Popup(popups, PopupView.PopupName.InviteFriends));
        popups.LevelUpButtonTranslate.transform.SetParent(Popup(popups, PopupView.PopupName.LevelUp));
        popups.LevelUpButtonTranslate.gameObject.AddComponent<Text>();
        popups.GuestPopupContentTranslate.transform.SetParent(Popup(popups, PopupView.PopupName.GuestSignUp));
        popups.GuestPopupContentTranslate.gameObject.AddComponent<Text>();

        LoginView login = scene.Get<LoginView>();
        // The login screens are indexed by the LoginScreenName value, as Fill created one screen
        // per enum value in enum order.
        Under(login.LoginScreens[(int)LoginView.LoginScreenName.EmailSignUp].ScreenInst, login.SignUpNameInput, login.SignUpEmailInput, login.SignUpPasswordInput);
        Under(login.LoginScreens[(int)LoginView.LoginScreenName.EmailSignIn].ScreenInst, login.SignInEmailInput, login.SignInPasswordInput);
        Under(login.LoginScreens[(int)LoginView.LoginScreenName.PasswordRecovery].ScreenInst, login.RecoveryEmailInput);
        login.EmptyFieldNotice.text = "Please fill in every field";

        // The strip's name, level and coins sit on its online and offline buttons, one copy showing.
        ProfileStrip strip = scene.Get<ProfileStrip>();
        Under(strip.PlayerNameAndImageButton.gameObject, strip.NameText, strip.LevelText, strip.XPText);
        Under(strip.OfflinePlayerNameAndImageButton.gameObject, strip.OfflineNameText, strip.OfflineLevelText, strip.OfflineXPText);
        Under(strip.CoinsButton.gameObject, strip.CoinsText);
        Under(strip.OfflineCoinsButton.gameObject, strip.OfflineCoinsText);

        // The leave-game popup holds its text and its Yes button.
        Under(Popup(scene.Get<PopupView>(), PopupView.PopupName.LeaveGameBeforeParticipationFee).gameObject, scene.Get<PopupView>().LeaveGamePopupContentText, scene.Get<PopupView>().LeaveGameYesButton);

        // The stakes sit in their containers (hidden without coins); a lobby seat holds its player's name and level.
        LobbyRoomView room = scene.Get<LobbyView>().RoomPrefab;
        // The stake amount sits in its container, so hiding the container hides the amount.
        Under(room.BetAmountContainer.gameObject, room.BetAmount);
        Under(scene.Get<CreateGameView>().GameValueContainer.gameObject, scene.Get<CreateGameView>().GameValueButtonText);
        foreach (LobbySeatView seat in room.Players)
        {
            Under(seat.PlayerDataContainer.gameObject, seat.PlayerName, seat.PlayerLevel);
        }
        // The stake toggles are one group; each tells the lobby when it changes.
        ToggleGroup stakes = scene.Get<LobbyView>().gameObject.AddComponent<ToggleGroup>();
        // The handler below subscribes to each toggle that Prefill's three slots became.
        foreach (Toggle stake in scene.Get<LobbyView>().BettingLevelButtons)
        {
            stake.group = stakes;
            // In C# each foreach iteration captures its own stake, so each listener passes its own
            // toggle. The listener ignores the new value and so also fires when a toggle turns
            // off.
            stake.onValueChanged.AddListener(on => scene.Get<LobbyView>().SelectBettingLevel(stake));
        }

        // Each star button holds its full-star image; each stake toggle its name and its coins.
        foreach (Button star in scene.Get<RateUsView>().RateUsButtons)
        {
            // A placeholder child named FullStar under each star button.
            new GameObject("FullStar").transform.SetParent(star.transform);
        }
        foreach (Toggle stake in scene.Get<LobbyView>().BettingLevelButtons)
        {
            new GameObject("Name", typeof(Text)).transform.SetParent(stake.transform);
            new GameObject("Coins", typeof(Text)).transform.SetParent(stake.transform);
        }
        // The console starts closed: no height, its test buttons hidden.
        console.DebugBackground.gameObject.AddComponent<Image>();
        // With anchorMin.y at 1 the console has no height. Program.Show lists DebugAndTest only
        // while anchorMin.y is below 1, so a closed console stays out of the listing.
        console.DebugBackground.GetComponent<RectTransform>().anchorMin = new Vector2(0, 1);
        console.TestButtons.SetActive(false);
        // Four message types, each paired with its same-named Unity colour.
        console.ButtColorCombinations = new[]
        {
            new DebugAndTest.ButtColorCombination { MessageTypeRef = DebugAndTest.MessageType.Red, ColorRef = Color.red },
            new DebugAndTest.ButtColorCombination { MessageTypeRef = DebugAndTest.MessageType.Green, ColorRef = Color.green },
            new DebugAndTest.ButtColorCombination { MessageTypeRef = DebugAndTest.MessageType.Blue, ColorRef = Color.blue },
            new DebugAndTest.ButtColorCombination { MessageTypeRef = DebugAndTest.MessageType.Yellow, ColorRef = Color.yellow }
        };

        // Each seat sizes itself through its layout element; each end-of-game row is an image on the
        // GameOver screen; the toast's text sits in its (hidden) container.
        GameView2D hud = scene.Get<GameView2D>();
        foreach (GameSeatView seat in hud.Seats)
        {
            seat.gameObject.AddComponent<LayoutElement>();
            // Moves each seat's Tiles under its TilesContainer.
            Under(seat.TilesContainer.gameObject, seat.Tiles);
        }
        foreach (EndGameEntryView row in hud.GameOverItems)
        {
            row.gameObject.AddComponent<Image>();
            // Each row moves under the GameOver entry of GameScreens.
            row.transform.SetParent(System.Array.Find(hud.GameScreens, s => s.GameScreenNameRef == GameView2D.GameScreenName.GameOver).GameObjectRef.transform);
        }
        hud.NotificationText.transform.SetParent(hud.NotificationCont.transform);
        // Hiding the container also hides the notification text, which is now its child.
        hud.NotificationCont.gameObject.SetActive(false);

        foreach (SoundMaster.SoundNameClip sound in scene.Get<SoundMaster>().Sounds)
        {
            // Each clip's name becomes its SoundName value as text.
            sound.ClipRef.name = sound.SoundNameRef.ToString();
        }
    }

    /// <summary>The views each menu screen holds, by MenuView.MenuScreenName.</summary>
    private static readonly System.Type[][] ScreenViews =
    {
        new System.Type[0], new[] { typeof(SettingsView) }, new[] { typeof(ShopView) }, new[] { typeof(AvatarView) },
        new[] { typeof(AboutView), typeof(PrivacyView) }, new System.Type[0], new[] { typeof(RateUsView) },
        new[] { typeof(GameRulesView) }, new[] { typeof(CreateGameView) }
    };

    /// <summary>
    /// Moves every given component's GameObject under the target object, keeping their order.
    /// </summary>
    private static void Under(GameObject screen, params Component[] parts)
    {
        foreach (Component part in parts)
        {
            part.transform.SetParent(screen.transform);
        }
    }

    private static Transform Popup(PopupView popups, PopupView.PopupName name)
    {
        // The entry whose PopupNameRef matches the given name. Array.Find returns null when there
        // is none, and this would then throw.
        return System.Array.Find(popups.Popups, p => p.PopupNameRef == name).GameObjectRef.transform;
    }

    /// <summary>Puts a screen-space rectangle at (left, bottom)-(right, top).</summary>
    private static void Place(RectTransform rect, float left, float bottom, float right, float top)
    {
        // With anchors and pivot at the bottom-left, the position is the rectangle's bottom-left
        // corner and sizeDelta is its full size.
        rect.anchorMin = Vector2.zero;
        rect.anchorMax = Vector2.zero;
        rect.pivot = Vector2.zero;
        rect.sizeDelta = new Vector2(right - left, top - bottom);
        rect.position = new Vector3(left, bottom, 0);
    }

    private static Sprite[] Sprites(string name, int count)
    {
        Sprite[] sprites = new Sprite[count];
        for (int i = 0; i < count; i++)
        {
            // Names run from name0 to name(count-1).
            sprites[i] = new Sprite { name = name + i };
        }
        return sprites;
    }

    private static Texture[] Textures(int count)
    {
        Texture[] textures = new Texture[count];
        for (int i = 0; i < count; i++)
        {
            // Each texture is a blank 1 by 1 Texture2D.
            textures[i] = new Texture2D(1, 1) { name = "tile" + i };
        }
        return textures;
    }

    /// <summary>Avatar images, each inside a frame image as AvatarView expects.</summary>
    private static Image[] Images(Component owner, string name, int count)
    {
        Image[] images = new Image[count];
        for (int i = 0; i < count; i++)
        {
            GameObject frame = new GameObject(name + "Frame" + i);
            frame.transform.SetParent(owner.transform);
            frame.AddComponent<Image>();
            frame.AddComponent<Button>();
            GameObject image = new GameObject(name + i);
            image.transform.SetParent(frame.transform);
            // The inner image is returned, so image.transform.parent is the clickable frame.
            images[i] = image.AddComponent<Image>();
        }
        return images;
    }
}
