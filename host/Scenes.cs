// The scenes Unity would load from its scene files, built in code through the stand-in's build list.
// Fields are set by name, as Unity's scene loader sets the values saved in a scene; art and sound are
// blank named placeholders. Every interactable stands within reach of the player's starting spot.
using System;
using System.IO;
using DrameLor.Framework.Audio;
using DrameLor.Framework.Core.Events;
using DrameLor.Framework.Core.Lifecycle;
using DrameLor.Framework.Core.SceneManagement;
using Unity.Cinemachine;
using UnityEngine;
using UnityEngine.InputSystem;
using UnityEngine.UI;

/// <summary>
/// Builds each scene's objects in code when the engine loop loads that scene. Register maps scene
/// names to builders, and Program.cs calls it before starting the loop on MainMenu.
/// </summary>
public static class Scenes
{
    public const string MainMenu = "MainMenu";
    public const string Final = "Final";
    /// <summary>
    /// The scenes chain through the next-scene fields: MainMenu to Level1, each level to the next,
    /// Level4 to Final, and Final back to MainMenu.
    /// </summary>
    public static readonly string[] Levels = { "Level1", "Level2", "Level3", "Level4" };

    /// <summary>Degrees of turn per unit of mouse delta, as saved on the player.</summary>
    public const float LookSensitivity = 0.12f;

    /// <summary>
    /// Read once and handed as the same asset instance to the InputRoot of every level and of the
    /// final scene.
    /// </summary>
    private static InputActionAsset _inputActions;

    public static void Register()
    {
        // The ??= means a second Register call reuses the loaded asset instead of reading the file
        // again. The file is looked up next to the executable, and a missing file makes
        // File.ReadAllText throw here.
        _inputActions ??= InputActionAsset.FromJson(
            File.ReadAllText(Path.Combine(AppContext.BaseDirectory, "GameInput.inputactions")));

        EngineLoop.RegisterScene(MainMenu, BuildMainMenu);
        // Each closure captures its own scene name, next scene, door code and mini-game builder,
        // so the scene is rebuilt from scratch every time it is loaded.
        EngineLoop.RegisterScene(Levels[0], () => BuildLevel(Levels[0], Levels[1], "4826", BuildMemoryGame));
        EngineLoop.RegisterScene(Levels[1], () => BuildLevel(Levels[1], Levels[2], "1739", BuildSequenceGame));
        EngineLoop.RegisterScene(Levels[2], () => BuildLevel(Levels[2], Levels[3], "5062", BuildPuzzleGame));
        EngineLoop.RegisterScene(Levels[3], () => BuildLevel(Levels[3], Final, "9315", BuildRoomChangeGame));
        EngineLoop.RegisterScene(Final, BuildFinal);
    }

    private static void BuildMainMenu()
    {
        BuildFramework();
        Transform menu = Canvas("Menu");
        Label("Title", menu, "Главное меню");
        // The start button leads to Levels[0].
        Add<MainMenuRoot>(Node("MainMenuRoot"),
            "_nextLevelSceneName", Levels[0],
            "_startButton", MakeButton("StartButton", menu, "Начать"),
            "_exitButton", MakeButton("ExitButton", menu, "Выход"));
    }

