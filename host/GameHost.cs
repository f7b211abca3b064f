using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using PlayFab;
using TMPro;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.StandIn;
using UnityEngine.UI;
using UnityUtilities;
using Object = UnityEngine.Object;
using Pointer = UnityEngine.StandIn.Pointer;

namespace SiegeCastles.Host
{
    /// <summary>
    /// Plays Unity's part for the game: the data folder, the shipped data, the prefabs and the scene
    /// builders, which create each scene's objects with the game's real components and set the
    /// references a Unity scene would hold. Unassigned serialized UI and art references are filled
    /// with blank placeholders (see <see cref="Fill"/>).
    /// </summary>
    public static class GameHost
    {
        public const string FirstScene = "Intro";

        public static AssetLoader Assets { get; private set; }

        private static readonly Dictionary<string, GameObject> s_prefabs = new Dictionary<string, GameObject>();
        private static readonly List<Action> s_afterLoad = new List<Action>();

        public static GameState CurrentState =>
            GenericManager<StateManager>.Instance != null ? GenericManager<StateManager>.Instance.CurrentState : GameState.None;

        /// <summary>Starts the game with its data in dataFolder: the first scene is built on the first frame.</summary>
        public static void Boot(string dataFolder)
        {
            Engine.Reset();
            Engine.DataFolder = Path.GetFullPath(dataFolder);
            PlayFabStandInServer.Reset();
            // PlayFab's receipt validation knows the receipts the store issued, as the real stores' receipts are signed.
            UnityEngine.Purchasing.BillingStandIn.ReceiptIssued -= PlayFabStandInServer.RegisterIssuedReceipt;
            UnityEngine.Purchasing.BillingStandIn.ReceiptIssued += PlayFabStandInServer.RegisterIssuedReceipt;
            s_prefabs.Clear();
            s_afterLoad.Clear();
            Assets = new AssetLoader(name => s_prefabs.TryGetValue(name, out GameObject prefab) ? prefab : null);
            Prefabs.Register();
            Assets.Load(Path.Combine(AppContext.BaseDirectory, "Data"));
            s_afterLoad.ForEach(action => action());
            s_afterLoad.Clear();
            Scenes.Register();
            SceneManager.LoadScene(FirstScene);
        }

        /// <summary>Runs action once the shipped data is loaded (at once if it is).</summary>
        public static void AfterLoad(Action action)
        {
            if (Assets.Loaded)
            {
                action();
            }
            else
            {
                s_afterLoad.Add(action);
            }
        }

        public static void AddPrefab(GameObject prefab) => s_prefabs[prefab.name] = prefab;

        public static GameObject Prefab(string name) => s_prefabs[name];

        /// <summary>
        /// Presses the active, interactable button of that name (`NAME TEXT`: the one of that name showing TEXT); false if
        /// there is none now, while a shown blocker covers it or the black transition screen covers the scene (they catch
        /// the touches, as in the game), or while a press or drag runs. One shown but not interactable is given up after
        /// the wait of `show`.
        /// </summary>
        public static bool Tap(string buttonName)
        {
            Button button = Interactable<Button>(buttonName, "tap " + buttonName, out bool givenUp);
            if (button == null || Blockers.Over(button.gameObject) != null)
            {
                return button == null && givenUp;
            }
            Debug.Log($"[host] tap {buttonName}");
            Run(button.onClick.Invoke);
            return true;
        }

        /// <summary>
        /// The shown, interactable T of that name, or null while there is none; with one shown but not interactable past
        /// the wait of `show`, the line is logged as not done and given up.
        /// </summary>
        private static T Interactable<T>(string name, string line, out bool givenUp) where T : Selectable
        {
            T[] shown = !Ready() ? new T[0] : Object.FindObjectsOfType<T>().Where(s => Names(s.gameObject, name) && s.isActiveAndEnabled).ToArray();
            T found = shown.FirstOrDefault(s => s.interactable);
            givenUp = found == null && shown.Length > 0 && s_showWaits++ >= ShowWaitFrames;
            if (found != null || givenUp)
            {
                s_showWaits = 0;
            }
            if (givenUp)
            {
                Debug.Log($"[host] {line}: not done, not interactable");
            }
            return found;
        }

