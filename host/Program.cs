using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The host: stands in for Unity loading the scene and for the user's screen and input. It builds
/// the scene, runs frames, and reads typed commands from standard input until its end.
/// </summary>
public class Program
{
    private const string HELP =
        "show | click View.Method [args] | type View.Field text | toggle View n | escape | mouse down|move|up x y | wait seconds | network off|on\n"
        + "| room name players maxPlayers [avatarURL] (another player's table) | join name (another player enters your table) | help";

    public static void Main(string[] args)
    {
        SceneBuilder scene = SceneBuilder.Build();
        Engine.Run(1f);
        Console.WriteLine("Started. " + HELP);

        string line;
        int opened = 0;
        while (!Application.QuitRequested && (line = Console.ReadLine()) != null)
        {
            line = line.Trim();
            if (line.Length == 0 || line.StartsWith("#"))
            {
                continue;
            }
            Console.WriteLine("> " + line);
            try
            {
                Console.Write(Run(scene, line));
                // A URL the game opens would show in the browser.
                foreach (string url in Application.OpenedURLs.Skip(opened))
                {
                    Console.WriteLine("[OpenURL] " + url);
                }
                opened = Application.OpenedURLs.Count;
            }
            catch (Exception e)
            {
                Console.WriteLine("error: " + (e is TargetInvocationException ? e.InnerException : e).Message);
            }
        }
        if (Application.QuitRequested)
        {
            // The game quit itself (Application.Quit), and its OnApplicationQuit has run.
            Console.WriteLine("[Quit]");
            return;
        }
        Engine.ApplicationQuit();
        Engine.Step();
    }

    /// <summary>Runs one command and the frames after it; returns what it prints.</summary>
    public static string Run(SceneBuilder scene, string line)
    {
        string[] words = line.Split(new[] { ' ' }, 3, StringSplitOptions.RemoveEmptyEntries);
        switch (words[0])
        {
            case "show":
                return Show(scene);
            case "click":
                Click(scene, words[1], words.Length > 2 ? words[2] : null);
                break;
            case "type":
                string[] target = words[1].Split('.');
                Component view = View(scene, target[0]);
                InputField field = (InputField)view.GetType().GetField(target[1]).GetValue(view);
                field.text = words.Length > 2 ? words[2] : string.Empty;
                break;
            case "toggle":
                // A tap on the view's n-th toggle (counted from 0, as show lists them).
                Toggle toggle = View(scene, words[1]).GetComponentsInChildren<Toggle>()[int.Parse(words[2])];
                Engine.Execute(() => toggle.isOn = !toggle.isOn);
                break;
            case "escape":
                Input.PressKey(KeyCode.Escape);
                break;
            case "mouse":
                string[] xy = words[2].Split(' ');
                Input.MouseTarget = scene.Get<GameView3D>().gameObject;
                Input.SetMouse(new Vector3(float.Parse(xy[0]), float.Parse(xy[1]), 0), words[1] != "up");
                break;
            case "wait":
                Engine.Run(float.Parse(words[1]));
                return string.Empty;
            case "network":
                PhotonNetwork.NetworkAvailable = words[1] == "on";
                break;
            case "room":
                string[] room = words[2].Split(' ');
                AddRoom(words[1], int.Parse(room[0]), int.Parse(room[1]), room.Length > 2 ? room[2] : "avatars/female1.png");
                break;
            case "join":
                if (!Join(scene, words[1]))
                {
                    return "Refused: " + words[1] + " can't enter (not in a room, or it is full or closed)" + Environment.NewLine;
                }
                break;
            default:
                return HELP + Environment.NewLine;
        }
        // A mouse press, drag or release is quick; holding the button longer is typed as "wait".
        Engine.Run(words[0] == "mouse" ? 0.1f : 0.5f);
        return string.Empty;
    }

    /// <summary>A view by its type name, or a listed row by its type name and place, e.g. ProductView#2.</summary>
    private static Component View(SceneBuilder scene, string name)
    {
        string[] row = name.Split('#');
        return row.Length > 1 ? Rows(scene.Root).Where(c => c.GetType().Name == row[0]).ElementAt(int.Parse(row[1]) - 1)
            : scene.Singletons.Values.First(c => c.GetType().Name == name);
    }

    /// <summary>The active rows listed on screen: the game's components on copies of a prefab.</summary>
    private static IEnumerable<MonoBehaviour> Rows(GameObject under)
    {
        return under.GetComponentsInChildren<MonoBehaviour>()
            .Where(c => c.gameObject.name.EndsWith("(Clone)") && c.GetType().Assembly == typeof(FlowMaster).Assembly);
    }

