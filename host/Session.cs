// The player's side of the host: each typed command becomes input to the game and frames of 1/60 s.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text;
using Unity.Cinemachine;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.InputSystem;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Object = UnityEngine.Object;

public sealed class Session
{
    /// <summary>
    /// Every wait is a whole number of these 60-per-second steps.
    /// </summary>
    public const float FrameTime = 1f / 60f;

    /// <summary>
    /// The palette ColourName picks the closest entry from.
    /// </summary>
    private static readonly (string Name, Color Color)[] ColorNames =
    {
        ("white", Color.white), ("black", Color.black), ("gray", Color.gray),
        ("red", Color.red), ("green", Color.green), ("yellow", Color.yellow)
    };

    /// <summary>
    /// Subscribing in the constructor lets a quit during any frame make Execute return false.
    /// </summary>
    public Session() => Application.quitting += () => HasQuit = true;

    public bool HasQuit { get; private set; }

    /// <summary>Runs one command line; false once the game should end.</summary>
    public bool Execute(string line)
    {
        // Removing empty entries means a blank line has no first word and falls to case null.
        string[] words = line.Split(' ', StringSplitOptions.RemoveEmptyEntries);
        try
        {
            // A missing argument throws IndexOutOfRangeException, and a bad number throws
            // FormatException. The catch below turns both into a message.
            switch (words.FirstOrDefault())
            {
                case null: break;
                case "click": Click(words[1]); break;
                case "press": Press(words[1]); break;
                case "hold": Hold(words[1], Number(words[2])); break;
                case "look": Look(Number(words[1]), Number(words[2])); break;
                case "aim": Aim(words[1]); break;
                case "drag": Drag(words[1], words[2]); break;
                case "wait": Wait(Number(words[1])); break;
                case "screen": Console.Write(Screen()); break;
                case "quit": return false;
                default: Console.WriteLine($"unknown command '{words[0]}'"); break;
            }
        }
        catch (Exception exception) when (exception is IndexOutOfRangeException or FormatException)
        {
            Console.WriteLine($"'{line}' is missing a name or a number");
        }
        // After quit, or once the game has quit, false ends Program's read loop.
        return !HasQuit;
    }

    public void Frame() => EngineLoop.Step(FrameTime);

    public void Wait(float seconds)
    {
        // Rounds to whole frames: 0.5 s gives 30 frames, and anything under half a frame gives
        // none.
        for (int frame = (int)MathF.Round(seconds / FrameTime); frame > 0; frame--) Frame();
    }

    public void Click(string name)
    {
        GameObject target = Find(name);
        if (target == null) return;
        if (!target.TryGetComponent(out Button button))
        {
            Console.WriteLine($"{name} is not a button");
            return;
        }
        // The click is sent straight to the button's handler, then one frame lets the result show.
        button.OnPointerClick(new PointerEventData());
        Frame();
    }

    /// <summary>Down for one frame, then up for one.</summary>
    public void Press(string key)
    {
        Hold(key, FrameTime);
    }

    public void Hold(string key, float seconds)
    {
        string path = $"<Keyboard>/{key}";
        InputSystem.SetControlValue(path, new Vector2(1f, 0f));
        // The key is down for at least one frame. Hold 0.5 gives 30 frames down and then 1 frame
        // up.
        Wait(MathF.Max(seconds, FrameTime));
        InputSystem.SetControlValue(path, Vector2.zero);
        Frame();
    }

    /// <summary>One frame of mouse movement.</summary>
    public void Look(float deltaX, float deltaY)
    {
        // The delta is applied for exactly one frame and then cleared, so the turn happens once.
        InputSystem.SetControlValue("<Mouse>/delta", new Vector2(deltaX, deltaY));
        Frame();
        InputSystem.SetControlValue("<Mouse>/delta", Vector2.zero);
    }

    /// <summary>Turns the view onto the object's centre with one mouse movement.</summary>
    public void Aim(string name)
    {
        GameObject target = Find(name);
        var player = Object.FindAnyObjectByType<Player>();
        if (target == null || player == null) return;

        Transform eye = player.PlayerCam.transform;
        Vector3 toTarget = Centre(target) - eye.position;
        Vector3 forward = eye.forward;
        // Headings come from atan2 of x over z. The difference is wrapped into the range from -180
        // up to 180, so 350 becomes -10, and -350 becomes (-350 + 540) % 360 - 180 = 10.
        float yaw = Degrees(toTarget.x, toTarget.z) - Degrees(forward.x, forward.z);
        yaw = (yaw % 360f + 540f) % 360f - 180f;
        // Pitch is the elevation above the horizontal of the target direction minus that of the
        // view.
        float pitchUp = Degrees(toTarget.y, Flat(toTarget)) - Degrees(forward.y, Flat(forward));
        // Degrees divided by sensitivity gives mouse units: a 12-degree turn becomes a delta of
        // 100.
        Look(yaw / Scenes.LookSensitivity, pitchUp / Scenes.LookSensitivity);
        Frame();
    }

    /// <summary>Begin drag, drag, drop on the slot, end drag: the order of Unity's EventSystem.</summary>
    public void Drag(string pieceName, string slotName)
    {
        GameObject piece = Find(pieceName);
        GameObject slot = Find(slotName);
        if (piece == null || slot == null) return;

        // The screen position is taken straight from the object's world x and y.
        var pointer = new PointerEventData { pointerDrag = piece, position = ScreenPoint(piece) };
        piece.GetComponent<IBeginDragHandler>()?.OnBeginDrag(pointer);
        pointer.position = ScreenPoint(slot);
        piece.GetComponent<IDragHandler>()?.OnDrag(pointer);
        slot.GetComponent<IDropHandler>()?.OnDrop(pointer);
        piece.GetComponent<IEndDragHandler>()?.OnEndDrag(pointer);
        // Prints the piece's parent after the drop to show where it ended up.
        Console.WriteLine($"{pieceName} is in {piece.transform.parent.name}");
        Frame();
    }