        /// <summary>The object's name, or its name, a space and a text shown on it (or on its children): `OnClick Town`.</summary>
        private static bool Names(GameObject target, string line) =>
            target.name == line || line.StartsWith(target.name + " ") && target.GetComponentsInChildren<TMP_Text>()
                .Any(text => text.text != null && text.text.Contains(line.Substring(target.name.Length + 1)));

        /// <summary>Runs a game callback as Unity's player does: an exception is logged and the frame goes on.</summary>
        private static void Run(Action callback)
        {
            try
            {
                callback();
            }
            catch (Exception e)
            {
                Debug.LogException(e);
            }
        }

        /// <summary>
        /// Presses the pointer over the active scene object of that name (down for one frame, up the next); false if
        /// there is none now, while the transition screen covers the scene, or while an earlier press still runs.
        /// A shown blocker over a UI object catches the press (the game still reads the pointer through Input).
        /// </summary>
        public static bool Press(string objectName)
        {
            GameObject target = Ready() ? GameObject.Find(objectName) : null;
            if (target == null)
            {
                return false;
            }
            GameObject pressed = Pressed(target);
            Debug.Log($"[host] press {objectName}" + (pressed != null && pressed != target ? $" (caught by {pressed.name})" : ""));
            Pointer.Press(ScreenPoint(target), pressed);
            return true;
        }

        /// <summary>A bare press in the middle of the screen.</summary>
        public static bool Press()
        {
            if (!Ready())
            {
                return false;
            }
            Debug.Log("[host] press");
            Pointer.Press(new Vector2(Screen.width / 2f, Screen.height / 2f), null);
            return true;
        }

        /// <summary>Drags the pointer from one active scene object to another over a few frames.</summary>
        public static bool Drag(string fromName, string toName)
        {
            GameObject from = Ready() ? GameObject.Find(fromName) : null;
            GameObject to = from != null ? GameObject.Find(toName) : null;
            if (to == null)
            {
                return false;
            }
            Debug.Log($"[host] drag {fromName} {toName}");
            Pointer.Drag(ScreenPoint(from), ScreenPoint(to), Pressed(from));
            return true;
        }

        /// <summary>Types text into the active TMP_InputField of that name: its text is set and its editing ends.</summary>
        public static bool Type(string fieldName, string text)
        {
            TMP_InputField field = Interactable<TMP_InputField>(fieldName, $"type {fieldName} {text}", out bool givenUp);
            if (field == null)
            {
                return givenUp;
            }
            Debug.Log($"[host] type {fieldName} {text}");
            Run(() =>
            {
                field.text = text;
                field.onEndEdit.Invoke(text);
            });
            return true;
        }

        /// <summary>Presses a key (a KeyCode name, e.g. Escape, or a key name the game reads, e.g. p or 1) for one frame; an unknown name is logged.</summary>
        public static bool Key(string keyName)
        {
            if (!Ready())
            {
                return false;
            }
            Debug.Log($"[host] key {keyName}" + (Pointer.PressKey(keyName) ? "" : ": no such key"));
            return true;
        }

        /// <summary>Runs one host line: `press [NAME]`, `drag FROM TO`, `type FIELD [TEXT]`, `key NAME`, `show NAME`, else a tap on the button of that name.</summary>
        public static bool Do(string line)
        {
            string[] words = line.Split(' ', 3, StringSplitOptions.RemoveEmptyEntries);
            switch (words[0])
            {
                case "press": return words.Length == 1 ? Press() : Press(line.Substring(6).Trim());
                case "drag" when words.Length == 3: return Drag(words[1], words[2]);
                case "type" when words.Length > 1: return Type(words[1], words.Length == 3 ? words[2] : "");
                case "key" when words.Length == 2: return Key(words[1]);
                case "show" when words.Length > 1: return Show(line.Substring(5).Trim());
                default: return Tap(line);
            }
        }