    private static void Click(SceneBuilder scene, string handler, string argument)
    {
        string[] parts = handler.Split('.');
        Component view = View(scene, parts[0]);
        FieldInfo buttonField = view.GetType().GetField(parts[1]);
        if (buttonField != null && buttonField.FieldType == typeof(Button))
        {
            // A button that the game wires at run time (a popup's Yes, No or OK).
            Engine.Execute(() => ((Button)buttonField.GetValue(view)).onClick.Invoke());
            return;
        }
        MethodInfo method = view.GetType().GetMethods().First(m => m.Name == parts[1]);
        GameObject pressed;
        if (scene.Buttons.TryGetValue(handler + " " + argument, out pressed))
        {
            // Pressing a button selects it, as Unity's EventSystem does.
            UnityEngine.EventSystems.EventSystem.current.SetSelectedGameObject(pressed);
        }
        object[] parameters = method.GetParameters().Select(p =>
            p.ParameterType.IsEnum ? Enum.Parse(p.ParameterType, argument) : Convert.ChangeType(argument, p.ParameterType)).ToArray();
        Engine.Execute(() => method.Invoke(view, parameters));
    }

    /// <summary>The active views, their visible texts and input fields, and the handlers their buttons call.</summary>
    public static string Show(SceneBuilder scene)
    {
        System.Text.StringBuilder screen = new System.Text.StringBuilder();
        foreach (Component view in scene.Singletons.Values.Where(c => c.GetType().Name.EndsWith("View") || c is ProfileStrip || c is GameView2D
            || c is DebugAndTest && ((DebugAndTest)c).DebugBackground.GetComponent<RectTransform>().anchorMin.y < 1))
        {
            List<string> shown = Screens(view).Where(s => s.Value.activeInHierarchy).Select(s => s.Key).ToList();
            if (!view.gameObject.activeInHierarchy || (view is PopupView && shown.Count == 0))
            {
                continue;
            }
            screen.AppendLine("[" + view.GetType().Name + "]" + (shown.Count > 0 ? " " + string.Join(", ", shown) : string.Empty));
            foreach (Text text in view.GetComponentsInChildren<Text>().Where(t => !string.IsNullOrEmpty(t.text)))
            {
                screen.AppendLine("  " + text.name + ": " + text.text.Replace(Environment.NewLine, " "));
            }
            foreach (FieldInfo field in view.GetType().GetFields().Where(f => f.FieldType == typeof(InputField)))
            {
                InputField input = (InputField)field.GetValue(view);
                if (input != null && input.gameObject.activeInHierarchy)
                {
                    screen.AppendLine("  input " + field.Name + ": " + input.text);
                }
            }
            Toggle[] toggles = view.GetComponentsInChildren<Toggle>();
            if (toggles.Length > 0)
            {
                screen.AppendLine("  toggles: " + string.Join(", ", toggles.Select(t => t.isOn ? "on" : "off")));
            }
            IEnumerable<string> handlers = view.GetType().GetMethods(BindingFlags.Public | BindingFlags.Instance)
                .Where(m => m.DeclaringType.Assembly == view.GetType().Assembly && m.ReturnType == typeof(void) && !m.IsSpecialName && m.GetParameters().Length <= 1 && !NotHandlers.Contains(m.Name))
                .Select(m => view.GetType().Name + "." + m.Name + string.Concat(m.GetParameters().Select(p => " <" + p.ParameterType.Name + ">")));
            handlers = handlers.Concat(view.GetType().GetFields().Where(f => f.FieldType == typeof(Button)).Select(f => (Button)f.GetValue(view))
                .Where(b => b.gameObject.activeInHierarchy && b.onClick.ListenerCount > 0).Select(b => view.GetType().Name + "." + b.name));
            if (view is GameView2D)
            {
                handlers = handlers.Concat(new[] { "MasterClient.StartTheGame" });
            }
            screen.AppendLine("  handlers: " + string.Join(", ", handlers));
            foreach (IGrouping<Type, MonoBehaviour> rows in Rows(view.gameObject).GroupBy(r => r.GetType()))
            {
                screen.AppendLine("  rows " + rows.Key.Name + "#1-" + rows.Count() + ": " + string.Join(", ", rows.Key.GetMethods(BindingFlags.Public
                    | BindingFlags.Instance | BindingFlags.DeclaredOnly).Where(m => m.ReturnType == typeof(void) && m.Name != "Fill").Select(m => rows.Key.Name + "#n." + m.Name)));
            }
        }
        GameView3D table = scene.Get<GameView3D>();
        if (table.gameObject.activeInHierarchy)
        {
            screen.Append(Table(table));
        }
        return screen.ToString();
    }

