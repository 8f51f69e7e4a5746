// Stands in for Unity's player on a phone (not a Unity API): runs the frame loop on real time and
// turns typed lines into what a user does on the screen. One command a line:
//   tap NAME            touch and release the active object NAME (or a path A/B/NAME)
//   type NAME TEXT      enter TEXT in the input field NAME and end the edit
//   drag NAME TO        drag from NAME onto the object TO
//   back                the phone's back key (Escape)
//   wait SECONDS        let the app run
//   show                print the screen as a person would read it (and hear it: the sounds
//                       started since the last show, the videos playing; a grid layout: a line a row)
//   say WORDS           what the speech plug-in will hear next
//   quit                end (as does the end of the input, once the commands before it are done)
// NAME matches an object's name with or without "(Clone)"; NAME[N] is the N-th (from 0) of the
// children so named under one parent. When several active objects match, the one on top (last in
// hierarchy order) is used.
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Reflection;
using System.Text;
using System.Threading;
using TMPro;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace UnityEngine
{
    public static class Host
    {
        /// <summary>Real time that runs after each command, so its effects settle.</summary>
        const float SettleSeconds = 0.6f;
        const int FrameMilliseconds = 16;
        const int DragSteps = 10;
        const int RestSteps = 3;

        /// <summary>The words the speech plug-in stand-in recognizes next (set by "say").</summary>
        public static string SpokenWords { get; set; }

        /// <summary>
        /// Runs frames until quit, the end of input or Application.Quit, executing each line read
        /// from input as a command; returns the exit code.
        /// </summary>
        public static int Run(TextReader input, TextWriter output)
        {
            BlockingCollection<string> lines = new BlockingCollection<string>();
            Thread reader = new Thread(() =>
            {
                try
                {
                    string line;
                    while ((line = input.ReadLine()) != null)
                        lines.Add(line);
                }
                finally
                {
                    lines.CompleteAdding();
                }
            }) { IsBackground = true, Name = "Input" };
            reader.Start();

            // The player starts before the user can do anything.
            RunFor(SettleSeconds);
            while (true)
            {
                if (EngineLoop.QuitRequested)
                    return 0;
                string line;
                while (lines.TryTake(out line))
                {
                    line = line.Trim();
                    if (line.Length == 0 || line.StartsWith("#", StringComparison.Ordinal))
                        continue;
                    output.WriteLine("> " + line);
                    bool go = Execute(line, output);
                    output.Flush();
                    if (!go || EngineLoop.QuitRequested)
                        return 0;
                }
                if (lines.IsCompleted)
                    return 0;
                Step();
            }
        }

        /// <summary>Runs one command; false for quit.</summary>
        public static bool Execute(string line, TextWriter output)
        {
            string[] parts = line.Split(new[] { ' ' }, 2);
            string argument = parts.Length > 1 ? parts[1].Trim() : string.Empty;
            switch (parts[0])
            {
                case "tap":
                    if (argument.Length == 0)
                        output.WriteLine("tap needs an object name");
                    else
                        Tap(argument, output);
                    break;
                case "type":
                    TypeText(argument, output);
                    break;
                case "drag":
                    Drag(argument, output);
                    break;
                case "back":
                    Input.PressKey(KeyCode.Escape);
                    break;
                case "wait":
                    float seconds;
                    if (!float.TryParse(argument, NumberStyles.Float, CultureInfo.InvariantCulture, out seconds) || seconds < 0f)
                    {
                        output.WriteLine("wait needs a number of seconds");
                        return true;
                    }
                    RunFor(seconds);
                    return true;
                case "show":
                    Show(output);
                    return true;
                case "say":
                    SpokenWords = argument;
                    output.WriteLine("the speech plug-in will hear: " + argument);
                    return true;
                case "quit":
                    return false;
                default:
                    output.WriteLine("unknown command: " + parts[0] + " (commands: tap, type, drag, back, wait, show, say, quit)");
                    return true;
            }
            RunFor(SettleSeconds);
            return true;
        }

        static void Step()
        {
            EngineLoop.Frame();
            Thread.Sleep(FrameMilliseconds);
        }

        static void RunFor(float seconds)
        {
            float end = Time.realtimeSinceStartup + seconds;
            do
            {
                Step();
            }
            while (!EngineLoop.QuitRequested && Time.realtimeSinceStartup < end);
        }

        // ---- Finding objects ----

        /// <summary>The active object named (or at the path ending in) name that is on top; null, with a message, if none.</summary>
        static GameObject Find(string name, TextWriter output, Predicate<GameObject> usable = null)
        {
            string[] parts = name.Split('/');
            List<GameObject> found = new List<GameObject>();
            foreach (GameObject root in new List<GameObject>(EngineLoop.Roots))
                Collect(root, parts, found);
            if (found.Count == 0)
            {
                output.WriteLine("no active object named " + name);
                return null;
            }
            List<GameObject> candidates = usable == null ? found : found.FindAll(usable);
            if (candidates.Count == 0)
                candidates = found;
            GameObject chosen = candidates[candidates.Count - 1];
            if (found.Count > 1)
                output.WriteLine("(" + found.Count + " objects named " + name + "; using " + PathOf(chosen) + ")");
            return chosen;
        }

        static void Collect(GameObject go, string[] parts, List<GameObject> found)
        {
            if (go.mDestroyed || !go.activeInHierarchy)
                return;
            if (Matches(go, parts))
                found.Add(go);
            foreach (Transform child in go.transform.mChildren.ToArray())
                Collect(child.gameObject, parts, found);
        }

        static bool Matches(GameObject go, string[] parts)
        {
            Transform t = go.transform;
            for (int i = parts.Length - 1; i >= 0; i--)
            {
                string part = parts[i];
                int index = -1;
                int bracket = part.LastIndexOf('[');
                if (bracket > 0 && part.EndsWith("]", StringComparison.Ordinal) && int.TryParse(part.Substring(bracket + 1, part.Length - bracket - 2), NumberStyles.None, CultureInfo.InvariantCulture, out index))
                    part = part.Substring(0, bracket);
                else
                    index = -1;
                if (t == null || !NameIs(t.gameObject, part))
                    return false;
                if (index >= 0 && (t.mParent == null || t.mParent.mChildren.FindAll(c => NameIs(c.gameObject, part)).IndexOf(t) != index))
                    return false;
                t = t.mParent;
            }
            return true;
        }

        static bool NameIs(GameObject go, string name) { return go.name == name || go.name == name + "(Clone)"; }

        static string PathOf(GameObject go)
        {
            string path = go.name;
            for (Transform t = go.transform.mParent; t != null; t = t.mParent)
                path = t.gameObject.name + "/" + path;
            return path;
        }

        // ---- Pointer events, as Unity's input module sends them ----

        /// <summary>The object itself or its nearest ancestor with an enabled handler of type T.</summary>
        static GameObject HandlerOf<T>(GameObject go) where T : class
        {
            for (Transform t = go.transform; t != null; t = t.mParent)
                foreach (Component c in t.gameObject.mComponents)
                    if (c is T && Receives(c))
                        return t.gameObject;
            return null;
        }

        static bool Receives(Component c)
        {
            Behaviour behaviour = c as Behaviour;
            return !c.mDestroyed && (behaviour == null || behaviour.isActiveAndEnabled);
        }

        /// <summary>Calls every enabled handler of type T on the object; their exceptions are logged.</summary>
        static void Send<T>(GameObject go, Action<T> call) where T : class
        {
            if (go == null)
                return;
            foreach (Component c in go.mComponents.ToArray())
            {
                T handler = c as T;
                if (handler == null || !Receives(c))
                    continue;
                try
                {
                    call(handler);
                }
                catch (Exception e)
                {
                    Debug.LogException(e);
                }
            }
        }

        static Vector2 ScreenPosition(GameObject go)
        {
            Vector3 position = go.transform.position;
            return new Vector2(position.x, position.y);
        }

        /// <summary>A finger touches the screen over the object: touch, mouse button and pointer-over, for the next frame.</summary>
        static PointerEventData Finger(GameObject over, Vector2 position, TouchPhase phase)
        {
            Input.SetTouches(new Touch { fingerId = 0, position = position, phase = phase });
            if (phase == TouchPhase.Began)
                Input.PressMouseButton(0, position);
            if (EventSystem.current != null)
                EventSystem.current.mPointerOver = over;
            return new PointerEventData(EventSystem.current) { pointerId = 0, position = position, button = PointerEventData.InputButton.Left };
        }

        static void Lift()
        {
            Input.SetTouches();
            if (EventSystem.current != null)
                EventSystem.current.mPointerOver = null;
        }

        /// <summary>
        /// Pointer down goes to the nearest down handler (or else click handler); the selection
        /// follows it. Returns the object pressed.
        /// </summary>
        static GameObject Press(GameObject over, PointerEventData data)
        {
            GameObject pressed = HandlerOf<IPointerDownHandler>(over) ?? HandlerOf<IPointerClickHandler>(over);
            if (EventSystem.current != null)
            {
                Selectable selectable = pressed != null ? pressed.GetComponent<Selectable>() : null;
                EventSystem.current.SetSelectedGameObject(selectable != null && selectable.IsInteractable() ? pressed : null);
            }
            Send<IPointerDownHandler>(pressed, h => h.OnPointerDown(data));
            return pressed;
        }

        static void Tap(string name, TextWriter output)
        {
            GameObject over = Find(name, output, go => HandlerOf<IPointerClickHandler>(go) != null || HandlerOf<IPointerDownHandler>(go) != null);
            if (over == null)
                return;
            Vector2 position = ScreenPosition(over);
            PointerEventData data = Finger(over, position, TouchPhase.Began);
            GameObject pressed = Press(over, data);
            Selectable selectable = pressed != null ? pressed.GetComponent<Selectable>() : null;
            if (pressed == null)
                output.WriteLine("nothing on " + name + " reacts to a tap");
            else if (selectable != null && !selectable.IsInteractable())
                output.WriteLine(name + " is not interactable");
            Step();

            Finger(over, position, TouchPhase.Ended);
            Send<IPointerUpHandler>(pressed, h => h.OnPointerUp(data));
            GameObject clicked = HandlerOf<IPointerClickHandler>(over);
            if (clicked != null && clicked == pressed)
                Send<IPointerClickHandler>(clicked, h => h.OnPointerClick(data));
            Step();
            Lift();
        }

        static void Drag(string argument, TextWriter output)
        {
            int space = argument.LastIndexOf(' ');
            if (space <= 0)
            {
                output.WriteLine("drag needs an object and a target: drag NAME TO");
                return;
            }
            GameObject over = Find(argument.Substring(0, space).Trim(), output, go => HandlerOf<IDragHandler>(go) != null || HandlerOf<IBeginDragHandler>(go) != null);
            GameObject target = over != null ? Find(argument.Substring(space + 1), output) : null;
            if (over == null || target == null)
                return;
            GameObject dragged = HandlerOf<IDragHandler>(over) ?? HandlerOf<IBeginDragHandler>(over);
            Vector2 from = ScreenPosition(over);
            Vector2 to = ScreenPosition(target);

            PointerEventData data = Finger(over, from, TouchPhase.Began);
            GameObject pressed = Press(over, data);
            Step();

            Send<IBeginDragHandler>(dragged, h => h.OnBeginDrag(data));
            for (int i = 1; i <= DragSteps; i++)
            {
                float t = (float)i / DragSteps;
                Vector2 position = new Vector2(Mathf.Lerp(from.x, to.x, t), Mathf.Lerp(from.y, to.y, t));
                data = Finger(over, position, TouchPhase.Moved);
                Send<IDragHandler>(dragged, h => h.OnDrag(data));
                Step();
            }
            // The finger rests on the target a moment (a few frames) before it lifts.
            data = Finger(over, to, TouchPhase.Stationary);
            for (int i = 0; i < RestSteps; i++)
                Step();

            data = Finger(target, to, TouchPhase.Ended);
            Send<IPointerUpHandler>(pressed, h => h.OnPointerUp(data));
            if (dragged != null)
            {
                Send<IDropHandler>(HandlerOf<IDropHandler>(target), h => h.OnDrop(data));
                Send<IEndDragHandler>(dragged, h => h.OnEndDrag(data));
            }
            Step();
            Lift();

            if (ReferenceEquals(dragged, null))
                output.WriteLine("nothing on " + argument.Substring(0, space).Trim() + " takes a drag: the finger only swiped");
        }

        // ---- Typing ----

        static void TypeText(string argument, TextWriter output)
        {
            string[] parts = argument.Split(new[] { ' ' }, 2);
            if (parts[0].Length == 0)
            {
                output.WriteLine("type needs an input field name: type NAME TEXT");
                return;
            }
            string text = parts.Length > 1 ? parts[1] : string.Empty;
            GameObject go = Find(parts[0], output, o => o.GetComponent<InputField>() != null || o.GetComponent<TMP_InputField>() != null);
            if (go == null)
                return;
            InputField field = go.GetComponent<InputField>();
            TMP_InputField tmpField = go.GetComponent<TMP_InputField>();
            Selectable selectable = (Selectable)field ?? tmpField;
            if (selectable == null)
            {
                output.WriteLine(parts[0] + " is not an input field");
                return;
            }
            if (!selectable.IsActive() || !selectable.IsInteractable())
            {
                output.WriteLine(parts[0] + " is not interactable");
                return;
            }
            if (EventSystem.current != null)
                EventSystem.current.SetSelectedGameObject(go);
            try
            {
                if (field != null)
                {
                    field.text = text;
                    field.onEndEdit.Invoke(field.text);
                }
                else
                {
                    tmpField.text = text;
                    tmpField.onEndEdit.Invoke(tmpField.text);
                }
            }
            catch (Exception e)
            {
                Debug.LogException(e);
            }
        }

        // ---- Show ----

        /// <summary>
        /// Prints the top screen of each screen layer (objects with a GetTopScreen method), then
        /// every active object that shows something, under the objects that hold it.
        /// </summary>
        static void Show(TextWriter output)
        {
            List<string> top = new List<string>();
            foreach (Object o in EngineLoop.SceneObjects(typeof(MonoBehaviour)))
            {
                MethodInfo getTop = o.GetType().GetMethod("GetTopScreen", BindingFlags.Instance | BindingFlags.Public, null, Type.EmptyTypes, null);
                if (getTop == null || !typeof(Component).IsAssignableFrom(getTop.ReturnType))
                    continue;
                Component screen = getTop.Invoke(o, null) as Component;
                if (screen != null)
                    top.Insert(0, ((Component)o).name + ": " + screen.name);
            }
            if (top.Count > 0)
                output.WriteLine("screens on top: " + string.Join("; ", top));
            if (AudioSource.Played.Count > 0)
                output.WriteLine("sound: " + string.Join("; ", AudioSource.Played));
            AudioSource.Played.Clear();
            List<string> videos = new List<string>();
            foreach (Object o in EngineLoop.SceneObjects(typeof(Video.VideoPlayer)))
            {
                Video.VideoPlayer player = (Video.VideoPlayer)o;
                if (player.clip != null && player.isActiveAndEnabled)
                    videos.Add(player.clip.name + (player.isPlaying ? " (playing)" : " (not playing)"));
            }
            if (videos.Count > 0)
                output.WriteLine("video: " + string.Join("; ", videos));

            List<string> lines = new List<string>();
            foreach (GameObject root in new List<GameObject>(EngineLoop.Roots))
                Describe(root, 0, lines);
            foreach (string line in lines)
                output.WriteLine(line);
        }

        static void Describe(GameObject go, int depth, List<string> lines)
        {
            if (go.mDestroyed || !go.activeInHierarchy)
                return;
            int at = lines.Count;
            foreach (Transform child in go.transform.mChildren.ToArray())
                Describe(child.gameObject, depth + 1, lines);
            string state = State(go);
            if (state.Length > 0 || lines.Count > at)
                lines.Insert(at, new string(' ', depth * 2) + go.name + (state.Length > 0 ? "  " + state : string.Empty));
            GridLayoutGroup grid = go.GetComponent<GridLayoutGroup>();
            if (grid != null && Receives(grid) && go.transform.childCount > 0)
                lines.InsertRange(at + 1, GridRows(go, grid.constraintCount, new string(' ', depth * 2 + 2)));
        }

        /// <summary>
        /// A grid layout's cells, one line a row: '#' for a cell showing something over it (an
        /// active child), '.' for an empty one.
        /// </summary>
        static List<string> GridRows(GameObject go, int columns, string indent)
        {
            List<string> rows = new List<string>();
            StringBuilder row = new StringBuilder();
            int index = 0;
            foreach (Transform cell in go.transform.mChildren)
            {
                if (!cell.gameObject.activeSelf)
                    continue;
                row.Append(index % columns == 0 ? string.Empty : " ").Append(cell.mChildren.Exists(c => c.gameObject.activeSelf) ? '#' : '.');
                if (++index % columns == 0)
                {
                    rows.Add(indent + "row " + (index / columns - 1) + ": " + row);
                    row.Clear();
                }
            }
            if (row.Length > 0)
                rows.Add(indent + "row " + index / columns + ": " + row);
            return rows;
        }

        /// <summary>What a person sees of the object: its text, field, button, toggle, slider, grid, image or the animator layers weighted in.</summary>
        static string State(GameObject go)
        {
            List<string> parts = new List<string>();
            foreach (Component c in go.mComponents)
            {
                if (!Receives(c))
                    continue;
                if (c is TMP_Text)
                {
                    string text = ((TMP_Text)c).text;
                    if (!string.IsNullOrEmpty(text))
                        parts.Add(Quote(text));
                }
                else if (c is InputField)
                    parts.Add("[input " + Quote(((InputField)c).text) + Interactable((Selectable)c) + "]");
                else if (c is TMP_InputField)
                    parts.Add("[input " + Quote(((TMP_InputField)c).text) + Interactable((Selectable)c) + "]");
                else if (c is Toggle)
                    parts.Add("[toggle " + (((Toggle)c).isOn ? "on" : "off") + Interactable((Selectable)c) + "]");
                else if (c is Slider)
                    parts.Add("[slider " + ((Slider)c).value.ToString(CultureInfo.InvariantCulture) + Interactable((Selectable)c) + "]");
                else if (c is Button)
                    parts.Add("[button" + Interactable((Selectable)c) + "]");
                else if (c is GridLayoutGroup)
                    parts.Add("[grid]");
                else if (c is Image && ((Image)c).sprite != null)
                    parts.Add("[image " + ((Image)c).sprite.name + (((Image)c).color == Color.red ? ", red" : ((Image)c).color == Color.green ? ", green" : string.Empty) + "]");
                else if (c is RawImage && ((RawImage)c).texture != null)
                    parts.Add("[image " + ((RawImage)c).texture.name + "]");
                else if (c is Animator && (((Animator)c).ShownLayers().Count > 0 || ((Animator)c).ShownValues().Count > 0))
                    parts.Add("[animator" + (((Animator)c).ShownLayers().Count > 0 ? " layer " + string.Join(", ", ((Animator)c).ShownLayers()) : string.Empty)
                        + (((Animator)c).ShownValues().Count > 0 ? " " + string.Join(" ", ((Animator)c).ShownValues()) : string.Empty) + "]");
            }
            // A graphic scaled across (a bar) shows how far it reaches.
            Graphic graphic = go.GetComponent<Graphic>();
            if (graphic != null && Receives(graphic) && go.transform.localScale.x != 1f)
                parts.Add("[width " + go.transform.localScale.x.ToString(CultureInfo.InvariantCulture) + "]");
            return string.Join(" ", parts);
        }

        static string Interactable(Selectable selectable) { return selectable.IsInteractable() ? string.Empty : ", not interactable"; }

        static string Quote(string text)
        {
            StringBuilder builder = new StringBuilder("\"");
            foreach (char ch in text)
                builder.Append(ch == '\n' ? " / " : ch == '\r' ? string.Empty : ch.ToString());
            return builder.Append('"').ToString();
        }
    }
}
