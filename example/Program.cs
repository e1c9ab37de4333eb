// The start: loads scene 0 (or the named scene), then plays the commands read from stdin, doing the
// engine's part: frames, the keyboard and mouse, clicks and the screen as text.
using System;
using System.Globalization;
using System.Linq;
using CommandTerminal;
using TMPro;
using Unity.Netcode;
using UnityEngine;
using UnityEngine.UIElements;

/// <summary>
/// Turns each stdin line into one command against the engine; Main reads until end of input, and a
/// command that throws is reported with its line and skipped, so later commands still run.
/// </summary>
public static class Program
{
    public static void Main(string[] args)
    {
        // Start has to come first, because the commands act on a loaded scene whose first frame
        // has already run.
        Start(args);
        for (string line; (line = Console.ReadLine()) != null;)
        {
            try
            {
                Run(line);
            }
            catch (Exception e)
            {
                Console.WriteLine("Can't do '" + line + "': " + e.Message);
            }
        }
    }

    public static void Start(params string[] args)
    {
        // Scenes are registered only while no MainMenu scene is known, so a second Start in the
        // same process does not add them again.
        if (Engine.SceneIndex("MainMenu") < 0)
        {
            Scenes.Register();
        }
        Application.isBatchMode = args.Contains("-batchmode");
        // The first argument without a leading dash names the scene; with only flags, such as
        // "-batchmode", scene 0 is loaded.
        Engine.LoadScene(args.FirstOrDefault(a => !a.StartsWith("-")) ?? Engine.SceneName(0));
        // The scene is on screen once its first frame has run.
        Engine.Frame();
    }

    public static void Run(string line)
    {
        // Only the command word is split off, so "term spawn Cheese" gives arg "spawn Cheese"; an
        // empty line gives the word "", which falls to the unknown-command case.
        var words = line.Trim().Split(' ', 2);
        var arg = words.Length > 1 ? words[1] : "";
        switch (words[0])
        {
            case "wait":
                Engine.Run(Number(arg));
                break;
            case "down":
            case "up":
                // Key names are KeyCode members, as in "down W"; the key stays held or released
                // until another command changes it, and no frame runs here.
                Input.SetKey(Enum.Parse<KeyCode>(arg), words[0] == "down");
                break;
            case "press":
                Input.SetKey(Enum.Parse<KeyCode>(arg), true);
                Engine.Frame();
                // Releasing only after the frame keeps the key down for exactly that one frame.
                Input.SetKey(Enum.Parse<KeyCode>(arg), false);
                break;
            case "look":
                // Takes two numbers, as in "look 5 -2"; if the second is missing, the index throws
                // and Main reports it.
                Input.SetAxis("Mouse X", Number(arg.Split(' ')[0]));
                Input.SetAxis("Mouse Y", Number(arg.Split(' ')[1]));
                Engine.Frame();
                break;
            case "scroll":
                Input.SetAxis("Mouse ScrollWheel", Number(arg));
                Engine.Frame();
                break;
            case "click":
                // Looks in each UIDocument for a UIElements Button of that name and clicks the
                // first one found; with none, First throws and Main reports it.
                Engine.All<UIDocument>().Select(d => d.rootVisualElement.Q<UnityEngine.UIElements.Button>(arg)).First(b => b != null).Click();
                break;
            case "gui":
                GUILayout.Click(arg);
                break;
            case "term":
                Terminal.Shell.RunCommand(arg);
                break;
            case "join":
                NetworkManager.Singleton.ConnectClient();
                break;
            case "show":
                Show(arg);
                break;
            default:
                Console.WriteLine("Unknown command: " + line);
                break;
        }
    }

    /// <summary>
    /// Invariant culture keeps "0.5" meaning one half whatever the machine's locale.
    /// </summary>
    static float Number(string s) => float.Parse(s, CultureInfo.InvariantCulture);

    static void Show(string name)
    {
        // With a name, prints every object of that name, adding its scale only when it is not one;
        // with no name, prints the whole screen.
        if (name != "")
        {
            foreach (var o in Engine.objects.Where(o => o.name == name))
            {
                var scale = o.transform.localScale != Vector3.one ? " scale " + o.transform.localScale : "";
                Console.WriteLine($"{o.name} {o.transform.position} {(o.activeInHierarchy ? "active" : "inactive")} angles {o.transform.eulerAngles}{scale}");
            }
            return;
        }
        var camera = UnityEngine.Camera.main.transform;
        Console.WriteLine($"camera {camera.position} angles {camera.eulerAngles}");
        foreach (var document in Engine.All<UIDocument>())
        {
            Show(document.rootVisualElement);
        }
        foreach (var text in Engine.All<TextMeshPro>())
        {
            Console.WriteLine($"text {text.name}: {text.text}");
        }
        foreach (var light in Engine.All<Light>().Where(l => l.enabled))
        {
            Console.WriteLine($"light {light.name} {light.transform.position}");
        }
        foreach (var sound in Engine.All<AudioSource>().Where(a => a.isPlaying))
        {
            Console.WriteLine($"sound {sound.name}");
        }
        foreach (var particles in Engine.All<ParticleSystem>().Where(p => p.isPlaying))
        {
            Console.WriteLine($"particles {particles.name}");
        }
        foreach (var label in GUILayout.Labels)
        {
            Console.WriteLine($"gui {label}");
        }
    }

    static void Show(VisualElement element)
    {
        // Unnamed elements print nothing, but their children are still walked; a ProgressBar adds
        // its value with at most one decimal, so 33.33 shows as 33.3, and the z rotation is
        // rounded to whole degrees.
        if (element.name != null)
        {
            var value = element is ProgressBar bar ? " " + bar.value.ToString("0.#", CultureInfo.InvariantCulture) : "";
            Console.WriteLine($"ui {element.name}{value} {(element.visible ? "visible" : "hidden")} rotation {element.transform.rotation.eulerAngles.z:0}");
        }
        foreach (var child in element.children)
        {
            Show(child);
        }
    }
}
