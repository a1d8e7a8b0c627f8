// The host's part of Unity's player: starts the game in 1_Main, runs frames at a fixed step and
// passes a player's commands (click, touch, back, wait, pause, resume, show) to the engine.
using System;
using System.Globalization;
using System.Linq;
using System.Text;
using UnityEngine;
using UnityEngine.UI;

public class GamePlayer
{
    /// <summary>
    /// Resets the host with the save folder and the random seed, registers the Resources prefabs
    /// and images, and gives the host Scenes.BuildScene before loading Main, so the first scene
    /// load can build its objects and its scripts can load those assets.
    /// </summary>
    public GamePlayer(string persistentDataPath, int seed)
    {
        Host.Reset(persistentDataPath, seed);
        Scenes.MakeAssets();
        Host.SceneBuilder = Scenes.BuildScene;
        Host.LoadScene(Constants.MAIN_SCENE);
    }

    public bool Quitting { get { return Host.QuitRequested; } }

    public GameObject Find(string path) { return Scenes.Find(Host.Roots(), path); }

    /// <summary>Runs one command line; false once the game has asked to quit.</summary>
    public bool Run(string line)
    {
        // Only the first space splits, so "click Canvas/StartPanel/StartButton" keeps the whole
        // path as the argument; a blank line gives the single part "", which the empty case
        // ignores.
        string[] parts = line.Trim().Split(' ', 2);
        string arg = parts.Length > 1 ? parts[1].Trim() : "";
        switch (parts[0])
        {
            case "click":
                Click(arg);
                break;
            case "touch":
                Touch(arg);
                break;
            // One frame runs after the key press so that a script's Update can see it.
            case "back":
                Input.PressKey(KeyCode.Escape);
                Host.Frame();
                break;
            case "wait":
                // The invariant culture makes "0.5" parse the same on every locale; text that is
                // not a number throws out of Run.
                Wait(float.Parse(arg, CultureInfo.InvariantCulture));
                break;
            case "pause":
            case "resume":
                // Sends true for pause and false for resume; no frame runs, so nothing scheduled
                // by the call advances until a later wait.
                Host.SendToAll("OnApplicationPause", parts[0] == "pause");
                break;
            case "show":
                Console.Write(Show());
                break;
            case "":
                break;
            default:
                Console.WriteLine("commands: click PATH, touch NAME, back, wait SECONDS, pause, resume, show");
                break;
        }
        return !Host.QuitRequested;
    }

    /// <summary>Ends the game as Application.Quit does: every behaviour gets OnApplicationQuit.</summary>
    public void Quit()
    {
        Host.SendToAll("OnApplicationQuit");
    }

    /// <summary>
    /// Runs round(seconds / Host.Step) frames and stops early once the game asks to quit; with a
    /// step of 0.02, "wait 1" runs 50 frames, and anything under half a step runs none.
    /// </summary>
    public void Wait(float seconds)
    {
        for (int i = (int)Math.Round(seconds / Host.Step); i > 0 && !Host.QuitRequested; i--)
        {
            Host.Frame();
        }
    }

    /// <summary>
    /// Reports the first reason a click can't happen (no Button at the path, inactive in the
    /// hierarchy, not interactable) and runs no frame then; otherwise it invokes onClick directly
    /// and then runs one frame.
    /// </summary>
    private void Click(string path)
    {
        GameObject go = Find(path);
        Button button = go == null ? null : go.GetComponent<Button>();
        if (button == null)
        {
            Console.WriteLine("no button at " + path);
        }
        else if (!go.activeInHierarchy)
        {
            Console.WriteLine("not active: " + path);
        }
        else if (!button.interactable)
        {
            Console.WriteLine("not interactable: " + path);
        }
        else
        {
            button.onClick.Invoke();
            Host.Frame();
        }
    }

    private void Touch(string name)
    {
        // Searches every root depth-first, parent before children, so with duplicate names the
        // first active one in that order is touched.
        GameObject target = Host.Roots().SelectMany(Tree).FirstOrDefault(go => go.name == name && go.activeInHierarchy);
        if (target == null)
        {
            Console.WriteLine("nothing named " + name + " on screen");
            return;
        }
        // Presses at the screen point of the object's world position through the main camera, then
        // runs one frame so an Update reading the mouse can hit-test it.
        Input.Press(Camera.main.WorldToScreenPoint(target.transform.position));
        Host.Frame();
    }

    /// <summary>
    /// Lazily yields the object and then each child's subtree in child order.
    /// </summary>
    private static System.Collections.Generic.IEnumerable<GameObject> Tree(GameObject go)
    {
        return new[] { go }.Concat(Scenes.Children(go).SelectMany(Tree));
    }

    /// <summary>The screen as text: each active object, indented, with what it shows.</summary>
    public string Show()
    {
        var screen = new StringBuilder("[" + Host.SceneName + "]\n");
        foreach (GameObject root in Host.Roots())
        {
            Show(root, 0, screen);
        }
        return screen.ToString();
    }

    private static void Show(GameObject go, int depth, StringBuilder screen)
    {
        // An inactive object is skipped together with its whole subtree.
        if (!go.activeInHierarchy)
        {
            return;
        }
        screen.Append(new string(' ', depth * 2)).Append(go.name);
        // Each object takes one line, with one note for each component in component order.
        foreach (Component c in go.GetComponents<Component>())
        {
            // A disabled Text shows nothing, and newlines become spaces to keep each object on one
            // line.
            if (c is Text && ((Text)c).enabled)
            {
                screen.Append(" \"").Append(((Text)c).text.Replace("\n", " ")).Append('"');
            }
            else if (c is Button)
            {
                screen.Append(((Button)c).interactable ? " [button]" : " [button, not interactable]");
            }
            else if (c is Image && go.GetComponent<Button>() == null)
            {
                Image image = (Image)c;
                screen.Append(image.enabled ? "" : " (image off)").Append(image.fillAmount < 1 ? " fill=" + image.fillAmount.ToString("0.00") : "");
            }
            else if (c is Scrollbar)
            {
                Scrollbar bar = (Scrollbar)c;
                screen.Append(" size=" + bar.size.ToString("0.00") + " value=" + bar.value.ToString("0.00"));
            }
            else if (c is RectTransform)
            {
                // The cast to Vector3 only reuses its text format for the 2D position.
                screen.Append(" anchored at " + (Vector3)((RectTransform)c).anchoredPosition);
            }
            else if (c is SpriteRenderer)
            {
                screen.Append(" at " + go.transform.position).Append(((SpriteRenderer)c).enabled ? "" : " (hidden)");
            }
            else if (c is AudioSource)
            {
                AudioSource source = (AudioSource)c;
                screen.Append(" audio(" + (source.isPlaying ? "playing " + source.clip : "quiet") + (source.mute ? ", muted" : "") + ")");
            }
        }
        screen.Append('\n');
        foreach (GameObject child in Scenes.Children(go))
        {
            Show(child, depth + 1, screen);
        }
    }
}
