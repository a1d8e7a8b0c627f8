/*
 * Keeps one GameManager alive across scenes as the hub for saved progress and per-session play
 * state. Awake builds an empty GameData with fixed-size item and level arrays. InitGameData then
 * either fills it from the save file through GameDataLoad or sets new-game defaults. GameDataSave
 * rewrites the file on quit, on pause and when other scripts call it. Session counters such as
 * score, hearts and kills live on the manager, and the Update methods fold them into GameData; the
 * scene-loading coroutines run here so they outlive the scene they unload.
 */
using System;
using System.IO;
using System.Collections;
using System.Security.Cryptography;
using System.Runtime.Serialization;
using System.Runtime.Serialization.Formatters.Binary;
using UnityEngine;
using System.Xml.Serialization;

using CodeStage.AntiCheat.ObscuredTypes;

/// <summary>
/// Progress for one level; level is 1-based, set to its array slot plus one.
/// </summary>
[Serializable]
public class LevelInfo
{
    public bool active;

    public int level;

    public bool isCleared;
}

[Serializable]
public class Item
{
    public enum ItemType
    {
        touch,
        bomb,
        heart,
        meat
    }

    public string itemName;

    public ObscuredInt level;

    public ObscuredInt number;

    public ItemType itemType;
}

/// <summary>
/// Everything written to the save file; BinaryFormatter needs [Serializable] on this class and on
/// LevelInfo and Item.
/// </summary>
[Serializable]
public class GameData
{
    public ObscuredInt coins;

    public ObscuredInt jewel;

    public long totalScore;

    public int totalZombieKill;

    public int nextLevel;

    public bool bgm;

    public bool sound;

    /// <summary>
    /// DateTime ticks of local time at the last daily ad, 0 when none has been watched.
    /// </summary>
    public long lastWatchedDailyAds;

    public LevelInfo[] levelList;

    public Item[] itemInfo;
}

public class GameManager : MonoBehaviour
{
    /// <summary>
    /// 1-based level being played; UpdateLevelInfo and UpdateCoinsFromGame index arrays with it
    /// minus one, so it must be set before either runs.
    /// </summary>
    [HideInInspector]
    public int playingLevel;

    [HideInInspector]
    public ObscuredInt numOfHearts;

    [HideInInspector]
    public ObscuredLong score;

    public ObscuredInt numOfKilledZombies;

    public bool readyToAds;

    [HideInInspector]
    public ObscuredInt coinsFromGame;

    [HideInInspector]
    public GameData gameData;

    public enum StageMode
    {
        start,
        stage,
        failScore,
        clearScore
    }

    public StageMode stageMode;

    /// <summary>
    /// Per-level coin factor indexed by playingLevel - 1; the array size must equal the number of
    /// initializer values for this to compile.
    /// </summary>
    private float[] multiplier;

    public DeserializedLevelsLoader levelsLoader;

    private static GameManager instance;
    /// <summary>
    /// Set in Awake of the first GameManager; other scripts read it in their own Awake or Start, so
    /// it is null until that has run.
    /// </summary>
    public static GameManager Instance
    {
        get
        {
            return instance;
        }
    }

