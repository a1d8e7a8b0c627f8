/*
 * Plays levels end to end through TestGame and checks the game's state, UI and scene afterwards.
 * Each test builds a fresh TestGame in a using block and may write a save with Prepare. It then
 * enters a level with Play and advances it with Run commands such as "wait <seconds>", "click
 * <path>", "back" and "pause", or with Tap on a zombie. UI paths are slash-separated scene paths,
 * and a bracketed number counted from 1 picks among equally named siblings. Host.SceneName,
 * Time.timeScale, SoundManager.Instance and GooglePlayManager.instance are read as shared state
 * once the commands have run.
 */
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class PlayTests
{
    /// <summary>
    /// Path prefix of the in-game item bar, joined with BombButton, HeartButton or MeatButton and
    /// their children.
    /// </summary>
    private const string Items = "Canvas/InGameUI/ItemBar/";

    /// <summary>Opens levels 1 to the given one, with these item counts, as a saved game would.</summary>
    private static void Prepare(TestGame game, int level, int tapLevel = 1, int items = 0)
    {
        // Marks levels 1 to level active and all but the last cleared; with level 45, indices 0 to
        // 44 turn active and 0 to 43 cleared, so level 45 is the open, uncleared one.
        for (int i = 0; i < level; i++)
        {
            game.Data.levelList[i].active = true;
            game.Data.levelList[i].isCleared = i < level - 1;
        }
        game.Data.nextLevel = level;
        // Index 0 of itemInfo is the tap item, which keeps a level rather than a count; 1 is its
        // lowest level.
        game.Data.itemInfo[0].level = tapLevel;
        // Bomb, heart and meat all get the same count, so items = 1 gives one use of each.
        game.Manager.UpdateItemBomb(items);
        game.Manager.UpdateItemHeart(items);
        game.Manager.UpdateItemMeat(items);
        // Start reloads the game from the save file, so the values above take effect only because
        // they are saved first.
        game.Manager.GameDataSave();
        game.Start();
    }

    [Fact]
    public void LevelSpawnsItsZombiesFromPoolsThatWalkDigFadeAndFly()
    {
        using (var game = new TestGame())
        {
            // Level 45 must spawn diggers, faders and walkers, since the flags below must all be
            // seen before it ends.
            Prepare(game, 45);
            game.Play(45);
            Assert.Equal("bg_rural(Clone)", game.Find("BgCanvas").transform.GetChild(0).name);
            Assert.Equal(9, game.Find("EnemyCanvas").transform.childCount);

            bool dug = false, faded = false, walked = false;

            // Runs until the scene leaves the play scene, by losing or clearing, so every zombie
            // the level spawns gets sampled.
            while (Host.SceneName == Constants.PLAY_SCENE)
            {
                // Heights are taken before each step, so the drop can be measured for each zombie
                // that existed at the start of the step.
                var before = game.Zombies().ToDictionary(z => z, z => z.transform.position.y);
                game.Run("wait 0.034");
                // Zombies destroyed or sent back to their pool during the step are skipped, since
                // their position no longer shows a move.
                foreach (GameObject z in before.Keys.Where(z => z != null && z.activeInHierarchy))
                {
                    Enemy enemy = z.GetComponent<Enemy>();
                    float step = before[z] - z.transform.position.y;
                    // A digging zombie counts only while its sprite and collider are both off, and
                    // a faded one only while its collider is off.
                    dug |= enemy.isDig && !z.GetComponent<SpriteRenderer>().enabled && !z.GetComponent<BoxCollider2D>().enabled;
                    faded |= enemy.isTransparent && !z.GetComponent<BoxCollider2D>().enabled;
                    // Step is the height before minus the height after, so it is positive when y
                    // fell.
                    walked |= !enemy.isBat && step > 0;
                    if (enemy.isBat)
                    {
                        // Bats fall a fixed amount each step: 0.8 × 1.44 / 30 = 0.0384, checked to
                        // three decimal places.
                        Assert.Equal(0.8f * 1.44f / 30, step, 3);
                    }
                    // Each zombie must sit under the pool object named after its prefab with "
                    // Pool" appended.
                    Assert.Equal(z.transform.parent.name, enemy.prefabName + " Pool");
                }
            }
            Assert.True(dug, "dug");
            Assert.True(faded, "faded");
            Assert.True(walked, "walked");
        }
    }

    [Fact]
    public void TappingHurtsAZombieUntilItDiesScoresAndGoesBackToItsPool()
    {
        using (var game = new TestGame())
        {
            // No Prepare here: a fresh game starts with only level 1 open.
            game.Play(1);
            // Three seconds in, at least one zombie must be on screen for Zombies()[0] to pick.
            game.Run("wait 3");
            GameObject zombie = game.Zombies()[0];
            // One tap turns on the zombie's first child and leaves it at 13 health.
            game.Tap(zombie);
            Assert.True(zombie.transform.GetChild(0).gameObject.activeSelf);
            Assert.Equal(13f, (float)zombie.GetComponent<Enemy>().health);

            // Two more taps kill it: the score becomes 9, the kill count 1, and the animator's Die
            // flag is set.
            game.Tap(zombie);
            game.Tap(zombie);
            Assert.Equal(9, (long)game.Manager.score);
            Assert.Equal(1, (int)game.Manager.numOfKilledZombies);
            Assert.Equal("9", game.Text("Canvas/InGameUI/ScoreBoard/Score"));
            Assert.True(zombie.GetComponent<Animator>().GetBool("Die"));
            // A tap on a zombie that is already dying must add no score.
            game.Tap(zombie);
            Assert.Equal(9, (long)game.Manager.score);
            // 0.6 s later the zombie is deactivated rather than destroyed.
            game.Run("wait 0.6");
            Assert.False(zombie.activeSelf);
        }
    }

    [Fact]
    public void ADiggingOrFadedZombieCannotBeTouched()
    {
        using (var game = new TestGame())
        {
            Prepare(game, 40);
            game.Play(40);
            GameObject hidden = null;
            // Samples up to 900 steps of 0.034 s, about 30.6 s of play, and stops at the first
            // zombie that is digging or faded; if none appears, hidden stays null and the next
            // line throws.
            for (int i = 0; i < 30 * 30 && hidden == null; i++)
            {
                game.Run("wait 0.034");
                hidden = game.Zombies().FirstOrDefault(z => z.GetComponent<Enemy>().isDig || z.GetComponent<Enemy>().isTransparent);
            }
            float health = hidden.GetComponent<Enemy>().health;
            // The tap must leave the hidden zombie's health unchanged.
            game.Tap(hidden);
            Assert.Equal(health, (float)hidden.GetComponent<Enemy>().health);
        }
    }

    [Fact]
    public void BombHeartAndMeatWorkOnTheZombies()
    {
        using (var game = new TestGame())
        {
            // One bomb, one heart and one meat, with tap level 1, on level 1.
            Prepare(game, 1, 1, 1);
            game.Play(1);
            game.Run("wait 6");
            GameObject[] zombies = game.Zombies();
            Assert.NotEmpty(zombies);

            // The bomb marks every zombie on screen as being killed at once and counts each of
            // them as a kill. It uses up the only bomb and leaves the button disabled behind its
            // cooldown, with no badge.
            game.Run("click " + Items + "BombButton");
            Assert.All(zombies, z => Assert.True(z.GetComponent<Enemy>().isBeingKilled));
            Assert.Equal(0, (int)game.Data.itemInfo[1].number);
            Assert.False(game.Active(Items + "BombButton/Badge"));
            Assert.True(game.Active(Items + "BombButton/Cooldown"));
            Assert.False(game.Find(Items + "BombButton").GetComponent<Button>().interactable);
            Assert.Equal(zombies.Length, (int)game.Manager.numOfKilledZombies);

            // The heart raises the three starting hearts to four and shows the extra one as "+1"
            // text.
            game.Run("click " + Items + "HeartButton");
            Assert.Equal(4, (int)game.Manager.numOfHearts);
            Assert.Equal("+1", game.Text("Canvas/InGameUI/HeartPanel/ExtraHearts"));
            Assert.True(game.Find("Canvas/InGameUI/HeartPanel/ExtraHearts").GetComponent<Text>().enabled);

            // Meat is used 3 s later, with zombies on screen: the first one stops with speed 0 and
            // animator AnimState 1.
            game.Run("wait 3", "click " + Items + "MeatButton");
            Assert.False(game.Active(Items + "MeatButton/Badge"));
            GameObject stopped = game.Zombies()[0];
            Assert.Equal(0f, (float)stopped.GetComponent<Enemy>().speed);
            Assert.Equal(1, stopped.GetComponent<Animator>().GetInteger("AnimState"));
            int count = game.Zombies().Length;
            // No new zombie spawns for 4.9 s; by 5.1 s the stopped one walks again at speed 0.3
            // with AnimState 0, so the meat's effect ends between those two times.
            game.Run("wait 4.9");
            Assert.Equal(count, game.Zombies().Length);
            game.Run("wait 0.2");
            Assert.Equal(0.3f, (float)stopped.GetComponent<Enemy>().speed, 3);
            Assert.Equal(0, stopped.GetComponent<Animator>().GetInteger("AnimState"));
            // Three more seconds must bring new spawns.
            game.Run("wait 3");
            Assert.True(game.Zombies().Length > count);
        }
    }

    [Fact]
    public void ZombiesAtTheBottomCostHeartsUntilTheGameIsLost()
    {
        using (var game = new TestGame())
        {
            game.Play(1);
            game.Run("wait 6");
            // Each pass picks a zombie not already being killed and taps it three times, the
            // number of taps that kills a fresh zombie in the test above.
            for (int kills = 0; kills < 3; kills++)
            {
                GameObject zombie = game.Zombies().First(z => !z.GetComponent<Enemy>().isBeingKilled);
                game.Tap(zombie);
                game.Tap(zombie);
                game.Tap(zombie);
            }
            // Forty seconds lets the other zombies reach the bottom; each heart lost writes one
            // "vibrate" to the output, and the third loss ends the game.
            game.Run("wait 40");
            // Splitting on a word gives one more piece than it has occurrences, hence the minus
            // one.
            Assert.Equal(3, game.Output.Split("vibrate").Length - 1);
            Assert.Equal(Constants.MAIN_SCENE, Host.SceneName);
            Assert.True(game.Active("Canvas/ScorePanel/FailPanel"));
            Assert.Equal(GameManager.StageMode.failScore, game.Manager.stageMode);
            // Coins are truncated: 1 × 3.9 × 4.9 = 19.11 gives 19, the same number as the fail
            // panel's Bonus digit.
            Assert.Equal((int)(1 * 3.9f * 4.9f), (int)game.Data.coins);
            Assert.Equal("19", game.Text("Canvas/ScorePanel/FailPanel/Bonus/Digit"));
            Assert.Equal(SoundManager.Instance.bgmUIFail, SoundManager.Instance.bgmSource.clip);
        }
    }

    [Fact]
    public void AfterThePlayTimeTheBossComesAndClearingOpensTheNextLevel()
    {
        using (var game = new TestGame())
        {
            // Starting from 95 kills, clearing the level passes 100 in total, which must report
            // the 100-kill achievement.
            game.Data.totalZombieKill = 95;
            game.Play(1);
            // At 30.5 s the play-time bar is full, the boss music plays, the danger sign shows and
            // exactly one boss is on screen.
            game.Run("wait 30.5");
            Assert.Equal(1f, game.Find("Canvas/InGameUI/PlayTimeBar").GetComponent<Scrollbar>().value, 3);
            Assert.Equal(SoundManager.Instance.bgmBoss, SoundManager.Instance.bgmSource.clip);
            Assert.True(game.Active("Canvas/DangerSign"));
            Assert.Single(game.Zombies(), z => z.GetComponent<Enemy>().isBoss);

            // The score and kill count read right after the level ends are the values the clear
            // panel and the save must agree with.
            game.TapUntilLevelEnds();
            long score = game.Manager.score;
            int kills = game.Manager.numOfKilledZombies;
            Assert.True(game.Active("Canvas/ScorePanel/ClearPanel"));
            Assert.True(game.Data.levelList[0].isCleared);
            Assert.True(game.Data.levelList[1].active);
            Assert.Equal(2, game.Data.nextLevel);
            Assert.Equal(score.ToString(), game.Text("Canvas/ScorePanel/ClearPanel/Score/Digit"));
            // Coins earned are kills × 3.9 × 4.9, truncated; 5 kills would give (int)95.55 = 95.
            int coins = (int)(kills * 3.9f * 4.9f);
            Assert.Equal(coins.ToString(), game.Text("Canvas/ScorePanel/ClearPanel/Coins/Digit"));
            Assert.Equal(coins, (int)game.Data.coins);
            Assert.Equal(score, game.Data.totalScore);
            Assert.Equal(95 + kills, game.Data.totalZombieKill);
            // The leaderboard entry receives this level's score.
            Assert.Equal(score, GooglePlayManager.instance.scores[Constants.LEADERBOARD_NAME]);
            Assert.Contains(Constants.KILL_100_ZOMBIES, GooglePlayManager.instance.achievements);

            // Restarting reloads from the save, so nextLevel stays 2 only if the clear was already
            // saved.
            game.Start();
            Assert.Equal(2, game.Data.nextLevel);
        }
    }

    [Fact]
    public void PauseStopsTheGameAndItsModalResumesRestartsAndLeaves()
    {
        using (var game = new TestGame())
        {
            const string panel = "Canvas/InGameUI/PauseModal/PausePanel/";
            game.Play(1);
            // 0.4 s after the pause click, the modal is open and Time.timeScale is 0.
            game.Run("wait 2", "click Canvas/InGameUI/PauseButton", "wait 0.4");
            Assert.True(game.Active("Canvas/InGameUI/PauseModal"));
            Assert.Equal(0f, Time.timeScale);
            Scrollbar playTime = game.Find("Canvas/InGameUI/PlayTimeBar").GetComponent<Scrollbar>();
            float before = playTime.value;
            // While paused, the play-time bar must not move during 3 s of waiting.
            game.Run("wait 3");
            Assert.Equal(before, playTime.value);

            // Toggling BGM and sound effects on the pause panel shows their off marks, saves bgm
            // as false and mutes the effect source.
            game.Run("click " + panel + "BgmButton", "click " + panel + "FxButton");
            Assert.True(game.Active(panel + "BgmButton/OffMark"));
            Assert.True(game.Active(panel + "FxButton/OffMark"));
            Assert.False(game.Data.bgm);
            Assert.True(SoundManager.Instance.effectSource.mute);

            // Resume brings timeScale back to 1 and hides the modal.
            game.Run("click " + panel + "ResumeButton", "wait 0.4");
            Assert.Equal(1f, Time.timeScale);
            Assert.False(game.Active("Canvas/InGameUI/PauseModal"));
            // A resume clicked only 0.1 s after pausing must end in the same state.
            game.Run("click Canvas/InGameUI/PauseButton", "wait 0.1", "click " + panel + "ResumeButton", "wait 0.5");
            Assert.Equal(1f, Time.timeScale);
            Assert.False(game.Active("Canvas/InGameUI/PauseModal"));

            // The "pause" command must pause the game just as the button does.
            game.Run("pause", "wait 0.4");
            Assert.Equal(0f, Time.timeScale);
            // Restart reloads the play scene with the play-time bar back at 0.
            game.Run("click " + panel + "RestartButton", "wait 0.8");
            Assert.Equal(Constants.PLAY_SCENE, Host.SceneName);
            Assert.Equal(0f, game.Find("Canvas/InGameUI/PlayTimeBar").GetComponent<Scrollbar>().value);

            // Two back presses, with waits between them, leave the level for the main scene's
            // stage map.
            game.Run("back", "wait 0.4", "back", "wait 1.5");
            Assert.Equal(Constants.MAIN_SCENE, Host.SceneName);
            Assert.True(game.Active("Canvas/StagePanel"));
        }
    }

    [Fact]
    public void ScorePanelDoublesTheCoinsOnceAndLeadsHomeOrToTheMap()
    {
        using (var game = new TestGame())
        {
            // Clears level 1 first, so the clear panel and its video button are showing.
            game.Play(1);
            game.TapUntilLevelEnds();
            int coins = game.Data.coins;
            // Watching the video doubles the coins in the save and on the panel, then hides the
            // button so it cannot be used again.
            game.Run("click Canvas/ScorePanel/ClearPanel/WatchVideoButton", "wait 1");
            Assert.Equal(2 * coins, (int)game.Data.coins);
            Assert.Equal((2 * coins).ToString(), game.Text("Canvas/ScorePanel/ClearPanel/Coins/Digit"));
            Assert.False(game.Active("Canvas/ScorePanel/ClearPanel/WatchVideoButton"));

            // Next opens the stage map with level 2 now open.
            game.Run("click Canvas/ScorePanel/NextButton");
            Assert.True(game.Active("Canvas/StagePanel"));
            Assert.True(game.Active("Canvas/StagePanel/ScrollView/Content/LevelButton(Clone)[2]/Open"));

            // Level 2 is played without tapping and lost within 45 s; Home then returns to the
            // start panel with the menu music.
            game.Play(2);
            game.Run("wait 45");
            Assert.True(game.Active("Canvas/ScorePanel/FailPanel"));
            game.Run("click Canvas/ScorePanel/HomeButton");
            Assert.True(game.Active("Canvas/StartPanel"));
            Assert.Equal(SoundManager.Instance.bgmUI, SoundManager.Instance.bgmSource.clip);
        }
    }

    [Fact]
    public void BackKeyOnTheFailPanelOpensTheStageMap()
    {
        using (var game = new TestGame())
        {
            // Waiting 45 s without tapping loses level 1; back on the fail panel then opens the
            // stage map and sets stageMode to stage.
            game.Play(1);
            game.Run("wait 45", "back");
            Assert.True(game.Active("Canvas/StagePanel"));
            Assert.Equal(GameManager.StageMode.stage, game.Manager.stageMode);
        }
    }

    [Fact]
    public void WithEveryLevelClearedTheStageMapOpensOnLevelSixty()
    {
        using (var game = new TestGame())
        {
            // Prepare leaves level 60 open but uncleared; the playing level is then set to 60 and
            // UpdateLevelInfo runs before a second save and reload, so the map reads the updated
            // state.
            Prepare(game, 60);
            game.Manager.playingLevel = 60;
            game.Manager.UpdateLevelInfo();
            game.Manager.GameDataSave();
            game.Start();
            game.Run("click Canvas/StartPanel/StartButton");
            Assert.True(game.Active("Canvas/StagePanel"));
            // With level 60 reached, the map's content sits at y = -8000, compared with -640 when
            // level 2 is next in StageMapTests.
            Assert.Equal(-8000f, game.Find("Canvas/StagePanel/ScrollView/Content").transform.position.y);
        }
    }
}