    /// <summary>
    /// Builds the framework roots first, then the level objects: input, the door with its keypad,
    /// the room root, the player, the terminal with its screens, the CCTV and the monster. Last of
    /// all, buildGame fills a new GamePanel on the terminal screen.
    /// </summary>
    private static void BuildLevel(string scene, string nextScene, string doorCode, Action<Transform> buildGame)
    {
        BuildFramework();
        Add<InputRoot>(Node("InputRoot"), "_inputActions", _inputActions);

        // SetField finds fields by the exact string given, so each name here must match the
        // component's field as spelled there.
        var door = Add<DoorView>(Box("Door", new Vector3(1.6f, 1f, 1.5f), new Vector3(0.2f, 2f, 1f)),
            "_intereactionText", "E — Выйти");
        GameObject keypad = Node("Keypad");
        keypad.transform.position = new Vector3(1.5f, 2.05f, 0f);
        var keys = new LockButton[10];
        for (int digit = 0; digit < keys.Length; digit++)
        {
            // Lays digits 1 to 9 in three rows of three and puts 0 in row 3, column 1, under 8.
            // For example, digit 5 gives row (5-1)/3 = 1 and column (5-1)%3 = 1, the centre.
            int row = digit == 0 ? 3 : (digit - 1) / 3;
            int column = digit == 0 ? 1 : (digit - 1) % 3;
            // Box sets world position, so the keypad parent's offset does not move the keys. Digit
            // 1 sits at y 1.8, z 0.2; digit 9 (row 2, column 2) at y 1.4, z -0.2; digit 0 at y
            // 1.2, z 0.
            keys[digit] = Add<LockButton>(
                Box($"Key{digit}", new Vector3(1.5f, 1.8f - 0.2f * row, 0.2f - 0.2f * column), new Vector3(0.1f, 0.15f, 0.15f), keypad.transform),
                "_interactionText", $"E — Нажать {digit}", "_num", digit.ToString());
        }
        // The lock is put on the keypad node itself, and its buttons array is indexed by digit, so
        // keys[3] is the key labelled 3.
        var doorLock = Add<DoorLock>(keypad,
            "_currentCodeText", Label("KeypadDisplay", keypad.transform, ""),
            "_buttons", keys,
            "_buttonsSource", keypad.AddComponent<AudioSource>(),
            "_buttonSound", Clip("KeyBeep"));
        // RoomDoor ties the door view to the keypad lock. RoomRoot also receives this level's door
        // code and scene names.
        Add<RoomRoot>(Node("RoomRoot"),
            "_door", Add<RoomDoor>(Node("DoorFrame"), "_view", door, "_lock", doorLock),
            "_doorCode", doorCode,
            "_currentSceneName", scene,
            "_nextLevelSceneName", nextScene,
            "_backgroundSound", Clip("LevelMusic"));

        BuildPlayer();

        var terminal = Add<ComputerTerminal>(Box("Terminal", new Vector3(0f, 1.1f, 1.6f), new Vector3(0.8f, 0.5f, 0.3f)),
            "_interactionText", "E — Открыть терминал");
        // The terminal camera sits 0.5 units in front of the terminal box and slightly above its
        // centre.
        GameObject terminalCam = Node("TerminalCam");
        terminalCam.transform.position = new Vector3(0f, 1.3f, 1.1f);
        Transform screen = Canvas("TerminalScreen");
        GameObject startPanel = UiNode("StartPanel", screen);
        GameObject victoryPanel = UiNode("VictoryPanel", screen);
        Label("VictoryText", victoryPanel.transform, "Код двери:");
        // The camera panel starts hidden, and the feed image inside it is hidden with it.
        GameObject cameraPanel = UiNode("CameraPanel", screen, false);
        var feed = UiNode("CctvFeed", cameraPanel.transform).AddComponent<RawImage>();
        // The Cameras button is placed directly on the screen rather than inside the camera panel,
        // so it stays visible while that panel is hidden.
        Add<TerminalRoot>(Node("TerminalRoot"),
            "_terminal", terminal,
            "_terminalCam", terminalCam.AddComponent<CinemachineCamera>(),
            "_startView", Add<TerminalStartView>(startPanel,
                "_panel", startPanel, "_startButton", MakeButton("StartButton", startPanel.transform, "Запустить")),
            "_victoryView", Add<MiniGameVictoryView>(victoryPanel,
                "_panel", victoryPanel,
                "_codeText", Label("CodeText", victoryPanel.transform, ""),
                "_continueButton", MakeButton("ContinueButton", victoryPanel.transform, "Продолжить")),
            "_cameraView", Add<TerminalCameraView>(cameraPanel,
                "_panel", cameraPanel,
                "_openButton", MakeButton("CamerasButton", screen, "Камеры"),
                "_backButton", MakeButton("BackButton", cameraPanel.transform, "Назад")),
            "_openTerminalSound", Clip("TerminalOpen"),
            "_terminalButtonSound", Clip("TerminalButton"),
            "_winGameSound", Clip("Win"),
            "_incorrectSound", Clip("Incorrect"),
            "_flipCardSound", Clip("CardFlip"));

        // The CCTV camera stands behind the room at z -4 and draws into a 256 by 256 render
        // texture with a 16-bit depth buffer. Session.Screen calls the feed live only when an
        // enabled camera targets the same texture the RawImage shows.
        GameObject cctvCamera = Node("CctvCamera");
        cctvCamera.transform.position = new Vector3(0f, 2.5f, -4f);
        Add<RoomCamsRoot>(Node("RoomCamsRoot"), "_cctvController", Add<CCTVController>(cctvCamera,
            "_cctvCamera", cctvCamera.AddComponent<Camera>(),
            "_cameraImage", feed,
            "_renderTexture", new RenderTexture(256, 256, 16) { name = "CctvTexture" }));

        GameObject monster = Node("Monster");
        // The monster's path runs along z from -20 up to -1, behind the player's side of the room.
        Add<RoomMonsterRoot>(Node("RoomMonsterRoot"), "_monster", Add<MonsterController>(monster,
            "_startPoint", Point("MonsterStart", new Vector3(0f, 0f, -20f)),
            "_endPoint", Point("MonsterEnd", new Vector3(0f, 0f, -1f)),
            "_monsterVisual", Node("MonsterBody", monster.transform)));

        // GamePanel is created after the start, victory and camera panels and the Cameras button,
        // so it is the screen's last child.
        buildGame(UiNode("GamePanel", screen).transform);
    }

