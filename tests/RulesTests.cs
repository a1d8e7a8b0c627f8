/*
 * Checks game rules outside of normal play: the save round trip and recovery from a cut-off file,
 * and the price and level limits of the item shop. It also covers the wait before the free-gems
 * button returns, weighted spawning under a comma-decimal culture, the heart display, the boss
 * ending a game and the achievements reported on a clear. Tests set GameData or GameManager values
 * directly, save and call Start where a rule depends on loading, and drive the UI by path through
 * TestGame.Run.
 */
using System;
using System.Globalization;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class RulesTests
{
    /// <summary>
    /// Path prefix of the shop modal on the stage map.
    /// </summary>
    private const string Shop = "Canvas/StagePanel/ShopModal/";

    [Fact]
    public void SaveIsReadBackFieldByField()
    {
        using (var game = new TestGame())
        {
            GameData data = game.Data;
            data.coins = 123;
            data.jewel = 45;
            data.totalScore = 6789;
            data.totalZombieKill = 321;
            data.nextLevel = 7;
            data.bgm = false;
            data.sound = false;
            // This value is beyond the int range, so it checks that the long tick count is saved
            // in full.
            data.lastWatchedDailyAds = 638000000000000000;
            data.levelList[5].active = true;
            data.levelList[4].isCleared = true;
            data.itemInfo[0].level = 9;
            data.itemInfo[1].number = 2;
            data.itemInfo[2].number = 3;
            data.itemInfo[3].number = 4;
            game.Manager.GameDataSave();
            game.Start();

            data = game.Data;
            Assert.Equal(new object[] { 123, 45, 6789L, 321, 7, false, false, 638000000000000000L },
                new object[] { (int)data.coins, (int)data.jewel, data.totalScore, data.totalZombieKill, data.nextLevel, data.bgm, data.sound, data.lastWatchedDailyAds });
            // Level 1 is active by default, level 6 was set active and level 7 was not.
            Assert.Equal(new[] { true, true, false }, new[] { data.levelList[0].active, data.levelList[5].active, data.levelList[6].active });
            Assert.True(data.levelList[4].isCleared);
            // Level numbers are the index plus one.
            Assert.Equal(6, data.levelList[5].level);
            // The touch item is compared by its level, the other items by their count.
            Assert.Equal(new[] { 9, 2, 3, 4 }, data.itemInfo.Select(i => i.itemType == Item.ItemType.touch ? (int)i.level : (int)i.number));
            Assert.Equal("Meat", data.itemInfo[3].itemName);

            // Cutting the save file to its first 300 bytes must make Start fall back to a fresh
            // game, with nextLevel 1 and level 1 active, rather than fail.
            string file = System.IO.Path.Combine(game.SavePath, "gamedata.dat");
            System.IO.File.WriteAllBytes(file, System.IO.File.ReadAllBytes(file).Take(300).ToArray());
            game.Start();
            Assert.Equal(1, game.Data.nextLevel);
            Assert.True(game.Data.levelList[0].active);
            // Saving again writes a full file over the cut one.
            game.Manager.GameDataSave();
        }
    }

    [Fact]
    public void TapLevelStaysWithinOneAndSixtyAndShowsMaxAtTheCap()
    {
        using (var game = new TestGame())
        {
            // Lowering the tap level at 1 leaves it at 1.
            game.Manager.DownItemTouch();
            Assert.Equal(1, (int)game.Data.itemInfo[0].level);

            // The tap prices in these tests fit 150 + 50 × (level − 1): 150 at level 1, 200 at
            // level 2 and 3050 at level 59.
            game.Data.itemInfo[0].level = 59;
            game.Manager.UpdateItemCoins(5000);
            game.Run("click Canvas/StartPanel/StartButton", "click Canvas/StagePanel/ShopButton");
            Assert.Equal("3050", game.Text(Shop + "ItemPanel/Price/Amount"));
            // Buying at 59 reaches the cap of 60 and leaves 5000 − 3050 = 1950 coins; the button
            // then shows MAX, the description changes and the price text is hidden.
            game.Run("click " + Shop + "ItemPanel/BuyButton");
            Assert.Equal(60, (int)game.Data.itemInfo[0].level);
            Assert.Equal(1950, (int)game.Data.coins);
            Assert.Equal("MAX", game.Text(Shop + "TouchItemButton/Info/Text"));
            Assert.Equal("You got the maximum level!!!", game.Text(Shop + "ItemPanel/Description"));
            Assert.False(game.Find(Shop + "ItemPanel/Price/Amount").GetComponent<Text>().enabled);

            // A further purchase or UpdateItemTouch at level 60 changes neither the level nor the
            // coins.
            game.Run("click " + Shop + "ItemPanel/BuyButton");
            game.Manager.UpdateItemTouch();
            Assert.Equal(60, (int)game.Data.itemInfo[0].level);
            Assert.Equal(1950, (int)game.Data.coins);

            // Selecting another item shows its price text again.
            game.Run("click " + Shop + "BombItemButton");
            Assert.True(game.Find(Shop + "ItemPanel/Price/Amount").GetComponent<Text>().enabled);
        }
    }

    [Fact]
    public void ScantyModalTellsGemsFromCoins()
    {
        using (var game = new TestGame())
        {
            // A fresh game has no coins, so buying a tap level opens the scanty modal titled for
            // coins, and the level stays 1.
            game.Run("click Canvas/StartPanel/StartButton", "click Canvas/StagePanel/ShopButton", "click " + Shop + "ItemPanel/BuyButton");
            Assert.Equal("Not Enough Coins!", game.Text("Canvas/StagePanel/ScantyModal/ScantyPanel/Title"));
            Assert.Equal(1, (int)game.Data.itemInfo[0].level);

            // Back closes only the scanty modal and leaves the shop open.
            game.Run("back", "wait 0.4");
            Assert.False(game.Active("Canvas/StagePanel/ScantyModal"));
            Assert.True(game.Active("Canvas/StagePanel/ShopModal"));
            // The coins pack costs gems, so with none the modal names gems instead and no coins
            // are added.
            game.Run("click " + Shop + "CoinsItemButton", "click " + Shop + "ItemPanel/BuyButton");
            Assert.Equal("Not Enough Gems!", game.Text("Canvas/StagePanel/ScantyModal/ScantyPanel/Title"));
            Assert.Equal(0, (int)game.Data.coins);
        }
    }

    [Fact]
    public void FreeGemsButtonComesBackEighteenHoursAfterTheLastAd()
    {
        using (var game = new TestGame())
        {
            // Each save and Start reloads the timestamp; at 17 hours the button stays hidden and
            // at 18.1 hours it shows, so the limit lies between them.
            game.Data.lastWatchedDailyAds = DateTime.Now.AddHours(-17).Ticks;
            game.Manager.GameDataSave();
            game.Start();
            Assert.False(game.Active("Canvas/StartPanel/FreeGemsButton"));

            game.Data.lastWatchedDailyAds = DateTime.Now.AddHours(-18.1).Ticks;
            game.Manager.GameDataSave();
            game.Start();
            Assert.True(game.Active("Canvas/StartPanel/FreeGemsButton"));
        }
    }

    [Fact]
    public void SpawnsFollowTheLevelsWeights()
    {
        // On a device whose locale writes decimals with a comma the tables still read as written.
        CultureInfo culture = CultureInfo.CurrentCulture;
        // de-DE writes decimals with a comma, which culture-sensitive number parsing follows.
        CultureInfo.CurrentCulture = new CultureInfo("de-DE");
        try
        {
            using (var game = new TestGame())
            {
                // Level 6 is opened and set as next so that Play(6) can start it.
                game.Data.levelList[5].active = true;
                game.Data.nextLevel = 6;
                game.Manager.GameDataSave();
                game.Start();
                game.Play(6);
                LevelControl level = (LevelControl)UnityEngine.Object.FindObjectOfType(typeof(LevelControl));
                // SpawnBoss is called 300 times directly; on level 6, each spawn must be a
                // BoyZombie or an OldZombie.
                for (int i = 0; i < 300; i++)
                {
                    level.SpawnBoss();
                }
                int boys = game.Zombies().Count(z => z.GetComponent<Enemy>() is BoyZombie);
                int olds = game.Zombies().Count(z => z.GetComponent<Enemy>() is OldZombie);
                Assert.Equal(300, boys + olds);
                // The boys must number between 170 and 230 of the 300, a band around 200.
                Assert.InRange(boys, 170, 230);
                // spawnRate must come out as exactly 2.375 under de-DE.
                Assert.Equal(2.375f, level.spawnRate);
            }
        }
        finally
        {
            // Restoring the culture keeps de-DE from leaking into other tests run in the same
            // process.
            CultureInfo.CurrentCulture = culture;
        }
    }

    [Fact]
    public void HeartsShowThreeImagesAndTheRestAsACount()
    {
        using (var game = new TestGame())
        {
            const string hearts = "Canvas/InGameUI/HeartPanel/";
            // Two heart items on top of the three starting hearts give five, more than the three
            // images can show.
            game.Manager.UpdateItemHeart(2);
            game.Manager.GameDataSave();
            game.Start();
            game.Play(1);
            // Both hearts are used, shown as "+2", and the button is left disabled.
            game.Run("click Canvas/InGameUI/ItemBar/HeartButton", "click Canvas/InGameUI/ItemBar/HeartButton");
            Assert.Equal("+2", game.Text(hearts + "ExtraHearts"));
            Assert.False(game.Find("Canvas/InGameUI/ItemBar/HeartButton").GetComponent<Button>().interactable);

            // Waits until zombies have cost three hearts, leaving two.
            while (game.Manager.numOfHearts > 2)
            {
                game.Run("wait 0.1");
            }
            // With two hearts, Heart[1] and Heart[2] show, while Heart[3] and the extra count are
            // hidden.
            Assert.Equal(new[] { true, true, false }, Enumerable.Range(0, 3).Select(i => game.Find(hearts + "Heart[" + (i + 1) + "]").GetComponent<Image>().enabled));
            Assert.False(game.Find(hearts + "ExtraHearts").GetComponent<Text>().enabled);
        }
    }

    [Fact]
    public void TheBossReachingTheBottomEndsTheGameWithHeartsLeft()
    {
        using (var game = new TestGame())
        {
            game.Play(1);
            // Every 0.1 s this taps the first zombie that is not the boss and still has its
            // collider on, so only the boss is left to reach the bottom.
            while (Host.SceneName == Constants.PLAY_SCENE)
            {
                GameObject zombie = game.Zombies().FirstOrDefault(z => !z.GetComponent<Enemy>().isBoss && z.GetComponent<BoxCollider2D>().enabled);
                if (zombie != null)
                {
                    game.Tap(zombie);
                }
                game.Run("wait 0.1");
            }
            // The boss ends the game with two of the three hearts left, and the fail panel appears
            // within 2 s.
            Assert.Equal(2, (int)game.Manager.numOfHearts);
            game.Run("wait 2");
            Assert.True(game.Active("Canvas/ScorePanel/FailPanel"));
        }
    }

    [Fact]
    public void ClearingReportsTheHighestKillAchievementAndTheNewArea()
    {
        using (var game = new TestGame())
        {
            // The achievement list lives on a shared instance, so it is emptied first to allow an
            // exact comparison.
            GooglePlayManager.instance.ResetAllAchievements();
            // With 2600 kills only the 2500-kill achievement is expected, not any lower ones, and
            // nextLevel 11 reports reaching the swamp.
            game.Data.totalZombieKill = 2600;
            game.Data.nextLevel = 11;
            game.Manager.stageMode = GameManager.StageMode.clearScore;
            // Loading the main scene in clearScore mode runs the reporting for a clear.
            Application.LoadLevel(Constants.MAIN_SCENE);
            game.Run("wait 0.1");
            Assert.Equal(new[] { Constants.KILL_2500_ZOMBIES, Constants.REACH_SWAMP }, GooglePlayManager.instance.achievements);
        }
    }
}