        /// <summary>Logs whether the scene object of that name is shown (waiting for it up to 3 s after the boot), and the texts shown on it.</summary>
        public static bool Show(string objectName)
        {
            GameObject target = Ready() ? GameObject.Find(objectName) : null;
            bool booting = CurrentState == GameState.None || CurrentState == GameState.Starting;
            if (target == null && (booting || s_showWaits++ < ShowWaitFrames))
            {
                return false;
            }
            s_showWaits = 0;
            string texts = target == null ? "" : string.Join(" | ", target.GetComponentsInChildren<Component>()
                .Select(shown => shown is TMP_Text text ? text.text : (shown as TMP_InputField)?.text).Where(text => !string.IsNullOrEmpty(text)));
            Debug.Log($"[host] show {objectName}: " + (target == null ? "not shown" : "shown " + texts));
            return true;
        }

        private const int ShowWaitFrames = 90;
        private static int s_showWaits;

        private static bool Covered()
        {
            TransitionManager transition = GenericManager<TransitionManager>.Instance;
            return transition != null && transition.TransitionCanvas.gameObject.activeInHierarchy;
        }

        private static bool Ready() => !Covered() && !Pointer.Busy;

        private static bool IsUi(GameObject target) => target.transform is RectTransform;

        /// <summary>The UI object a press over the target reaches: the target, or a shown blocker over it; null for a scene object.</summary>
        private static GameObject Pressed(GameObject target) => !IsUi(target) ? null : Blockers.Over(target) ?? target;

        /// <summary>
        /// Where the object is on the screen: a UI object at its position on the canvas (through the canvas camera if it
        /// has one); a scene object at the middle of its collider, else its position, through the main camera.
        /// </summary>
        private static Vector2 ScreenPoint(GameObject target)
        {
            if (IsUi(target))
            {
                Canvas canvas = target.GetComponentInParent<Canvas>();
                Camera canvasCamera = canvas != null ? canvas.worldCamera : null;
                return canvasCamera != null ? canvasCamera.WorldToScreenPoint(target.transform.position) : target.transform.position;
            }
            Collider2D collider = target.GetComponentInChildren<Collider2D>();
            Vector3 world = collider != null ? collider.bounds.center : target.transform.position;
            Camera camera = Camera.main != null ? Camera.main : GenericManager<TransitionManager>.Instance.MainCamera;
            return camera.WorldToScreenPoint(world);
        }

        // ---- building helpers ----

        public static GameObject Make(string name, Transform parent = null, bool ui = false)
        {
            var go = ui ? new GameObject(name, typeof(RectTransform)) : new GameObject(name);
            if (parent != null)
            {
                go.transform.SetParent(parent, false);
            }
            return go;
        }

        /// <summary>A component on a new object, its unassigned serialized references filled.</summary>
        public static T Add<T>(string name, Transform parent = null, Action<T> setup = null) where T : Component
        {
            T component = Make(name, parent).AddComponent<T>();
            setup?.Invoke(component);
            Fill(component);
            return component;
        }

        public static Button MakeButton(string name, Transform parent, UnityEngine.Events.UnityAction onClick)
        {
            GameObject go = Make(name, parent, ui: true);
            go.AddComponent<Image>();
            Button button = go.AddComponent<Button>();
            button.onClick.AddListener(onClick);
            return button;
        }

        public static void Set(object target, string field, object value) => FindField(target.GetType(), field).SetValue(target, value);

        public static object Get(object target, string field) => FindField(target.GetType(), field).GetValue(target);

        private static FieldInfo FindField(Type type, string field)
        {
            for (Type t = type; t != null; t = t.BaseType)
            {
                FieldInfo info = t.GetField(field, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly);
                if (info != null)
                {
                    return info;
                }
            }
            throw new MissingFieldException(type.Name, field);
        }

