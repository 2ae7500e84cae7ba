using System;
using System.IO;
using System.Threading;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Xunit;

/// <summary>Boots the host's main scene as the game starts, with its saves in a fresh folder that Dispose removes.</summary>
sealed class MainScene : IDisposable
{
    readonly string m_dir = Path.Combine(Path.GetTempPath(), "game-" + Guid.NewGuid().ToString("N"));

    public MainScene() { boot(m_dir); }

    /// <summary>A fresh start of the host's main scene, its saves in DIR, and its first frame.</summary>
    public static void boot(string dir)
    {
        StandIn.reset();
        Application.persistentDataPath = dir;
        StandIn.loadPlaceholder(File.ReadAllText(Path.Combine(StandIn.projectRoot, "host", "MainScene.txt")));
        StandIn.frame();
    }

    /// <summary>Frames (with time for the community server to answer) until DONE holds.</summary>
    public static void waitFor(Func<bool> done)
    {
        for (int i = 0; i < 500 && !done(); i++) { StandIn.frame(); Thread.Sleep(10); }
        Assert.True(done(), string.Join("\n", StandIn.exceptions));
    }

    /// <summary>A touch on the screen point where the camera sees TARGET, then the given frames.</summary>
    public static void tap(Component target, int frames)
    {
        Vector3 p = Camera.main.WorldToScreenPoint(target.transform.position);
        StandIn.touch(new Vector2(p.x, p.y));
        StandIn.frames(frames);
    }

    /// <summary>A click on the active object NAME, then the given frames.</summary>
    public static void click(string name, int frames = 1)
    {
        Assert.True(PointerInput.click(StandIn.findActive(name)), name);
        StandIn.frames(frames);
    }

    /// <summary>New Game from the title, then the new-game guide's two pages, which hold game time until clicked.</summary>
    public static void newGame()
    {
        click("uiNewGameBtn", 30);
        click("Page1", 30);
        click("Page2", 30);
    }

    /// <summary>A line typed into the play screen's command console, then the given frames.</summary>
    public static void command(string text, int frames = 2)
    {
        InputField console = StandIn.findActive("uiCommand").GetComponent<InputField>();
        console.TypeText(text);
        console.EndEdit();
        StandIn.frames(frames);
    }

    public void Dispose() { if (Directory.Exists(m_dir)) Directory.Delete(m_dir, true); }
}
