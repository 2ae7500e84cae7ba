using System;
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

public class SceneMakerTests : IDisposable
{
    // The host's scene-maker scene (home scene 1001's layout), its root renamed so that it writes no shipped file.
    const string Name = "SceneMakerTest";
    static readonly string s_file = Path.Combine(Application.streamingAssetsPath, "Scenes", Name + ".scene");
    readonly string m_dir = Path.Combine(Path.GetTempPath(), "game-" + Guid.NewGuid().ToString("N"));

    GameScene start(Func<string, string> edit)
    {
        StandIn.reset();
        Application.persistentDataPath = m_dir;
        string text = File.ReadAllText(Path.Combine(StandIn.projectRoot, "host", "SceneMaker.txt"));
        StandIn.loadPlaceholder(edit(text.Replace("Scene1001:", Name + ":")));
        StandIn.frames(2);
        return StandIn.findActive(Name).GetComponent<GameScene>();
    }

    // The placed parts go to <root name>.scene, which the game's loader reads back with the same parts; a tap walks the
    // player from the gateway.
    [Fact]
    public void WritesThePlacedPartsAndWalksThePlayer()
    {
        GameScene made = start(t => t);
        Player player = GameWorldManager.instance.player;
        Assert.Equal(-8f, player.transform.position.x, 3);
        MainScene.tap(made.goods.First(g => g.partId == 22010), 200);
        Assert.Equal(4f, player.transform.position.x, 3);

        var read = UnityEngine.Object.Instantiate(Resources.Load<GameScene>("Prefabs/Scenes/BaseGameScene"));
        Assert.True(read.loadConfigData(Name, File.ReadAllBytes(s_file)));
        Assert.True(read.buildScene());
        Assert.Equal((1001, "贫困家庭", made.size), (read.sceneID, read.sceneName, read.size));
        Assert.Equal(made.gateway.transform.position, read.gateway.transform.position);
        Func<GameScene, string> parts = s => string.Join(";", s.parts.Select(p =>
            p.name + "," + p.partId + "," + p.transform.position + "," + p.transform.localScale));
        Assert.Equal(parts(made), parts(read));
        Assert.Equal(3, read.parts.Count);
        Assert.Empty(StandIn.exceptions);
    }

    // The maker's scene is the current one, so the player walks up a stair (Character._onVerticalMovement reads the
    // current scene's stairs).
    [Fact]
    public void PlayerWalksUpAStair()
    {
        start(t => t + "  UpperRoad: Road, BoxCollider2D localPosition=4.5,2 localScale=9,1,1\n"
            + "  Stair: Stair m_topTrans=@Top m_buttomTrans=@Buttom localPosition=-1.5,0 localScale=4,4,1\n"
            + "    Top: localPosition=0.5,0.5\n    Buttom: localPosition=-0.5,-0.5\n");
        Player player = GameWorldManager.instance.player;
        float ground = player.transform.position.y;
        Vector3 p = Camera.main.WorldToScreenPoint(new Vector3(7, 3, 0));
        StandIn.touch(new Vector2(p.x, p.y));
        StandIn.frames(400);
        Assert.Equal(ground + 4, player.transform.position.y, 3);
        Assert.Empty(StandIn.exceptions);
    }

    // A scene without a Gateway is refused: no file, no exception.
    [Fact]
    public void SceneWithoutGatewayIsRefused()
    {
        start(t => string.Join("\n", t.Split('\n').Where(l => !l.TrimStart().StartsWith("Gateway:"))));
        Assert.False(File.Exists(s_file));
        Assert.Empty(StandIn.exceptions);
    }

    public void Dispose()
    {
        File.Delete(s_file);
        if (Directory.Exists(m_dir)) Directory.Delete(m_dir, true);
    }
}