    /// <summary>
    /// The first instance is kept and marked DontDestroyOnLoad; a later copy in another scene is
    /// destroyed, leaving one owner of the state.
    /// </summary>
    private void Awake()
    {
        if (instance == null)
        {
            instance = this;
            DontDestroyOnLoad(gameObject);
        }
        else if (instance != this)
        {
            Destroy(gameObject);
        }

        this.numOfHearts = Constants.NUM_OF_HEART;
        this.numOfKilledZombies = 0;
        this.score = 0;
        this.coinsFromGame = 0;

        this.stageMode = StageMode.start;
        this.readyToAds = false;

        multiplier = new float[Constants.NUM_OF_LEVEL]
        {
            3.9f, 4f, 4.8f, 5.3f, 5.72f, 6.43f, 6.81f, 6.84f, 7.46f, 8.1f,
            8.7f, 8.58f, 8.8f, 9.73f, 8.88f, 8.26f, 8.23f, 8.45f, 8.67f, 8.4f,
            7.9f, 7.32f, 7.5f, 7.66f, 7.65f, 7.65f, 7.16f, 6.87f, 7.01f, 7.01f,
            7.15f, 7.15f, 6.66f, 6.57f, 6.17f, 6f, 6.1f, 5.55f, 5.88f, 5.52f,
            5.64f, 5.04f, 4.96f, 5.06f, 4.88f, 4.63f, 4.43f, 4.39f, 4.11f, 4.03f,
            3.87f, 3.66f, 3.45f, 3.29f, 3.2f, 3.1f, 2.98f, 2.85f, 2.7f, 2.6f
        };

        // levelsLoader must exist before a play scene starts, since LevelControl reads its level
        // tables and prefab cache.
        this.levelsLoader = new DeserializedLevelsLoader();

        levelsLoader.generateItems();

        this.gameData = new GameData();
        // The arrays are allocated here rather than in InitGameData because GameDataLoad copies
        // into them slot by slot and needs them to exist.
        this.gameData.itemInfo = new Item[Constants.NUM_OF_ITEM];
        this.gameData.levelList = new LevelInfo[Constants.NUM_OF_LEVEL];

        InitGameData();

        StartCoroutine(WaitReadyToAds());
    }

    private void OnApplicationQuit()
    {
        GameDataSave();
    }

    /// <summary>
    /// Unity calls this with true when the app goes to the background, so progress is written
    /// before the app can be closed from there.
    /// </summary>
    private void OnApplicationPause(bool paused)
    {
        if (paused)
        {
            GameDataSave();
        }
    }

    private void InitGameData()
    {
        // A save that can't be read starts a new game, and the next save replaces it.
        if (!GameDataLoad())
        {
            this.gameData.coins = 0;
            this.gameData.jewel = 0;
            
            this.gameData.totalScore = 0;
            this.gameData.totalZombieKill = 0;

            this.gameData.nextLevel = 1;

            this.gameData.bgm = true;
            this.gameData.sound = true;

            this.gameData.lastWatchedDailyAds = 0;

            // Every slot gets an Item first, because the typed pass below looks slots up by
            // Constants index.
            for (int i = 0; i < Constants.NUM_OF_ITEM; i++)
            {
                this.gameData.itemInfo[i] = new Item();
            }

            this.gameData.itemInfo[Constants.TOUCH].itemType = Item.ItemType.touch;
            this.gameData.itemInfo[Constants.BOMB].itemType = Item.ItemType.bomb;
            this.gameData.itemInfo[Constants.HEART].itemType = Item.ItemType.heart;
            this.gameData.itemInfo[Constants.MEAT].itemType = Item.ItemType.meat;

            // Each slot's name and starting level follow from its type; only touch starts at level
            // 1, which is also the floor DownItemTouch keeps.
            for (int i = 0; i < Constants.NUM_OF_ITEM; i++)
            {
                switch (this.gameData.itemInfo[i].itemType)
                {
                    case Item.ItemType.touch:
                        this.gameData.itemInfo[i].itemName = "Touch";
                        this.gameData.itemInfo[i].level = 1;
                        this.gameData.itemInfo[i].number = 0;
                        break;

                    case Item.ItemType.bomb:
                        this.gameData.itemInfo[i].itemName = "Bomb";
                        this.gameData.itemInfo[i].level = 0;
                        this.gameData.itemInfo[i].number = 0;
                        break;

                    case Item.ItemType.heart:
                        this.gameData.itemInfo[i].itemName = "Heart";
                        this.gameData.itemInfo[i].level = 0;
                        this.gameData.itemInfo[i].number = 0;
                        break;

                    case Item.ItemType.meat:
                        this.gameData.itemInfo[i].itemName = "Meat";
                        this.gameData.itemInfo[i].level = 0;
                        this.gameData.itemInfo[i].number = 0;
                        break;
                }
            }

            for (int i = 0; i < Constants.NUM_OF_LEVEL; i++)
            {
                LevelInfo levelInfo = new LevelInfo();

                // Only the first level starts unlocked; UpdateLevelInfo unlocks the rest one at a
                // time.
                if (i == 0)
                {
                    levelInfo.active = true;
                }
                else
                {
                    levelInfo.active = false;
                }
                
                levelInfo.level = i + 1;
                levelInfo.isCleared = false;

                this.gameData.levelList[i] = levelInfo;
            }
        }
    }

