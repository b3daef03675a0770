using System;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using UnityStandardAssets.CrossPlatformInput;

namespace Example
{
    /// <summary>
    /// The host's part of the engine: it holds the two scenes, runs the frames and takes the
    /// player's input as typed commands.
    /// </summary>
    public class Host
    {
        public Host(string scene = "menu")
        {
            Engine.Reset();
            CrossPlatformInputManager.SetAxis("Horizontal", 0);
            CrossPlatformInputManager.SetAxis("Vertical", 0);
            Engine.RegisterScene("menu", MenuScene.Build);
            Engine.RegisterScene("game", GameScene.Build);
            Engine.LoadScene(scene);
        }

        public bool Quit => Engine.QuitRequested;

        public static void Main(string[] args)
        {
            var host = new Host(args.Length > 0 ? args[0] : "menu");
            string line;
            while (!host.Quit && (line = Console.ReadLine()) != null) host.Execute(line, Console.Out);
            PlayerPrefs.Save();
        }

        public string Execute(string line)
        {
            var output = new StringWriter();
            Execute(line, output);
            return output.ToString();
        }

        public void Execute(string line, TextWriter output)
        {
            line = line.Trim();
            int space = line.IndexOf(' ');
            string command = space < 0 ? line : line.Substring(0, space);
            string rest = space < 0 ? string.Empty : line.Substring(space + 1).Trim();
            switch (command)
            {
                case "": break;
                case "click": Click(rest, output); break;
                case "axis":
                    var values = rest.Split(' ', StringSplitOptions.RemoveEmptyEntries).Select(v => float.Parse(v, CultureInfo.InvariantCulture)).ToArray();
                    CrossPlatformInputManager.SetAxis("Horizontal", values[0]);
                    CrossPlatformInputManager.SetAxis("Vertical", values[1]);
                    break;
                case "key":
                    Input.PressKey(Enum.Parse<KeyCode>(rest, true));
                    Engine.Frame();
                    break;
                case "goto": GoTo(rest, output); break;
                case "wait":
                    int frames = (int)Math.Round(float.Parse(rest, CultureInfo.InvariantCulture) / Engine.FrameTime);
                    for (int i = 0; i < frames && !Quit; i++) Engine.Frame();
                    break;
                case "menu": ContextMenu(rest, output); break;
                case "show": Show(output); break;
                default: output.WriteLine("unknown command: " + command); break;
            }
        }

        static GameObject Active(string name) => Engine.AllObjects().FirstOrDefault(go => go.activeInHierarchy && go.name == name);

        /// <summary>
        /// A tap: the Button's onClick when interactable, then pointer down and up.
        /// </summary>
        static void Click(string name, TextWriter output)
        {
            var go = Active(name);
            if (go == null)
            {
                output.WriteLine("no active object " + name);
                return;
            }
            var button = go.GetComponent<Button>();
            if (button != null && button.enabled && button.interactable) button.onClick.Invoke();
            var data = new PointerEventData(EventSystem.current);
            foreach (var handler in go.GetComponents<IPointerDownHandler>()) Guard(() => handler.OnPointerDown(data));
            foreach (var handler in go.GetComponents<IPointerUpHandler>()) Guard(() => handler.OnPointerUp(data));
        }

        static void Guard(Action action)
        {
            try { action(); }
            catch (Exception e) { Engine.LogException(e); }
        }

        static GameObject Player() => Engine.AllObjects().FirstOrDefault(go => go.activeInHierarchy && go.CompareTag("Player"));

        /// <summary>
        /// Sets the player down at the active world object (not a UI element) whose name is or
        /// begins with name, the nearest one when there are several.
        /// </summary>
        static void GoTo(string name, TextWriter output)
        {
            var player = Player();
            var target = player == null ? null : Engine.AllObjects()
                .Where(go => go.activeInHierarchy && go != player && !(go.transform is RectTransform) && go.name.StartsWith(name, StringComparison.Ordinal))
                .OrderBy(go => (go.transform.position - player.transform.position).sqrMagnitude).FirstOrDefault();
            if (target == null)
            {
                output.WriteLine("no active object " + name);
                return;
            }
            player.transform.position = target.transform.position;
        }

        /// <summary>
        /// The editor's context menu: "menu NAME ITEM", NAME being the object's name.
        /// </summary>
        static void ContextMenu(string rest, TextWriter output)
        {
            var words = rest.Split(' ');
            for (int split = words.Length - 1; split > 0; split--)
            {
                string name = string.Join(" ", words.Take(split)), item = string.Join(" ", words.Skip(split));
                var objects = Engine.AllObjects().Where(go => go.name == name).OrderBy(go => go.activeInHierarchy ? 0 : 1);
                foreach (var go in objects)
                    foreach (var mb in go.GetComponents<MonoBehaviour>())
                    {
                        var method = mb.GetType().GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic)
                            .FirstOrDefault(m => m.GetCustomAttributes<UnityEngine.ContextMenu>().Any(a => a.menuItem == item));
                        if (method == null) continue;
                        try { method.Invoke(mb, method.GetParameters().Length == 0 ? null : new object[] { 0 }); }
                        catch (TargetInvocationException e) { Engine.LogException(e.InnerException); }
                        return;
                    }
            }
            output.WriteLine("no context menu " + rest);
        }

        static string F(float v) => v.ToString("0.00", CultureInfo.InvariantCulture);

        /// <summary>
        /// The screen, in hierarchy order.
        /// </summary>
        public static void Show(TextWriter output)
        {
            var player = Player();
            if (player != null) output.WriteLine("player " + player.transform.position);
            foreach (var go in Engine.AllObjects().Where(g => g.activeInHierarchy))
                foreach (var c in go.GetComponents<Component>())
                    switch (c)
                    {
                        case Text t when t.enabled: output.WriteLine($"text {go.name}: {t.text?.Replace("\n", "\\n")}"); break;
                        case TextMesh m: output.WriteLine($"text {go.name}: {m.text?.Replace("\n", "\\n")}"); break;
                        case Button b when b.enabled: output.WriteLine($"button {go.name}" + (b.interactable ? "" : " disabled")); break;
                        case Slider s when s.enabled: output.WriteLine($"slider {go.name}: {F(s.value)}"); break;
                        case Image i when i.enabled: output.WriteLine($"image {go.name}: {(i.sprite == null ? "-" : i.sprite.name)}, fill {F(i.fillAmount)}, {i.color}"); break;
                    }
        }
    }
}
