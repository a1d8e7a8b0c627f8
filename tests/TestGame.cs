using System;
using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>The game as the player runs it, in a fresh save folder, with what it prints kept.</summary>
public sealed class TestGame : IDisposable
{
    private readonly StringWriter output = new StringWriter();
    private readonly TextWriter console = Console.Out;
    private GamePlayer player;

    public readonly string SavePath = Path.Combine(Path.GetTempPath(), "zc-test-" + Guid.NewGuid().ToString("N"));

    public TestGame()
    {
        Directory.CreateDirectory(SavePath);
        Console.SetOut(output);
        Start();
    }

    /// <summary>Starts the game again on the same save folder, as a new run of the player.</summary>
    public void Start()
    {
        player = new GamePlayer(SavePath, 7);
    }

    public string Output { get { return output.ToString(); } }

    public GameManager Manager { get { return GameManager.Instance; } }

    public GameData Data { get { return GameManager.Instance.gameData; } }

    public void Run(params string[] lines)
    {
        foreach (string line in lines)
        {
            player.Run(line);
        }
    }

    public void Quit() { player.Quit(); }

    public GameObject Find(string path) { return player.Find(path); }

    public bool Active(string path)
    {
        GameObject go = Find(path);
        return go != null && go.activeInHierarchy;
    }

    public string Text(string path) { return Find(path).GetComponent<Text>().text; }

    /// <summary>From the start panel to the given open level's 2_Play.</summary>
    public void Play(int level)
    {
        Run("click Canvas/StartPanel/StartButton",
            "click Canvas/StagePanel/ScrollView/Content/LevelButton(Clone)[" + level + "]/Click", "wait 1.2");
    }

    public GameObject[] Zombies() { return GameObject.FindGameObjectsWithTag("Enemy"); }

    public void Tap(GameObject target)
    {
        Input.Press(Camera.main.WorldToScreenPoint(target.transform.position));
        Host.Frame();
    }

    /// <summary>Taps every touchable zombie, frame after frame, until the level ends.</summary>
    public void TapUntilLevelEnds()
    {
        for (int frame = 0; frame < 30 * 200 && Host.SceneName == Constants.PLAY_SCENE; frame++)
        {
            GameObject zombie = Zombies().FirstOrDefault(z => z.GetComponent<BoxCollider2D>().enabled);
            if (zombie != null)
            {
                Tap(zombie);
            }
            else
            {
                Host.Frame();
            }
        }
        Run("wait 3");
    }

    public void Dispose()
    {
        Console.SetOut(console);
        Directory.Delete(SavePath, true);
        Assert.Empty(Host.Errors);
    }
}