    /// <summary>
    /// Sets readyToAds every 300 seconds of scaled time, so while Pause holds timeScale at 0 the
    /// countdown stops.
    /// </summary>
    IEnumerator WaitReadyToAds()
    {
        while (true)
        {
            yield return new WaitForSeconds(300f);

            this.readyToAds = true;
        }
    }

    public void DailyAdsWatchTimeSave()
    {
        // Ticks count 100-nanosecond units of local time.
        this.gameData.lastWatchedDailyAds = System.DateTime.Now.Ticks;
    }

    /// <summary>
    /// Marks playingLevel cleared and, when it is the newest unlocked level, moves nextLevel on and
    /// unlocks it unless it was the last. Example: with nextLevel 3, clearing level 3 sets
    /// nextLevel 4 and activates levelList[3]; replaying level 2 only sets its isCleared.
    /// </summary>
    public void UpdateLevelInfo()
    {
        this.gameData.levelList[this.playingLevel - 1].isCleared = true;
        if (this.playingLevel == this.gameData.nextLevel)
        {
            this.gameData.nextLevel += 1;
            if (this.gameData.nextLevel <= this.gameData.levelList.Length)
            {
                this.gameData.levelList[this.gameData.nextLevel - 1].active = true;
            }
        }
    }


    /// <summary>
    /// These item methods index itemInfo by casting ItemType to int, so they rely on each item
    /// sitting at the slot equal to its enum value. This one never lowers touch below 1, keeping
    /// the index touch level - 1 used by LevelControl at 0 or more.
    /// </summary>
    public void DownItemTouch()
    {
        if (this.gameData.itemInfo[(int)Item.ItemType.touch].level > 1)
        {
            this.gameData.itemInfo[(int)Item.ItemType.touch].level--;
        }
    }

    public void UpdateItemTouch()
    {
        // Uses != rather than <, so the cap at NUM_OF_ITEMLEVEL holds only while level never skips
        // past it.
        if (this.gameData.itemInfo[(int)Item.ItemType.touch].level != Constants.NUM_OF_ITEMLEVEL)
        {
            this.gameData.itemInfo[(int)Item.ItemType.touch].level++;
        }
    }

    /// <summary>
    /// Adds num, which callers may pass negative to spend.
    /// </summary>
    public void UpdateItemBomb(int num)
    {
        this.gameData.itemInfo[(int)Item.ItemType.bomb].number += num;
    }

    public void UpdateItemHeart(int num)
    {
        this.gameData.itemInfo[(int)Item.ItemType.heart].number += num;
    }

    public void UpdateItemMeat(int num)
    {
        this.gameData.itemInfo[(int)Item.ItemType.meat].number += num;
    }

    public void UpdateItemCoins(int num)
    {
        this.gameData.coins += num;
    }

    public void UpdateItemGems(int num)
    {
        this.gameData.jewel += num;
    }

    /// <summary>
    /// Session score only; it reaches the saved total when UpdateTotalScore runs.
    /// </summary>
    public void UpdateScore(long score)
    {
        this.score += score;
    }

    /// <summary>
    /// Adds the whole session score on every call, so calling it twice in one session counts that
    /// score twice.
    /// </summary>
    public void UpdateTotalScore()
    {
        this.gameData.totalScore += this.score;
    }

    public void UpdateTotalZombieKill()
    {
        this.gameData.totalZombieKill += this.numOfKilledZombies;
    }

    /// <summary>
    /// Session-only; LevelControl resets it to NUM_OF_HEART at the start of each level.
    /// </summary>
    public void UpdateHeart(int num)
    {
        this.numOfHearts += num;
    }

    /// <summary>
    /// Replaces, not adds to, the session coin reward: coins times the level factor times 4.9,
    /// truncated toward zero. Example: 10 coins on level 1 gives 10 * 3.9 * 4.9 = 191.1, stored as
    /// 191.
    /// </summary>
    public void UpdateCoinsFromGame(int coins)
    {
        this.coinsFromGame = (int)(coins * this.multiplier[this.playingLevel - 1] * 4.9f);
    }

