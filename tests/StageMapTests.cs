/*
 * Drives the stage map, item shop, gem store and tips modal from the start panel by clicking scene
 * paths through TestGame.Run. Each test then checks the UI text, the saved wallet and item values,
 * and the current scene. Level buttons are LevelButton(Clone) children of the map content, picked
 * by a number counted from 1 that matches the level they show. Gem purchases fail unless
 * AndroidInAppPurchaseManager is told to pay the next one.
 */
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class StageMapTests
{
    /// <summary>
    /// Path prefix of the map content, whose children are the level buttons.
    /// </summary>
    private const string Content = "Canvas/StagePanel/ScrollView/Content/";
    private const string Shop = "Canvas/StagePanel/ShopModal/";

    [Fact]
    public void StageMapShowsSixtyLevelsTheWalletAndLeadsBack()
    {
        using (var game = new TestGame())
        {
            // Level 1 is cleared and level 2 open, with 120 coins, all saved and then reloaded by
            // Start.
            game.Data.levelList[0].isCleared = true;
            game.Data.levelList[1].active = true;
            game.Data.nextLevel = 2;
            game.Manager.UpdateItemCoins(120);
            game.Manager.GameDataSave();
            game.Start();
            game.Run("click Canvas/StartPanel/StartButton");

            // There is one button per level, 60 in all; cleared, open and locked levels each show
            // their own child, and a locked one has no active Click.
            Assert.Equal(60, game.Find("Canvas/StagePanel/ScrollView/Content").transform.childCount);
            Assert.True(game.Active(Content + "LevelButton(Clone)[1]/Cleared"));
            Assert.True(game.Active(Content + "LevelButton(Clone)[2]/Open"));
            Assert.Equal("2", game.Text(Content + "LevelButton(Clone)[2]/Number"));
            Assert.True(game.Active(Content + "LevelButton(Clone)[3]/Locked"));
            Assert.False(game.Active(Content + "LevelButton(Clone)[3]/Click"));
            Assert.Equal("120", game.Text("Canvas/StagePanel/Wallet/Coins"));
            Assert.Equal("0", game.Text("Canvas/StagePanel/Wallet/Gems"));
            // With level 2 next, the content is scrolled to y = -640.
            Assert.Equal(-640f, game.Find("Canvas/StagePanel/ScrollView/Content").transform.position.y);

            // Both Home and the back key return to the start panel, and back also sets stageMode
            // to start.
            game.Run("click Canvas/StagePanel/HomeButton");
            Assert.True(game.Active("Canvas/StartPanel"));
            game.Run("click Canvas/StartPanel/StartButton", "back");
            Assert.True(game.Active("Canvas/StartPanel"));
            Assert.Equal(GameManager.StageMode.start, game.Manager.stageMode);
        }
    }

    [Fact]
    public void AnOpenLevelLoadsTheLoadingSceneThenPlaysThatLevel()
    {
        using (var game = new TestGame())
        {
            // Level 1 goes through the loading scene, which gives way to the play scene on level 1
            // after 1.1 s.
            game.Run("click Canvas/StartPanel/StartButton", "click " + Content + "LevelButton(Clone)[1]/Click");
            Assert.Equal(Constants.LOADING_SCENE, Host.SceneName);
            game.Run("wait 1.1");
            Assert.Equal(Constants.PLAY_SCENE, Host.SceneName);
            Assert.Equal(1, game.Manager.playingLevel);
            Assert.Equal("STAGE 1", game.Text("Canvas/InGameUI/Stage"));
        }
    }

    [Fact]
    public void ItemShopShowsEachItemAndBuysWithCoinsAndGems()
    {
        using (var game = new TestGame())
        {
            // 1000 coins and 10 gems pay for the purchases below.
            game.Manager.UpdateItemCoins(1000);
            game.Manager.UpdateItemGems(10);
            game.Run("click Canvas/StartPanel/StartButton", "click Canvas/StagePanel/ShopButton");
            Assert.Equal("TAP", game.Text(Shop + "ItemPanel/Title"));
            Assert.Equal("150", game.Text(Shop + "ItemPanel/Price/Amount"));
            Assert.True(game.Active(Shop + "TouchItemButton/Selected"));

            // A tap level costs 150, leaving 1000 − 150 = 850, and the next level is priced at
            // 200.
            game.Run("click " + Shop + "ItemPanel/BuyButton");
            Assert.Equal(2, (int)game.Data.itemInfo[0].level);
            Assert.Equal("LV.2", game.Text(Shop + "TouchItemButton/Info/Text"));
            Assert.Equal("200", game.Text(Shop + "ItemPanel/Price/Amount"));
            Assert.Equal("850", game.Text("Canvas/StagePanel/Wallet/Coins"));

            // Bomb, heart and meat each add one to their count; the coins left imply prices of
            // 300, 200 and 250, so 850 − 750 = 100 remain.
            game.Run("click " + Shop + "BombItemButton", "click " + Shop + "ItemPanel/BuyButton");
            Assert.Equal("BOMB", game.Text(Shop + "ItemPanel/Title"));
            Assert.Equal("1", game.Text(Shop + "BombItemButton/Info/Text"));
            game.Run("click " + Shop + "HeartItemButton", "click " + Shop + "ItemPanel/BuyButton");
            Assert.Equal("HEART", game.Text(Shop + "ItemPanel/Title"));
            Assert.Equal("1", game.Text(Shop + "HeartItemButton/Info/Text"));
            game.Run("click " + Shop + "MeatItemButton", "click " + Shop + "ItemPanel/BuyButton");
            Assert.Equal("MEAT", game.Text(Shop + "ItemPanel/Title"));
            Assert.Equal(1, (int)game.Data.itemInfo[3].number);
            Assert.Equal(850 - 300 - 200 - 250, (int)game.Data.coins);

            // The coins pack spends all 10 gems and adds 8000 coins: 100 + 8000 = 8100.
            game.Run("click " + Shop + "CoinsItemButton", "click " + Shop + "ItemPanel/BuyButton");
            Assert.Equal("COINS", game.Text(Shop + "ItemPanel/Title"));
            Assert.Equal(8100, (int)game.Data.coins);
            Assert.Equal("0", game.Text("Canvas/StagePanel/Wallet/Gems"));

            // A second pack bought with no gems opens the scanty modal and adds nothing.
            game.Run("click " + Shop + "ItemPanel/BuyButton");
            Assert.True(game.Active("Canvas/StagePanel/ScantyModal"));
            Assert.Equal(8100, (int)game.Data.coins);
            // Exit closes the scanty modal, then Done closes the shop.
            game.Run("click Canvas/StagePanel/ScantyModal/ScantyPanel/ExitButton", "wait 0.4",
                "click " + Shop + "DoneButton");
            Assert.False(game.Active("Canvas/StagePanel/ShopModal"));
        }
    }

    [Fact]
    public void GemPacksFailUnpaidAndAddTheirGemsWhenPaid()
    {
        using (var game = new TestGame())
        {
            game.Run("click Canvas/StartPanel/StartButton", "click Canvas/StagePanel/ShopButton", "click " + Shop + "MoreGemsButton");
            Assert.True(game.Active("Canvas/StagePanel/GemModal"));
            string[] packs = { "Gems20Button", "Gems110Button", "Gems230Button", "Gems600Button" };
            // Without a paid purchase, each of the four packs logs a failure and adds no gems.
            foreach (string pack in packs)
            {
                game.Run("click Canvas/StagePanel/GemModal/GemPanel/" + pack, "wait 0.3");
            }
            Assert.Equal(4, game.Output.Split("Product Purchase Failed").Length - 1);
            Assert.Equal(0, (int)game.Data.jewel);

            // PayNextPurchase lets the next purchase succeed: the 110 pack adds 110 gems to the
            // save and the wallet, and the inventory no longer reports the product as purchased
            // afterwards.
            AndroidInAppPurchaseManager.instance.PayNextPurchase();
            game.Run("click Canvas/StagePanel/GemModal/GemPanel/Gems110Button", "wait 0.3");
            Assert.Equal(110, (int)game.Data.jewel);
            Assert.Equal("110", game.Text("Canvas/StagePanel/Wallet/Gems"));
            Assert.False(AndroidInAppPurchaseManager.instance.inventory.IsProductPurchased(InAppCon.GEMS_110));

            // Exit closes the gem modal within 0.4 s.
            game.Run("click Canvas/StagePanel/GemModal/GemPanel/ExitButton", "wait 0.4");
            Assert.False(game.Active("Canvas/StagePanel/GemModal"));
        }
    }

    [Fact]
    public void TipsTurnFivePagesStopAtTheEndsAndClose()
    {
        using (var game = new TestGame())
        {
            const string tips = "Canvas/StagePanel/TipsModal/";
            game.Run("click Canvas/StartPanel/StartButton", "click Canvas/StagePanel/TipsButton");
            // The first page is HowToPlay, with the left arrow disabled.
            Assert.True(game.Active(tips + "HowToPlay"));
            Assert.False(game.Find(tips + "LeftArrow").GetComponent<Button>().interactable);
            string[] pages = { "BombTips", "HeartTips", "MeatTips", "GemsTips" };
            // Each right click opens the next of four more pages, five pages in all, and the right
            // arrow is disabled on the last one.
            foreach (string page in pages)
            {
                game.Run("click " + tips + "RightArrow");
                Assert.True(game.Active(tips + page));
            }
            Assert.False(game.Find(tips + "RightArrow").GetComponent<Button>().interactable);
            // Left steps back one page, and Quit closes the modal.
            game.Run("click " + tips + "LeftArrow");
            Assert.True(game.Active(tips + "MeatTips"));
            game.Run("click " + tips + "QuitButton");
            Assert.False(game.Active("Canvas/StagePanel/TipsModal"));
        }
    }
}