        /// <summary>
        /// Fills the unassigned serialized fields of a game component as a Unity scene would hold them:
        /// a live singleton or scene component of the field's type; a shipped asset of that type; else a blank
        /// placeholder (an object with that component under this one, blank art, empty lists).
        /// </summary>
        public static void Fill(Component component, int depth = 0)
        {
            if (component.GetType().Assembly != typeof(StartManager).Assembly)
            {
                return;
            }
            if (!Assets.Loaded)
            {
                // A prefab made before the data is loaded is filled once it is.
                AfterLoad(() => Fill(component, depth));
                return;
            }
            for (Type t = component.GetType(); t != null && t != typeof(MonoBehaviour); t = t.BaseType)
            {
                foreach (FieldInfo field in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if ((!field.IsPublic && !field.IsDefined(typeof(SerializeField))) || field.IsDefined(typeof(NonSerializedAttribute)) || field.IsInitOnly)
                    {
                        continue;
                    }
                    object value = field.GetValue(component);
                    bool assetList = value is IList list && list.Count == 0 && typeof(ScriptableObject).IsAssignableFrom(ElementType(field.FieldType));
                    if (value is Object obj ? obj != null : value != null && !assetList)
                    {
                        continue;
                    }
                    object filled = Placeholder(field.FieldType, TrimName(field.Name), component.transform, depth);
                    if (filled != null)
                    {
                        field.SetValue(component, filled);
                    }
                }
            }
            Popups.AddButtons(component);
        }

        private static string TrimName(string field) => field.TrimStart('_');

        private static Type ElementType(Type type) =>
            type.IsArray ? type.GetElementType() : type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>) ? type.GetGenericArguments()[0] : null;

        private static object Placeholder(Type type, string name, Transform parent, int depth)
        {
            Type element = ElementType(type);
            if (element != null)
            {
                // A list of assets holds every shipped asset of that type; other lists start empty.
                Object[] assets = typeof(ScriptableObject).IsAssignableFrom(element) ? Assets.AllOfType(element).ToArray() : new Object[0];
                IList list = type.IsArray ? Array.CreateInstance(element, assets.Length) : (IList)Activator.CreateInstance(type);
                for (int i = 0; i < assets.Length; i++)
                {
                    if (type.IsArray) list[i] = assets[i]; else list.Add(assets[i]);
                }
                return list;
            }
            if (type == typeof(AnimationCurve))
            {
                return AnimationCurve.Linear(0f, 0f, 1f, 1f);
            }
            if (!typeof(Object).IsAssignableFrom(type) || type.IsAbstract && type != typeof(TMP_Text))
            {
                return null;
            }
            if (type == typeof(GameObject))
            {
                return Make(name, parent, ui: parent is RectTransform);
            }
            if (type == typeof(Transform) || type == typeof(RectTransform))
            {
                return Make(name, parent, ui: type == typeof(RectTransform)).transform;
            }
            if (typeof(ScriptableObject).IsAssignableFrom(type))
            {
                return Assets.FirstOfType(type);
            }
            if (typeof(Component).IsAssignableFrom(type))
            {
                bool gameType = type.Assembly == typeof(StartManager).Assembly;
                if (gameType)
                {
                    Object live = Object.FindObjectsOfType(type, true).FirstOrDefault();
                    if (live != null)
                    {
                        return live;
                    }
                    if (depth >= 2)
                    {
                        return null;
                    }
                }
                Type concrete = type == typeof(TMP_Text) ? typeof(TextMeshProUGUI) : type;
                GameObject holder = Make(name, parent, ui: parent is RectTransform || typeof(Graphic).IsAssignableFrom(concrete) || typeof(TMP_Text).IsAssignableFrom(concrete));
                // A popup waits closed (inactive) until it is shown; the always-online one manages its own visuals.
                holder.SetActive(!(gameType && type.Name.EndsWith("Popup") && type != typeof(AlwaysOnlinePopup)));
                Component component = holder.AddComponent(concrete);
                if (component is AudioSource source)
                {
                    source.clip = (AudioClip)AssetLoader.BlankArt(typeof(AudioClip), name);
                }
                if (gameType)
                {
                    Fill(component, depth + 1);
                }
                return component;
            }
            if (type == typeof(TextAsset))
            {
                return null;
            }
            return AssetLoader.BlankArt(type, name);
        }
    }
}
