/*
 * The engine player's part that the console and the tests share: starts a fresh game, runs frames
 * at a fixed step, clicks objects the way a finger would, and prints the screen (the location,
 * every active Text with its text and every active clickable object, by path, with the map's
 * cars' positions and the Animators' states).
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text;
using Branovia.BitcoinDealer.App.Map;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

namespace BitcoinDealer.Player
{
    public static class Host
    {
        public const float FrameStep = 1f / 30f;

        /// <summary>
        /// Starts a fresh game: clears the engine, registers the scenes and the store products,
        /// builds the prefabs and loads Home. The caller sets PERSISTENT_DATA_PATH.
        /// </summary>
        public static void Start()
        {
            EngineHost.Reset();
            Scenes.Register();
            SceneManager.LoadScene("Home");
            Settle();
        }

        /// <summary>
        /// Runs one console command and returns the screen after it (with a message line first
        /// when the command could not be carried out).
        /// </summary>
        public static string Execute(string command)
        {
            string[] parts = command.Trim().Split((char[])null, 2, StringSplitOptions.RemoveEmptyEntries);
            string arg = parts.Length > 1 ? parts[1].Trim() : "";
            try
            {
                switch (parts.Length > 0 ? parts[0] : "")
                {
                    case "click":
                        Click(arg);
                        break;
                    case "wait":
                        Wait(float.Parse(arg, CultureInfo.InvariantCulture));
                        break;
                    case "screen":
                        break;
                    default:
                        throw new InvalidOperationException("unknown command: " + command.Trim());
                }
            }
            catch (Exception e) when (e is InvalidOperationException || e is FormatException)
            {
                return e.Message + "\n" + Screen();
            }
            return Screen();
        }

        /// <summary>
        /// Clicks an active clickable object given by its path or a unique end of it, then settles
        /// (see Settle). Like the engine, which handles input in a later frame than the one that
        /// drew it, one frame runs before the click. Throws InvalidOperationException when no
        /// object or more than one matches.
        /// </summary>
        public static void Click(string path)
        {
            Frames(1);
            List<KeyValuePair<string, GameObject>> matches = Match(path, Objects().Where(p => IsClickable(p.Value)));
            if (matches.Count != 1)
            {
                throw new InvalidOperationException((matches.Count == 0 ? "no clickable object: " : "ambiguous: ") + path
                    + (matches.Count == 0 ? "" : " (" + string.Join(", ", matches.Select(p => p.Key)) + ")"));
            }
            GameObject target = matches[0].Value;
            try
            {
                Button button = target.GetComponent<Button>();
                if (button != null && button.isActiveAndEnabled && button.interactable)
                {
                    button.onClick.Invoke();
                }
                else
                {
                    foreach (IPointerClickHandler handler in target.GetComponents<MonoBehaviour>().OfType<IPointerClickHandler>().ToList())
                    {
                        handler.OnPointerClick(null);
                    }
                }
            }
            catch (Exception e)
            {
                // Like the engine's input system: a fault in a click handler is logged, the game goes on.
                Console.Error.WriteLine(e);
            }
            Settle();
        }

        /// <summary>Runs that much game time in frames of the fixed step.</summary>
        public static void Wait(float seconds)
        {
            Frames((int)Math.Round(seconds / FrameStep));
        }

        /// <summary>
        /// Runs one frame, and more while a frame makes or removes objects (at most 10): an object
        /// made during a frame starts in the next one, so a new scene, a dialog it opens and the
        /// dialog's list items have all started (their buttons wired) before the next command.
        /// </summary>
        public static void Settle()
        {
            for (int i = 0; i < 10; i++)
            {
                int before = CountObjects();
                Frames(1);
                if (CountObjects() == before)
                {
                    break;
                }
            }
        }

        private static int CountObjects()
        {
            return EngineHost.RootObjects.Sum(root => root.GetComponentsInChildren<Transform>(true).Length);
        }

        public static void Frames(int count)
        {
            for (int i = 0; i < count; i++)
            {
                EngineHost.RunFrame(FrameStep);
            }
        }

        /// <summary>
        /// The location, then each active Text ("path: text") and each active clickable object or
        /// bare mark ("path"), in hierarchy order, and an empty line. Paths are object names joined by '/'.
        /// </summary>
        public static string Screen()
        {
            StringBuilder sb = new StringBuilder();
            sb.Append("location: ").Append(SceneManager.GetActiveScene().name).Append('\n');
            foreach (KeyValuePair<string, GameObject> pair in Objects())
            {
                Text text = pair.Value.GetComponent<Text>();
                if (text != null && text.isActiveAndEnabled && !string.IsNullOrWhiteSpace(text.text))
                {
                    sb.Append(pair.Key).Append(": ").Append(text.text.Replace("\r", "").Replace("\n", " | ")).Append('\n');
                }
                bool car = pair.Value.transform.parent != null && pair.Value.transform.parent.GetComponent<CarsController>() != null;
                Animator animator = pair.Value.GetComponent<Animator>();
                if (IsClickable(pair.Value) || car || animator != null
                    || (pair.Value.transform.childCount == 0 && pair.Value.GetComponents<Component>().Length == 1))
                {
                    // Clickables, the map's cars with their position, objects with
                    // their Animator's state, and bare marks the game only shows or hides (a rate's up/down arrow).
                    sb.Append(pair.Key);
                    if (car)
                    {
                        Vector3 position = pair.Value.transform.position;
                        sb.Append(string.Format(CultureInfo.InvariantCulture, " ({0:0.0}, {1:0.0})", position.x, position.y));
                    }
                    if (animator != null)
                    {
                        sb.Append(" State=").Append(animator.GetInteger("State"));
                    }
                    sb.Append('\n');
                }
            }
            return sb.Append('\n').ToString();
        }

        /// <summary>An active object by its path or a unique end of it; null if none or ambiguous.</summary>
        public static GameObject Find(string path)
        {
            List<KeyValuePair<string, GameObject>> matches = Match(path, Objects());
            return matches.Count == 1 ? matches[0].Value : null;
        }

        private static List<KeyValuePair<string, GameObject>> Match(string path, IEnumerable<KeyValuePair<string, GameObject>> objects)
        {
            List<KeyValuePair<string, GameObject>> all = objects.Where(p => p.Key == path || p.Key.EndsWith("/" + path)).ToList();
            List<KeyValuePair<string, GameObject>> exact = all.Where(p => p.Key == path).ToList();
            return exact.Count == 1 ? exact : all;
        }

        private static bool IsClickable(GameObject go)
        {
            Button button = go.GetComponent<Button>();
            return (button != null && button.isActiveAndEnabled)
                || go.GetComponents<MonoBehaviour>().Any(m => m is IPointerClickHandler && m.isActiveAndEnabled);
        }

        /// <summary>Every active object with its path, depth first in hierarchy order.</summary>
        private static IEnumerable<KeyValuePair<string, GameObject>> Objects()
        {
            List<KeyValuePair<string, GameObject>> list = new List<KeyValuePair<string, GameObject>>();
            foreach (GameObject root in EngineHost.RootObjects.Where(r => r.activeSelf).ToList())
            {
                Collect(root.transform, root.name, list);
            }
            return list;
        }

        /// <summary>
        /// Active siblings that share a name (list items) get their number among them, from 0, in
        /// brackets after the name, so each has its own path.
        /// </summary>
        private static void Collect(Transform t, string path, List<KeyValuePair<string, GameObject>> list)
        {
            list.Add(new KeyValuePair<string, GameObject>(path, t.gameObject));
            List<GameObject> children = new List<GameObject>();
            for (int i = 0; i < t.childCount; i++)
            {
                if (t.GetChild(i).gameObject.activeSelf)
                {
                    children.Add(t.GetChild(i).gameObject);
                }
            }
            foreach (GameObject child in children)
            {
                List<GameObject> same = children.Where(c => c.name == child.name).ToList();
                Collect(child.transform, path + "/" + child.name + (same.Count > 1 ? "[" + same.IndexOf(child) + "]" : ""), list);
            }
        }
    }
}
