/*
 * Exercises the start menu, settings, saving, cloud sync, quit, sharing, free gems and credits by
 * driving the game through TestGame. Each test starts on a fresh temporary save folder with
 * console output captured. It feeds script commands such as "click path", "wait seconds", "back"
 * and "pause", then checks the scene tree, the GameManager singleton's data, SoundManager state
 * and the printed text. Calling Quit and then Start relaunches on the same folder, which is how
 * save persistence is checked. Disposing the game fails the test if Host recorded any errors.
 */
using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class StartAndMenuTests
{
    [Fact]
    public void StartMakesANewSaveShowsTheStartPanelAndKeepsOneManager()
    {
        // Constructing TestGame already starts the game, so the start panel is up before any
        // command runs.
        using (var game = new TestGame())
        {
            Assert.True(game.Active("Canvas/StartPanel/StartButton"));
            Assert.False(game.Active("Canvas/StagePanel"));
            // A fresh save unlocks only the first level and puts the first item at level 1.
            Assert.True(game.Data.levelList[0].active);
            Assert.False(game.Data.levelList[1].active);
            Assert.Equal(1, (int)game.Data.itemInfo[0].level);
            Assert.Equal(60, game.Manager.levelsLoader.deserializedLevels.levels.Length);
            Assert.False(SoundManager.Instance.effectSource.mute);

            // Keep the current singleton so that, after a round trip to credits and back, the test
            // can prove the same GameManager survived and no second GameManager root object was
            // created.
            GameManager first = game.Manager;
            // Each 1.1-second wait gives the scene change time to finish before the next command
            // or assertion.
            game.Run("click Canvas/StartPanel/CreditsButton", "wait 1.1", "back", "wait 1.1");
            Assert.Equal(Constants.MAIN_SCENE, Host.SceneName);
            Assert.Same(first, game.Manager);
            Assert.Single(Host.Roots(), go => go.name == "GameManager");
        }
    }

    [Fact]
    public void SaveIsWrittenOnQuitAndPauseAndReadAtTheNextStart()
    {
        using (var game = new TestGame())
        {
            // Pausing alone must write gamedata.dat into the save folder.
            game.Run("pause");
            Assert.True(File.Exists(game.SavePath + "/gamedata.dat"));

            // Sound is turned off and the game is relaunched, so the new run must read sound=false
            // from disk and mute the effects source.
            game.Run("click Canvas/StartPanel/SettingsButton", "click Canvas/StartPanel/SettingsModal/SettingsPanel/SoundButton");
            game.Quit();
            game.Start();
            Assert.False(game.Data.sound);
            Assert.True(SoundManager.Instance.effectSource.mute);
        }
    }

    [Fact]
    public void SettingsTurnMusicAndSoundOffWithTheirMarks()
    {
        using (var game = new TestGame())
        {
            const string panel = "Canvas/StartPanel/SettingsModal/SettingsPanel/";
            game.Run("click Canvas/StartPanel/SettingsButton");
            Assert.True(game.Active("Canvas/StartPanel/SettingsModal"));
            Assert.False(game.Active(panel + "MusicButton/OffMark"));

            // Each toggle must update the saved flag, the audio source and the OffMark child
            // together.
            game.Run("click " + panel + "MusicButton", "click " + panel + "SoundButton");
            Assert.False(game.Data.bgm);
            Assert.False(SoundManager.Instance.bgmSource.isPlaying);
            Assert.True(game.Active(panel + "MusicButton/OffMark"));
            Assert.True(SoundManager.Instance.effectSource.mute);
            Assert.True(game.Active(panel + "SoundButton/OffMark"));

            // A second click on music restarts playback and hides the mark again.
            game.Run("click " + panel + "MusicButton");
            Assert.True(SoundManager.Instance.bgmSource.isPlaying);
            Assert.False(game.Active(panel + "MusicButton/OffMark"));

            // The 0.4-second wait gives the modal time to close before its state is checked.
            game.Run("click " + panel + "ExitButton", "wait 0.4");
            Assert.False(game.Active("Canvas/StartPanel/SettingsModal"));
        }
    }

    [Fact]
    public void CloudUploadAndDownloadRestoreTheSave()
    {
        using (var game = new TestGame())
        {
            const string panel = "Canvas/StartPanel/SettingsModal/SettingsPanel/";
            // The upload happens after adding 500 coins and the download after removing 400, so
            // only a restore from the cloud copy can bring the count back to 500.
            game.Manager.UpdateItemCoins(500);
            game.Run("click Canvas/StartPanel/SettingsButton", "click " + panel + "CloudUploadButton");
            Assert.Contains("uploaded", game.Output);

            game.Manager.UpdateItemCoins(-400);
            game.Run("click " + panel + "CloudDownloadButton");
            Assert.Equal(500, (int)game.Data.coins);
            // Split returns one more piece than there are matches, so 2 means the main scene was
            // logged twice: once at launch and once more after the download.
            Assert.Equal(2, game.Output.Split("scene: " + Constants.MAIN_SCENE).Length - 1);
            game.Run("click Canvas/StartPanel/StartButton");
            // The stage panel's wallet must show the restored coin count.
            Assert.Equal("500", game.Text("Canvas/StagePanel/Wallet/Coins"));
        }
    }

    [Fact]
    public void BackKeyOpensTheQuitModalCancelClosesItAndYesQuitsAndSaves()
    {
        using (var game = new TestGame())
        {
            game.Run("back");
            Assert.True(game.Active("Canvas/StartPanel/QuitModal"));
            game.Run("click Canvas/StartPanel/QuitModal/QuitPanel/CancelButton", "wait 0.4");
            Assert.False(game.Active("Canvas/StartPanel/QuitModal"));

            // Yes only sets Host.QuitRequested; game.Quit() then completes the quit, and that must
            // write the save.
            game.Run("back", "click Canvas/StartPanel/QuitModal/QuitPanel/YesButton");
            Assert.True(Host.QuitRequested);
            game.Quit();
            Assert.True(File.Exists(game.SavePath + "/gamedata.dat"));
        }
    }

    [Fact]
    public void LeaderboardAndAchievementsShowTheServiceBoards()
    {
        using (var game = new TestGame())
        {
            game.Run("click Canvas/StartPanel/LeaderBoardButton", "click Canvas/StartPanel/AchievementsButton", "wait 0.3");
            Assert.Contains("leaderboards:", game.Output);
            Assert.Contains("achievements:", game.Output);
        }
    }

    [Fact]
    public void SharingOpensTheShareSheetForTwitterAndFacebook()
    {
        using (var game = new TestGame())
        {
            game.Run("click Canvas/StartPanel/TwitterButton", "click Canvas/StartPanel/FacebookButton", "wait 0.3");
            // The share output is matched verbatim for each button.
            Assert.Contains("share sheet (twi)", game.Output);
            Assert.Contains("share sheet (facebook.katana)", game.Output);
        }
    }

    [Fact]
    public void DailyFreeGemsGiveTwoGemsHideTheButtonAndOpenTheModal()
    {
        using (var game = new TestGame())
        {
            game.Run("click Canvas/StartPanel/FreeGemsButton");
            // Claiming the free gems on a fresh save must leave exactly 2 jewels.
            Assert.Equal(2, (int)game.Data.jewel);
            Assert.False(game.Active("Canvas/StartPanel/FreeGemsButton"));
            Assert.True(game.Active("Canvas/StartPanel/FreeGemsModal"));
            game.Run("click Canvas/StartPanel/FreeGemsModal/FreeGemsPanel/ExitButton", "wait 0.4");
            Assert.False(game.Active("Canvas/StartPanel/FreeGemsModal"));

            game.Quit();
            // After a relaunch the button stays hidden, so the claim was saved.
            game.Start();
            Assert.False(game.Active("Canvas/StartPanel/FreeGemsButton"));
        }
    }

    [Fact]
    public void CreditsScrollUpStopAndGoBackToTheMainMenu()
    {
        using (var game = new TestGame())
        {
            game.Run("click Canvas/StartPanel/CreditsButton", "wait 1.1");
            Assert.Equal(Constants.CREDITS_SCENE, Host.SceneName);
            // The RectTransform is fetched once, so later reads of anchoredPosition see the live
            // value.
            var content = game.Find("Canvas/CreditsPanel/ScrollView/Content").GetComponent<RectTransform>();
            game.Run("wait 10");
            // After 10 seconds the content must have scrolled into this range.
            Assert.InRange(content.anchoredPosition.y, 256f, 262f);

            game.Run("wait 30");
            float stop = content.anchoredPosition.y;
            // By 40 seconds scrolling has stopped; the next 10-second wait must leave the position
            // unchanged.
            Assert.InRange(stop, 992.9f, 993.8f);
            game.Run("wait 10");
            Assert.Equal(stop, content.anchoredPosition.y);

            game.Run("click Canvas/CreditsPanel/BackButton", "wait 1.1");
            Assert.Equal(Constants.MAIN_SCENE, Host.SceneName);
            Assert.True(game.Active("Canvas/StartPanel"));
        }
    }
}
