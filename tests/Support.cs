/*
 * Base class of the test classes: its constructor captures console output and resets menu mode,
 * cursor and random seed, Play feeds script lines to the program, and Dispose releases keys and
 * restores the console.
 */
using System;
using System.IO;
using System.Linq;
using Unity.Netcode;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

// Each test starts the example afresh and plays its input; the engine is static, so tests run one at a time.
public abstract class GameTest : IDisposable
{
    readonly StringWriter output = new StringWriter();
    readonly TextWriter stdout = Console.Out;

    protected GameTest()
    {
        // Everything the game writes to Console lands in this test's buffer, which Output reads.
        Console.SetOut(output);
        MainMenuSettings.Mode = StartMode.None;
        Cursor.lockState = CursorLockMode.None;
        // A fixed seed makes random choices repeat between runs.
        UnityEngine.Random.InitState(1);
    }

    public void Dispose()
    {
        // A key left down by a script (down without up) would otherwise stay held into the next
        // test.
        foreach (var key in Enum.GetValues<KeyCode>())
        {
            Input.SetKey(key, false);
        }
        Input.EndFrame();
        Console.SetOut(stdout);
    }

    protected string Output => output.ToString();

    protected void Start(params string[] args) => Program.Start(args);

    protected void Play(string script)
    {
        // Each non-empty line is one command; trailing newlines add no empty commands.
        foreach (var line in script.Split('\n', StringSplitOptions.RemoveEmptyEntries))
        {
            Program.Run(line.Trim());
        }
    }

    protected void Host()
    {
        Start();
        // The wait gives the host time to load the scene and spawn its player.
        Play("click BtnStartHost\nwait 1");
    }

    protected static NetworkManager Network => NetworkManager.Singleton;

    protected static Player Self => PlayerManager.Instance.Self;

    protected static T Find<T>(string name) where T : Component => Engine.All<T>().First(c => c.name == name);
}
