using System;
using System.IO;
using UnityEngine;
using UnityEngine.EventSystems;
using Xunit;

/// <summary>Boots the host's main scene as the game starts, with its saves in a fresh folder that Dispose removes.</summary>
sealed class MainScene : IDisposable
{
    readonly string m_dir = Path.Combine(Path.GetTempPath(), "game-" + Guid.NewGuid().ToString("N"));

    public MainScene()
    {
        StandIn.reset();
        Application.persistentDataPath = m_dir;
        StandIn.loadPlaceholder(File.ReadAllText(Path.Combine(StandIn.projectRoot, "host", "MainScene.txt")));
        StandIn.frame();
    }

    /// <summary>A click on the active object NAME, then the given frames.</summary>
    public static void click(string name, int frames = 1)
    {
        Assert.True(PointerInput.click(StandIn.findActive(name)), name);
        StandIn.frames(frames);
    }

    public void Dispose() { if (Directory.Exists(m_dir)) Directory.Delete(m_dir, true); }
}