    private static void BuildMemoryGame(Transform panel)
    {
        // The card template sits under an inactive Prefabs node, so the template itself never
        // appears as a card.
        GameObject card = UiNode("Card", Node("Prefabs", null, false).transform);
        card.AddComponent<Image>();
        GameObject visual = UiNode("CardVisual", card.transform);
        GameObject back = UiNode("Back", visual.transform);
        back.AddComponent<Text>().text = "?";
        // Each card starts showing its back with "?", while the front image stays hidden.
        GameObject front = UiNode("Front", visual.transform, false);
        var cardView = Add<MemoryCardView>(card,
            "_button", card.AddComponent<Button>(),
            "_cardVisual", visual.transform,
            "_back", back,
            "_front", front,
            "_cardImage", front.AddComponent<Image>());

        string[] symbols = { "Sun", "Moon", "Star", "Tree" };
        // The four sprites are blank except for their names, which Session.Screen prints as button
        // labels.
        Add<MemoryGame>(UiNode("MemoryGame", panel),
            "_cardPrefab", cardView,
            "_cardsContainer", UiNode("Cards", panel).transform,
            "_images", Array.ConvertAll(symbols, symbol => new Sprite { name = symbol }),
            "_pairsText", Label("PairsText", panel, ""));
    }

    private static void BuildSequenceGame(Transform panel)
    {
        var buttons = new SequenceButtonView[4];
        for (int i = 0; i < buttons.Length; i++)
        {
            Button button = MakeButton($"SeqButton{i + 1}", panel, (i + 1).ToString());
            // MakeButton adds no Image, so this Image is the button's only one, and Session.Screen
            // reports its colour.
            buttons[i] = Add<SequenceButtonView>(button.gameObject, "_image", button.gameObject.AddComponent<Image>());
        }
        Add<MemorySequenceGame>(UiNode("SequenceGame", panel),
            "_buttons", buttons,
            "_beginButton", MakeButton("BeginButton", panel, "Начать раунд", false),
            "_source", Node("SequenceSpeaker").AddComponent<AudioSource>(),
            "_pingSound", Clip("Ping"));
    }

    /// <summary>
    /// Builds four pieces of each kind, linked by index: world fragment i, slot i and tray piece i
    /// all carry id i.
    /// </summary>
    private static void BuildPuzzleGame(Transform panel)
    {
        var pickups = new PuzzlePieceInteractable[4];
        var slots = new PuzzleSlotView[4];
        var pieces = new PuzzlePieceView[4];
        Transform tray = UiNode("PieceTray", panel).transform;
        tray.localPosition = new Vector3(0f, -200f, 0f);
        for (int i = 0; i < pieces.Length; i++)
        {
            // The fragments stand in a line at x -1.5, running from z 1 (Fragment1) down to z -1.1
            // (Fragment4).
            pickups[i] = Add<PuzzlePieceInteractable>(
                Box($"Fragment{i + 1}", new Vector3(-1.5f, 1f, 1f - 0.7f * i), new Vector3(0.3f, 0.3f, 0.3f)), "_pieceId", i);
            // Slots sit at x 0, 120, 240 and 360 in panel space.
            slots[i] = Add<PuzzleSlotView>(TextNode($"Slot{i + 1}", panel, $"Ячейка {i + 1}", 120f * i), "_slotId", i);
            // Pieces in the tray 200 units below are placed in reverse: Piece1 at x 360 and Piece4
            // at x 0, so no piece starts under its own slot.
            pieces[i] = Add<PuzzlePieceView>(TextNode($"Piece{i + 1}", tray, $"Фрагмент {i + 1}", 120f * (3 - i)), "_pieceId", i);
        }
        Add<PuzzleGame>(UiNode("PuzzleGame", panel), "_pieces", pieces, "_slots", slots, "_interactables", pickups);
    }