    /// <summary>The live camera, the cursor, and every active text, button, image and camera feed.</summary>
    public string Screen()
    {
        var screen = new StringBuilder();
        CinemachineCamera live = CinemachineCamera.Live;
        screen.AppendLine($"scene {SceneManager.GetActiveScene().name}, camera {(live == null ? "none" : live.name)}, cursor {(Cursor.lockState == CursorLockMode.Locked ? "locked" : "free")}");

        List<GameObject> shown = ActiveObjects();
        // Cameras are gathered once so each feed can be checked against their target textures.
        Camera[] cameras = shown.Select(o => o.GetComponent<Camera>()).Where(c => c != null).ToArray();
        foreach (GameObject item in shown)
        {
            string name = DisplayName(item, shown);
            if (item.TryGetComponent(out Button button))
            {
                IEnumerable<string> label = item.GetComponentsInChildren<Text>().Select(t => t.text)
                    .Concat(item.GetComponentsInChildren<Image>().Where(i => i.sprite != null).Select(i => i.sprite.name));
                // White is left unmarked, so only tinted buttons show a colour.
                string colour = item.TryGetComponent(out Image image) && ColourName(image.color) != "white" ? $" [{ColourName(image.color)}]" : "";
                screen.AppendLine($"  button {name} \"{string.Join(" ", label)}\"{colour}{(button.interactable ? "" : " (disabled)")}");
            }
            else if (item.transform.GetComponentInParent<Button>() != null)
            {
                // Children of a button are already part of its label line.
                continue;
            }
            else if (item.TryGetComponent(out Text text))
            {
                screen.AppendLine($"  text {name} \"{text.text}\"");
            }
            else if (item.TryGetComponent(out RawImage feed))
            {
                bool isLive = cameras.Any(c => c.enabled && c.targetTexture == feed.texture);
                screen.AppendLine($"  feed {name} {(isLive ? "live" : "no signal")}");
            }
            else if (item.TryGetComponent(out Image picture) && picture.sprite == null)
            {
                // Alpha is shown as a percentage, so 0.5 prints as 50%.
                screen.AppendLine($"  image {name} [{ColourName(picture.color)} {picture.color.a * 100f:0}%]");
            }
        }
        return screen.ToString();
    }

    /// <summary>An active object of the scene; NAME#2 is the second of several with one name.</summary>
    public GameObject Find(string name)
    {
        string baseName = name;
        int index = 1;
        int mark = name.LastIndexOf('#');
        // Requiring mark > 0 keeps a name that starts with # whole, and a non-numeric suffix also
        // leaves the name whole.
        if (mark > 0 && int.TryParse(name[(mark + 1)..], out int number))
        {
            baseName = name[..mark];
            index = number;
        }
        // Matches keep scene order, the same order DisplayName numbers them in, so a name printed
        // by screen can be typed back.
        GameObject[] matches = ActiveObjects().Where(o => o.name == baseName).ToArray();
        if (index >= 1 && index <= matches.Length) return matches[index - 1];
        Console.WriteLine($"no {name} in sight");
        return null;
    }

    /// <summary>
    /// GetComponentsInChildren without includeInactive skips inactive objects and everything under
    /// them.
    /// </summary>
    private static List<GameObject> ActiveObjects() => SceneManager.GetActiveScene().GetRootGameObjects()
        .SelectMany(root => root.GetComponentsInChildren<Transform>())
        .Select(transform => transform.gameObject)
        .ToList();

    private static string DisplayName(GameObject item, List<GameObject> shown)
    {
        List<GameObject> namesakes = shown.Where(o => o.name == item.name).ToList();
        return namesakes.Count > 1 ? $"{item.name}#{namesakes.IndexOf(item) + 1}" : item.name;
    }

    /// <summary>
    /// Nearest by squared RGB distance with alpha ignored, and ties go to the earlier entry. For
    /// example, (0.9, 0.1, 0.1) maps to red.
    /// </summary>
    private static string ColourName(Color color) => ColorNames.OrderBy(named =>
        MathF.Pow(named.Color.r - color.r, 2) + MathF.Pow(named.Color.g - color.g, 2) + MathF.Pow(named.Color.b - color.b, 2)).First().Name;

    /// <summary>
    /// Uses the collider's centre offset when a box is present.
    /// </summary>
    private static Vector3 Centre(GameObject target) =>
        target.TryGetComponent(out BoxCollider box) ? target.transform.position + box.center : target.transform.position;

    private static Vector2 ScreenPoint(GameObject item) => new Vector2(item.transform.position.x, item.transform.position.y);

    /// <summary>
    /// Arguments follow Atan2's order: y first, then x.
    /// </summary>
    private static float Degrees(float y, float x) => MathF.Atan2(y, x) * 180f / MathF.PI;

    private static float Flat(Vector3 vector) => MathF.Sqrt(vector.x * vector.x + vector.z * vector.z);

    /// <summary>
    /// The invariant culture makes "0.5" parse the same whatever the machine's locale.
    /// </summary>
    private static float Number(string word) => float.Parse(word, CultureInfo.InvariantCulture);
}