    /// <summary>
    /// File.Create truncates any existing save before writing; the finally block closes the stream
    /// even when serialization throws.
    /// </summary>
    public void GameDataSave()
    {
        BinaryFormatter bf = new BinaryFormatter();
        FileStream file = File.Create(Application.persistentDataPath + "/gamedata.dat");

        try
        {
            bf.Serialize(file, this.gameData);
        }
        finally
        {
            file.Close();
        }
    }

    /// <summary>
    /// Reads the save into gameData. It is false, and gameData is left as it was, when there is no
    /// save or it can't be read (cut short or damaged).
    /// </summary>
    public bool GameDataLoad()
    {
        if (File.Exists(Application.persistentDataPath + "/gamedata.dat"))
        {
            BinaryFormatter bf = new BinaryFormatter();
            FileStream file = File.Open(Application.persistentDataPath + "/gamedata.dat", FileMode.Open);

            GameData data;
            try
            {
                data = (GameData)bf.Deserialize(file);
            }
            catch (SerializationException)
            {
                return false;
            }
            finally
            {
                file.Close();
            }

            // Values are copied into the arrays built in Awake instead of replacing gameData, and
            // the loops run to the Constants counts, so the saved arrays must be at least that
            // long.
            this.gameData.coins = data.coins;
            this.gameData.jewel = data.jewel;
            this.gameData.totalScore = data.totalScore;
            this.gameData.totalZombieKill = data.totalZombieKill;
            this.gameData.nextLevel = data.nextLevel;
            this.gameData.bgm = data.bgm;
            this.gameData.sound = data.sound;
            this.gameData.lastWatchedDailyAds = data.lastWatchedDailyAds;

            for (int i = 0; i < Constants.NUM_OF_LEVEL; i++)
            {
                LevelInfo levelInfo = new LevelInfo();
                levelInfo.active = data.levelList[i].active;
                levelInfo.level = data.levelList[i].level;
                levelInfo.isCleared = data.levelList[i].isCleared;

                this.gameData.levelList[i] = levelInfo;
            }

            for (int i = 0; i < Constants.NUM_OF_ITEM; i++)
            {
                Item item = new Item();
                item.itemName = data.itemInfo[i].itemName;
                item.level = data.itemInfo[i].level;
                item.number = data.itemInfo[i].number;
                item.itemType = data.itemInfo[i].itemType;

                this.gameData.itemInfo[i] = item;
            }
            return true;
        }
        return false;
    }

    public void LoadingScene(string sceneName)
    {
        StartCoroutine(CutSceneLoad(sceneName));
    }

    /// <summary>
    /// The manager survives the first LoadLevel through DontDestroyOnLoad, so this coroutine goes
    /// on to load sceneName after CUTSCENE_DURATION seconds of scaled time.
    /// </summary>
    IEnumerator CutSceneLoad(string sceneName)
    {
        Application.LoadLevel(Constants.LOADING_SCENE);
        yield return new WaitForSeconds(Constants.CUTSCENE_DURATION);
        Application.LoadLevel(sceneName);
    }

    public void Restart()
    {
        StartCoroutine(RestartGame());
    }

    /// <summary>
    /// Same pattern as CutSceneLoad with a 0.2-second wait, always reloading PLAY_SCENE.
    /// </summary>
    IEnumerator RestartGame()
    {
        Application.LoadLevel(Constants.LOADING_SCENE);
        yield return new WaitForSeconds(0.2f);
        Application.LoadLevel(Constants.PLAY_SCENE);
    }

    /// <summary>
    /// Scales game time to 0, which also holds every WaitForSeconds in this file until Resume.
    /// </summary>
    public void Pause()
    {
        Time.timeScale = 0;
    }

    public void Resume()
    {
        Time.timeScale = 1;
    }

    public void QuitApplication()
    {
        Application.Quit();
    }

    /// <summary>
    /// A null value reads as 0; other text goes to float.Parse with the current culture, which
    /// throws on text that culture can't read.
    /// </summary>
    private float toFloatZeroIfNull(string value)
    {
        return value == null ? 0 : float.Parse(value);
    }

    private float toFloatOneIfNull(string value)
    {
        return value == null ? 1 : float.Parse(value);
    }

    private int toIntZeroIfNull(string value)
    {
        return value == null ? 0 : int.Parse(value);
    }
}