    /// <summary>
    /// Five objects stand in a line at x -1.5, from z 1.2 (Vase) down to z -1.2 (Books). Each has
    /// an active normal visual and an inactive changed visual.
    /// </summary>
    private static void BuildRoomChangeGame(Transform panel)
    {
        string[] names = { "Vase", "Lamp", "Clock", "Picture", "Books" };
        var objects = new ChangeableObject[names.Length];
        for (int i = 0; i < names.Length; i++)
        {
            GameObject item = Box(names[i], new Vector3(-1.5f, 1f, 1.2f - 0.6f * i), new Vector3(0.3f, 0.3f, 0.3f));
            objects[i] = Add<ChangeableObject>(item,
                "_normalVisual", Node($"{names[i]}Normal", item.transform),
                "_changedVisual", Node($"{names[i]}Changed", item.transform, false));
        }
        GameObject gameNode = UiNode("RoomChangeGame", panel);
        // The game and its view share one node. Add<RoomChangeGame> returns that component, which
        // is then passed in as the view's _game.
        Add<RoomChangeGameView>(gameNode,
            "_game", Add<RoomChangeGame>(gameNode, "_objects", objects),
            "_startButton", MakeButton("CheckButton", panel, "Начать проверку"),
            "_statusText", Label("StatusText", panel, ""),
            "_progressText", Label("ProgressText", panel, ""));
    }

    /// <summary>
    /// The final scene has no door, terminal or monster. Its RoomRoot only names the scenes and the
    /// music, and the next scene is MainMenu.
    /// </summary>
    private static void BuildFinal()
    {
        BuildFramework();
        Add<InputRoot>(Node("InputRoot"), "_inputActions", _inputActions);
        Add<RoomRoot>(Node("RoomRoot"),
            "_currentSceneName", Final,
            "_nextLevelSceneName", MainMenu,
            "_backgroundSound", Clip("FinalRoomMusic"));
        BuildPlayer();

        GameObject panel = UiNode("FinalPanel", Canvas("FinalScreen"));
        Label("FinalText", panel.transform, "Вы выбрались!");
        Add<GameFinalRoot>(Node("GameFinalRoot"),
            "_glasses", Add<GlassesPodium>(Box("Glasses", new Vector3(0f, 1.1f, 1.6f), new Vector3(0.4f, 0.2f, 0.3f)),
                "_interactionText", "E — Надеть очки"),
            "_finalGameView", Add<FinalGameView>(panel,
                "_panel", panel, "_menuButton", MakeButton("MenuButton", panel.transform, "В главное меню")),
            "_finalSource", Node("FinalSpeaker").AddComponent<AudioSource>(),
            "_happySound", Clip("HappyTune"));
    }

    /// <summary>The framework's roots come first in every scene, with the bootstrap before them.</summary>
    private static void BuildFramework()
    {
        Node("Bootstrap").AddComponent<FrameworkBootstrap>();
        Node("EventBusRoot").AddComponent<EventBusRoot>();
        GameObject audio = Node("AudioRoot");
        // Music and effects get separate child sources, so an effect does not replace the music
        // clip.
        Add<AudioRoot>(audio,
            "_musicSource", Node("Music", audio.transform).AddComponent<AudioSource>(),
            "_sfxSource", Node("Effects", audio.transform).AddComponent<AudioSource>());
        Node("SceneManagementRoot").AddComponent<SceneManagementRoot>();
    }

