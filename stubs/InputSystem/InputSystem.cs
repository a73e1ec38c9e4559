// Stand-in for Unity's Input System package (UnityEngine.InputSystem): an asset read from the
// .inputactions JSON, its maps and actions, 2D vector composites, and `performed` on a press.
// No device is read: the host and the tests set each control's value by its path.
using System;
using System.Collections.Generic;
using System.Text.Json;

namespace UnityEngine.InputSystem
{
    public static class InputSystem
    {
        private static readonly Dictionary<string, Vector2> Controls = new Dictionary<string, Vector2>();
        private static Dictionary<string, Vector2> _previous = new Dictionary<string, Vector2>();

        internal static readonly List<InputActionMap> EnabledMaps = new List<InputActionMap>();

        /// <summary>Stand-in only: a key is 1 while held (`&lt;Keyboard&gt;/e`), a pointer delta a vector (`&lt;Mouse&gt;/delta`).</summary>
        public static void SetControlValue(string path, Vector2 value) => Controls[path] = value;

        internal static Vector2 Current(string path) => Controls.TryGetValue(path, out Vector2 value) ? value : Vector2.zero;

        private static Vector2 Previous(string path) => _previous.TryGetValue(path, out Vector2 value) ? value : Vector2.zero;

        /// <summary>Runs at the start of each frame, before the scripts' Update.</summary>
        internal static void Update()
        {
            foreach (InputActionMap map in EnabledMaps.ToArray())
            {
                foreach (InputAction action in map.Actions)
                {
                    // performed fires only when an action's strength crosses 0.5 upward between
                    // frames, whatever kind of action it is. Unity fires it on each change of a
                    // value action, such as a 2D vector move, not just on the press.
                    if (!map.enabled || action.Read(Previous).magnitude >= 0.5f || action.Read(Current).magnitude < 0.5f) continue;
                    try
                    {
                        action.Perform();
                    }
                    catch (Exception exception)
                    {
                        Debug.LogException(exception);
                    }
                }
            }
            _previous = new Dictionary<string, Vector2>(Controls);
        }

        internal static void Reset()
        {
            Controls.Clear();
            _previous.Clear();
            EnabledMaps.Clear();
        }
    }

    public class InputActionAsset : ScriptableObject
    {
        private readonly List<InputActionMap> _maps = new List<InputActionMap>();
        private string _json;

        /// <summary>
        /// Reads only names, actions, binding paths and composite parts. Ids, action types,
        /// interactions, processors and control schemes in the JSON are ignored, where Unity
        /// applies them.
        /// </summary>
        public static InputActionAsset FromJson(string json)
        {
            var asset = new InputActionAsset { _json = json };
            using JsonDocument document = JsonDocument.Parse(json);
            JsonElement root = document.RootElement;
            asset.name = root.TryGetProperty("name", out JsonElement name) ? name.GetString() : "InputActions";
            foreach (JsonElement mapJson in root.GetProperty("maps").EnumerateArray())
            {
                var map = new InputActionMap(mapJson.GetProperty("name").GetString());
                foreach (JsonElement actionJson in mapJson.GetProperty("actions").EnumerateArray())
                {
                    map.Actions.Add(new InputAction(actionJson.GetProperty("name").GetString(), map));
                }
                foreach (JsonElement binding in mapJson.GetProperty("bindings").EnumerateArray())
                {
                    if (binding.TryGetProperty("isComposite", out JsonElement composite) && composite.GetBoolean()) continue;
                    bool isPart = binding.TryGetProperty("isPartOfComposite", out JsonElement part) && part.GetBoolean();
                    map.FindAction(binding.GetProperty("action").GetString(), true).Bindings.Add(
                        (binding.GetProperty("path").GetString(), isPart ? binding.GetProperty("name").GetString() : null));
                }
                asset._maps.Add(map);
            }
            return asset;
        }

        /// <summary>
        /// Matches names only, ignoring case, as FindAction does below. Unity also accepts an id,
        /// or a map/action path for actions.
        /// </summary>
        public InputActionMap FindActionMap(string nameOrId, bool throwIfNotFound = false)
        {
            InputActionMap map = _maps.Find(m => string.Equals(m.name, nameOrId, StringComparison.OrdinalIgnoreCase));
            if (map is null && throwIfNotFound)
            {
                throw new ArgumentException($"Cannot find action map '{nameOrId}' in '{name}'", nameof(nameOrId));
            }
            return map;
        }

        /// <summary>A copy whose maps are enabled and disabled on their own.</summary>
        internal override Object Clone() => FromJson(_json);
    }

    public sealed class InputActionMap
    {
        internal readonly List<InputAction> Actions = new List<InputAction>();

        internal InputActionMap(string name) => this.name = name;

        public string name { get; }
        public bool enabled { get; private set; }

        public InputAction FindAction(string actionNameOrId, bool throwIfNotFound = false)
        {
            InputAction action = Actions.Find(a => string.Equals(a.name, actionNameOrId, StringComparison.OrdinalIgnoreCase));
            if (action is null && throwIfNotFound)
            {
                throw new ArgumentException($"No action with name '{actionNameOrId}' in '{name}'", nameof(actionNameOrId));
            }
            return action;
        }

        public void Enable()
        {
            if (enabled) return;
            enabled = true;
            InputSystem.EnabledMaps.Add(this);
        }

        public void Disable()
        {
            enabled = false;
            InputSystem.EnabledMaps.Remove(this);
        }
    }

    public sealed class InputAction
    {
        private readonly InputActionMap _map;

        /// <summary>Control path, and the part of a 2D vector composite it fills (up, down, left, right) or null.</summary>
        internal readonly List<(string Path, string Part)> Bindings = new List<(string, string)>();

        internal InputAction(string name, InputActionMap map)
        {
            this.name = name;
            _map = map;
        }

        public string name { get; }

        public event Action<CallbackContext> performed;

        /// <summary>Zero while the action's map is disabled.</summary>
        public TValue ReadValue<TValue>() where TValue : struct =>
            (TValue)(object)(_map.enabled ? Read(InputSystem.Current) : Vector2.zero);

        internal void Perform() => performed?.Invoke(new CallbackContext());

        internal Vector2 Read(Func<string, Vector2> control)
        {
            Vector2 value = Vector2.zero;
            Vector2 composite = Vector2.zero;
            foreach ((string path, string part) in Bindings)
            {
                Vector2 input = control(path);
                switch (part)
                {
                    case "up": composite.y += input.x; break;
                    case "down": composite.y -= input.x; break;
                    case "right": composite.x += input.x; break;
                    case "left": composite.x -= input.x; break;
                    default:
                        if (input.magnitude > value.magnitude) value = input;
                        break;
                }
            }
            if (composite.magnitude > 1f) composite = composite.normalized;
            return composite.magnitude > value.magnitude ? composite : value;
        }

        /// <summary>
        /// Empty here; Unity's CallbackContext carries the action, its phase and ReadValue.
        /// </summary>
        public struct CallbackContext
        {
        }
    }
}