    /// <summary>
    /// The table as the local player sees it: rack and board tiles (value/colour, "J" a joker) at the
    /// screen points a mouse press picks them up from, the board's grid, and the other racks' sizes.
    /// </summary>
    private static string Table(GameView3D table)
    {
        BindingFlags hidden = BindingFlags.NonPublic | BindingFlags.Instance;
        GameData game = (GameData)typeof(GameView3D).GetField("_lastKnownGameData", hidden).GetValue(table);
        string me = (string)typeof(GameView3D).GetField("_lastKnownPlayerID", hidden).GetValue(table);
        GameClient mine = game == null ? null : game.Clients.Find(c => c.ID == me);
        if (mine == null)
        {
            return string.Empty;
        }
        Assets._OriginalGame.Scripts.Game.TileContainer[] tiles = (Assets._OriginalGame.Scripts.Game.TileContainer[])typeof(GameView3D).GetField("_tiles", hidden).GetValue(table);
        Func<Card, string> tile = c => (c.IsJoker ? "J" : (c.Value + 1) + "/" + c.Color) + "@" + (int)tiles[c.CardID].TargetPosition.x + "," + (int)tiles[c.CardID].TargetPosition.y;
        Vector3 origin = (Vector3)typeof(GameView3D).GetMethod("GetBoardWorldPosition", hidden).Invoke(table, new object[] { 0f, 0f });
        GameClient current = game.Clients.Find(c => c.Seat == game.CurrentSeat);
        System.Text.StringBuilder text = new System.Text.StringBuilder();
        text.AppendLine("[Table] " + game.State + ", turn " + game.CurrentTurnNum + " of " + (current != null ? current.PlayersName : "-")
            + ", stack " + game.Cards.Count(c => c.Location == Card.CardLocation.Stack) + ", racks "
            + string.Join(" ", game.Clients.Select(p => p.PlayersName + ":" + game.Cards.Count(c => c.Location == Card.CardLocation.Player && c.OwnerPlayerID == p.ID))));
        text.AppendLine("  rack " + mine.RackWidth + "x" + mine.RackHeight + ": " + string.Join(" ", game.Cards
            .Where(c => c.Location == Card.CardLocation.Player && c.OwnerPlayerID == me).OrderBy(c => c.PositionX).Select(c => "[" + c.PositionX + "]" + tile(c))));
        text.AppendLine("  board " + game.BoardSizeWidth + "x" + game.BoardSizeHeight + ", cell (" + game.BoardSizeX + "," + game.BoardSizeY + ") at "
            + (int)origin.x + "," + (int)origin.y + ", steps " + table.GridRackRightStep.x + "," + table.GridDownStep.y);
        foreach (IGrouping<int, Card> row in game.Cards.Where(c => c.Location == Card.CardLocation.Board).OrderBy(c => c.PositionX).GroupBy(c => c.PositionY).OrderBy(r => r.Key))
        {
            text.AppendLine("  row " + row.Key + ": " + string.Join(" ", row.Select(c => "(" + c.PositionX + ")" + tile(c))));
        }
        return text.ToString();
    }

    /// <summary>A view's screens or popups: the entries of its (name, object) lists.</summary>
    private static IEnumerable<KeyValuePair<string, GameObject>> Screens(Component view)
    {
        foreach (FieldInfo field in view.GetType().GetFields().Where(f => f.FieldType.IsArray && f.FieldType.GetElementType().GetField("GameObjectRef") != null
            || f.FieldType.IsArray && f.FieldType.GetElementType().GetField("ScreenInst") != null))
        {
            foreach (object entry in (Array)field.GetValue(view))
            {
                FieldInfo[] parts = entry.GetType().GetFields();
                yield return new KeyValuePair<string, GameObject>(parts.First(p => p.FieldType.IsEnum).GetValue(entry).ToString(),
                    (GameObject)parts.First(p => p.FieldType == typeof(GameObject)).GetValue(entry));
            }
        }
    }

    private static readonly HashSet<string> NotHandlers = new HashSet<string> { "Init", "Activate", "Deactivate" };

    /// <summary>
    /// Another player enters the local player's room, as a joining copy of the game on a screen like
    /// this one would: it carries the player properties that MultiplayerMaster sets (id, seat 0, board
    /// ratio, name, avatar, level 1) and never sends a move. False if there is no room or it is full.
    /// </summary>
    private static bool Join(SceneBuilder scene, string name)
    {
        object boardRatio = typeof(MultiplayerMaster).GetMethod("GetBoardSizeRat", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(scene.Get<MultiplayerMaster>(), null);
        return PhotonNetwork.inRoom && PhotonNetwork.room.AddPlayer(new ExitGames.Client.Photon.Hashtable
            { { "ID", "PL_" + name }, { "s", 0 }, { "r", boardRatio }, { "n", name }, { "u", "avatars/female1.png" }, { "l", 1 } }) != null;
    }

    /// <summary>
    /// Another player's table waiting for players, as the lobby lists it: High stake, 30 s turns, the
    /// given number of players (named after the table, with that avatar) and the table's size.
    /// </summary>
    private static void AddRoom(string name, int players, int maxPlayers, string avatarURL)
    {
        List<string> keys = new List<string> { "s", "v", "t" };
        ExitGames.Client.Photon.Hashtable properties = new ExitGames.Client.Photon.Hashtable { { "s", "WaitingForPlayer" }, { "v", "High" }, { "t", "Short" } };
        for (int i = 0; i < players; i++)
        {
            keys.AddRange(new[] { "c.[" + i + "]n", "c.[" + i + "]u", "c.[" + i + "]s", "c.[" + i + "]l" });
            properties.Add("c.[" + i + "]n", name + (i + 1));
            properties.Add("c.[" + i + "]u", avatarURL);
            properties.Add("c.[" + i + "]s", i);
            properties.Add("c.[" + i + "]l", i + 1);
        }
        PhotonNetwork.Server.AddRoom(name, properties, keys.ToArray(), maxPlayers, players);
    }
}