    private static void BuildPlayer()
    {
        GameObject body = Node("Player");
        // Player is added first so PlayerRoot can receive it. The later Add<Player> finds this
        // same component through GetComponent and only sets its fields.
        var player = body.AddComponent<Player>();
        // The sensitivity stored here is the same constant Session.Aim divides by to turn degrees
        // into mouse delta.
        var movement = Add<PlayerMovment>(body, "_mouseSensitivity", LookSensitivity);
        var interaction = body.AddComponent<PlayerInteraction>();
        GameObject eyes = Node("PlayerCam", body.transform);
        // Eye height is 1.6 above the player object's origin.
        eyes.transform.localPosition = new Vector3(0f, 1.6f, 0f);
        var playerCam = eyes.AddComponent<CinemachineCamera>();
        playerCam.Priority = 10;
        Add<Player>(body, "_movment", movement, "_interaction", interaction, "_playerCam", playerCam);

        Transform hud = Canvas("Hud");
        GameObject hudPanel = UiNode("HudPanel", hud);
        Label("Crosshair", hudPanel.transform, "+");
        GameObject prompt = UiNode("PromptPanel", hudPanel.transform);
        GameObject gameOver = UiNode("GameOverPanel", hud);
        Label("GameOverText", gameOver.transform, "Вас поймали");
        GameObject overlay = UiNode("FadeOverlay", hud);
        // The HUD holds the prompt, the game-over panel with its restart button, and a full
        // overlay image for fading.
        Add<PlayerRoot>(Node("PlayerRoot"),
            "_player", player,
            "_interface", Add<PlayerInterface>(hud.gameObject,
                "_panel", hudPanel,
                "_interactionInfo", Add<InteractionInfoPanel>(prompt, "_panel", prompt, "_infoText", Label("PromptText", prompt.transform, "")),
                "_gameOverPanel", Add<GameOverPanel>(gameOver,
                    "_panel", gameOver, "_restartButton", MakeButton("RestartButton", gameOver.transform, "Заново"))),
            "_fade", Add<ScreenFade>(overlay, "_overlay", overlay.AddComponent<Image>()),
            "_gameOverSound", Clip("GameOver"));
    }

    /// <summary>
    /// SetParent with false keeps local values. A null parent leaves the object at the scene root,
    /// where ActiveObjects and the bootstrap's scan find it.
    /// </summary>
    private static GameObject Node(string name, Transform parent = null, bool active = true)
    {
        var node = new GameObject(name);
        node.transform.SetParent(parent, false);
        node.SetActive(active);
        return node;
    }

    private static GameObject UiNode(string name, Transform parent, bool active = true)
    {
        // UI nodes get a RectTransform from the start, as Canvas children need.
        var node = new GameObject(name, typeof(RectTransform));
        node.transform.SetParent(parent, false);
        node.SetActive(active);
        return node;
    }

    private static Transform Canvas(string name)
    {
        GameObject canvas = UiNode(name, null);
        canvas.AddComponent<Canvas>();
        return canvas.transform;
    }

    /// <summary>
    /// Every label is its own UI node holding one Text, the component Session.Screen prints.
    /// </summary>
    private static Text Label(string name, Transform parent, string text)
    {
        var label = UiNode(name, parent).AddComponent<Text>();
        label.text = text;
        return label;
    }

    /// <summary>
    /// Only x is offset, relative to the parent, with y and z left at 0.
    /// </summary>
    private static GameObject TextNode(string name, Transform parent, string text, float x)
    {
        Text label = Label(name, parent, text);
        label.transform.localPosition = new Vector3(x, 0f, 0f);
        return label.gameObject;
    }

    /// <summary>
    /// The label is a child named after the button plus "Label". Session.Screen folds it into the
    /// button's line and skips the child itself.
    /// </summary>
    private static Button MakeButton(string name, Transform parent, string label, bool active = true)
    {
        GameObject node = UiNode(name, parent, active);
        Label($"{name}Label", node.transform, label);
        return node.AddComponent<Button>();
    }

    /// <summary>
    /// The position is applied after parenting and is in world space. The collider size gives
    /// Session.Aim its target centre.
    /// </summary>
    private static GameObject Box(string name, Vector3 position, Vector3 size, Transform parent = null)
    {
        GameObject box = Node(name, parent);
        box.transform.position = position;
        box.AddComponent<BoxCollider>().size = size;
        return box;
    }

    private static Transform Point(string name, Vector3 position)
    {
        Transform point = Node(name).transform;
        point.position = position;
        return point;
    }

    private static AudioClip Clip(string name) => new AudioClip { name = name };

    /// <summary>
    /// Takes name/value pairs: names at even indexes, values at odd ones. An odd count makes the
    /// last name read past the array and throw. An existing component of type T is reused, so
    /// repeated calls on one object configure the same instance.
    /// </summary>
    private static T Add<T>(GameObject gameObject, params object[] fields) where T : Component
    {
        T component = gameObject.GetComponent<T>() ?? gameObject.AddComponent<T>();
        for (int i = 0; i < fields.Length; i += 2)
        {
            EngineLoop.SetField(component, (string)fields[i], fields[i + 1]);
        }
        return component;
    }
}
