/*
 * Runs one play level. Awake resets the session counters in GameManager, puts up the background
 * for the level's band, reads level and item parameters from the manager's levelsLoader, and
 * builds a weighted list of enemy prefabs. The Spawn coroutine then draws enemies from that list
 * and takes them from PoolControl at random x positions on spawnPosition's height. Public flags
 * polled in Update steer it: meatAction pauses spawning for meatPower seconds, and timeOver stops
 * it for good, after which LevelEnd calls SpawnBoss.
 */
using System.Collections;
using System.Collections.Generic;
using System.Runtime.Serialization.Formatters.Binary;

using UnityEngine;
using UnityEngine.UI;
using System;
using System.Globalization;
using System.Xml.Serialization;

using Random = UnityEngine.Random;

public class LevelControl : MonoBehaviour
{
    private GameObject bgCanvas;
    public GameObject background;
    public Transform spawnPosition;

    private float preSpawnX;
    private Vector2 upperCorner;
    /// <summary>
    /// Although a Vector2, it holds the world position of the screen's top-right corner; only x is
    /// used, as the right edge for spawns.
    /// </summary>
    private Vector2 targetWidth;

    private PoolControl poolControl;
    private GameManager gameManager;
    private Animator animator;

    public List<EnemyStruct> sceneEnemyList;

    /// <summary>
    /// One spawnable enemy: a prefab and its relative weight for WeightedRandomSelection.
    /// </summary>
    public struct EnemyStruct
    {
        public GameObject prefab;
        public float weight;
    }

    // for other control
    public bool meatAction;
    /// <summary>
    /// One-shot request consumed by Update; onTimeOver is the lasting state that keeps Respawn from
    /// restarting spawns.
    /// </summary>
    public bool timeOver;
    public bool onMeatTime;
    public bool onTimeOver;

    public int coinsFromKill;
    /// <summary>
    /// Sorting order for the next ordinary enemy, counting down from 496 so each new one draws
    /// behind the last; bats use 498 to stay above them.
    /// </summary>
    private int enemyLayerDepth;

    // for spawn
    private Coroutine spawnCoroutine;
    private Coroutine reSpawnCoroutine;

    // (per level) variables
    private int startLevel;

    public float touchPower;
    public float bombPower;
    public int heartPower;
    public float meatPower;

    public float levelBoost;
    public float speedBoost;
    public float spawnRate;

    public float playTime;
    public float bossHealth;

    private void Awake()
    {
        upperCorner = new Vector2(Screen.width, Screen.height);
        targetWidth = Camera.main.ScreenToWorldPoint(upperCorner);

        sceneEnemyList = new List<EnemyStruct>();

        gameManager = GameManager.Instance;
        // PoolControl must be on the same GameObject.
        poolControl = GetComponent<PoolControl>();

		bgCanvas = GameObject.FindGameObjectWithTag ("BgCanvas");

        gameManager.score = 0;
        gameManager.numOfKilledZombies = 0;
        coinsFromKill = 0;

        enemyLayerDepth = 496;

        gameManager.numOfHearts = Constants.NUM_OF_HEART;

        InitBackgroundImage();

        // data load
        startLevel = gameManager.playingLevel;
        // loadCurrentLevel must fill sceneEnemyList and spawnRate before Spawn starts, since its
        // first wait and draw use them.
        loadCurrentLevel();

        spawnCoroutine = StartCoroutine(Spawn());
    }

    private void Update()
    {
        if (meatAction == true)
        {
            // A running Respawn is stopped so a second meat action restarts the full meatPower
            // wait instead of letting the earlier one resume spawning early.
            if (reSpawnCoroutine != null)
                StopCoroutine(reSpawnCoroutine);

            StopCoroutine(spawnCoroutine);
            meatAction = false;
            onMeatTime = true;
            reSpawnCoroutine = StartCoroutine(Respawn());
        }

        if (timeOver == true)
        {
            // Unlike the meat branch, nothing restarts spawning here, and onTimeOver keeps a
            // pending Respawn from doing so.
            StopCoroutine(spawnCoroutine);

            timeOver = false;
            onTimeOver = true;
        }
    }

    /// <summary>
    /// Waits out meat time, restores enemy speeds and animation, and resumes spawning only if time
    /// has not run out meanwhile.
    /// </summary>
    IEnumerator Respawn()
    {
        yield return StartCoroutine(WaitMeatTime());

        onMeatTime = false;

        RollBackSpeed();
        
        if (onTimeOver == false)
        {
            spawnCoroutine = StartCoroutine(Spawn());
        }
    }

    IEnumerator WaitMeatTime()
    {
        yield return new WaitForSeconds(meatPower);
    }

    /// <summary>
    /// Levels map to backgrounds in bands of ten, level 51 and up using the cemetery; level 23, for
    /// example, loads bg_city.
    /// </summary>
    private void InitBackgroundImage()
    {
        string bgName;

        if (gameManager.playingLevel <= 10)
        {
            bgName = "bg_forest";
        }
        else if (gameManager.playingLevel <= 20)
        {
            bgName = "bg_swamp";
        }
        else if (gameManager.playingLevel <= 30)
        {
            bgName = "bg_city";
        }
        else if (gameManager.playingLevel <= 40)
        {
            bgName = "bg_desert";
        }
        else if (gameManager.playingLevel <= 50)
        {
            bgName = "bg_rural";
        }
        else
        {
            bgName = "bg_cemetery";
        }

        background = Instantiate(Resources.Load<GameObject>(Constants.BG_PREFAB_FOLDER + bgName));
        // Passing false keeps the prefab's local layout under the canvas instead of its world
        // position.
        background.transform.SetParent(bgCanvas.transform, false);
    }

    private IEnumerator Spawn()
    {
        while (true)
        {
            // The wait is spawnRate scaled by a random 0.4 to 1.1; with spawnRate 2 the gap falls
            // between 0.8 and 2.2 seconds.
            yield return new WaitForSeconds(this.spawnRate * Random.Range(0.4f, 1.1f));

            int selectedEnemyIndex = WeightedRandomSelection();

            EnemyStruct selectedEnemy = this.sceneEnemyList[selectedEnemyIndex];
            string selectedEnemyName = selectedEnemy.prefab.name;

            var enemy = poolControl.Spawn(selectedEnemyName);

            if (enemy.GetComponent<Enemy>().isBat)
            {
                enemy.GetComponent<SpriteRenderer>().sortingOrder = 498;
            }
            else
            {
                enemy.GetComponent<SpriteRenderer>().sortingOrder = this.enemyLayerDepth--;
            }

            var zombieWidth = enemy.GetComponent<Renderer>().bounds.extents.x;
            // maxWidth keeps the whole sprite on screen at the right edge; the left bound is
            // pulled 0.6 further in.
            var maxWidth = this.targetWidth.x - zombieWidth;

            float spawnX = Random.Range(-maxWidth + 0.6f, maxWidth);

            // X is redrawn until it lies at least half the enemy's width from the previous spawn,
            // so consecutive enemies do not stack; preSpawnX starts at 0.
            float diff = Mathf.Abs(spawnX - this.preSpawnX);
            while (diff < enemy.GetComponent<Renderer>().bounds.size.x * 0.5)
            {
                spawnX = Random.Range(-maxWidth + 0.6f, maxWidth);
                diff = Mathf.Abs(spawnX - this.preSpawnX);
            }
            this.preSpawnX = spawnX;

            var spawnPos = new Vector3(spawnX, spawnPosition.position.y, 0f);

            enemy.transform.position = spawnPos;
        }
    }

    /// <summary>
    /// Draws the boss from the same weighted list, enlarges it by adding 0.7 to its x and y scale,
    /// gives it bossHealth as both maximum and current health, and places it at x 0, two units
    /// above the normal spawn line.
    /// </summary>
    public void SpawnBoss()
    {
        int selectedEnemyIndex = WeightedRandomSelection();

        EnemyStruct selectedEnemy = this.sceneEnemyList[selectedEnemyIndex];
        string selectedEnemyName = selectedEnemy.prefab.name;

        var enemy = poolControl.Spawn(selectedEnemyName);

        if (enemy.GetComponent<Enemy>().isBat)
        {
            enemy.GetComponent<SpriteRenderer>().sortingOrder = 498;
        }
        else
        {
            enemy.GetComponent<SpriteRenderer>().sortingOrder = 10;
        }

        enemy.transform.localScale += new Vector3(0.7f, 0.7f, 0);

        enemy.GetComponent<Enemy>().maxHealth = this.bossHealth;
        enemy.GetComponent<Enemy>().health = this.bossHealth;
        enemy.GetComponent<Enemy>().isBoss = true;

        var spawnX = 0;
        var spawnPos = new Vector3(spawnX, spawnPosition.position.y + 2f, 0f);

        enemy.transform.position = spawnPos;
    }

    /// <summary>
    /// Sums the weights, draws a value in [0, total] and walks the list subtracting weights until
    /// the value falls inside one. Example: weights 1 and 3 give total 4; a draw of 2.5 skips the
    /// first (2.5 is not under 1), leaving 1.5, which is under 3, so index 1 is returned.
    /// </summary>
    private int WeightedRandomSelection()
    {
        float totalWeight = 0.0f;

        for (int i = 0; i < this.sceneEnemyList.Count; i++)
        {
            totalWeight += this.sceneEnemyList[i].weight;
        }

        float value = Random.Range(0.0f, totalWeight);

        int selectedIndex = -1;
        for (int i = 0; i < this.sceneEnemyList.Count; i++)
        {
            if (value < this.sceneEnemyList[i].weight)
            {
                selectedIndex = i;
                break;
            }
            value -= this.sceneEnemyList[i].weight;
        }

        // If no object is found due to rounding errors or other issues, select the last object
        if (selectedIndex == -1)
        {
            // Random.Range with floats can return the total itself, which no entry is greater
            // than, so this branch also covers that draw.
            selectedIndex = this.sceneEnemyList.Count - 1;
        }

        return selectedIndex;
    }

    private void loadCurrentLevel()
    {
        DeserializedLevels dlevels = this.gameManager.levelsLoader.deserializedLevels;
        DeserializedItemLevels dItemLevels = this.gameManager.levelsLoader.deserializedItemLevels;

        DeserializedLevels.Level rawLevel = dlevels.levels[this.startLevel - 1];
        DeserializedItemLevels.Level itemLevel = dItemLevels.levels[this.startLevel - 1];

        // The touch power row is chosen by the player's touch item level, not by the level being
        // played: touch level 3 reads row 2 of the item table.
        var idx = gameManager.gameData.itemInfo[(int)Item.ItemType.touch].level - 1;

        // get item info.
        this.touchPower = toFloatZeroIfNull(dItemLevels.levels[idx].touchPower);
        // Missing fields fall back: the powers and playTime to 0, the boosts, spawn rate and boss
        // health to 1.
        this.bombPower = toFloatZeroIfNull(itemLevel.bombPower);
        this.heartPower = toIntZeroIfNull(itemLevel.heartPower);
        this.meatPower = toFloatZeroIfNull(itemLevel.meatPower);

        // get info
        this.levelBoost = toFloatOneIfNull(itemLevel.levelBoost);
        this.speedBoost = toFloatOneIfNull(itemLevel.speedBoost);
        this.spawnRate = toFloatOneIfNull(itemLevel.spawnRate);
        this.playTime = toFloatZeroIfNull(itemLevel.playTime);
        this.bossHealth = toFloatOneIfNull(itemLevel.bossHealth);

        foreach (DeserializedLevels.Item item in rawLevel.items)
        {
            string prefabName = item.prefab;
            // Loaded prefabs are cached in levelsLoader.prefabPool on the persistent manager, so
            // later levels reuse them; one that fails to load is logged and left out of the list.
            if (!this.gameManager.levelsLoader.prefabPool.ContainsKey(prefabName))
            {
                GameObject prefab = Resources.Load<GameObject>(Constants.ENEMY_PREFABS_FOLDER + prefabName);
                if (prefab == null)
                {
                    Debug.LogError("Prefab \"" + prefabName + "\" does not exists.");
                    continue;
                }
                this.gameManager.levelsLoader.prefabPool.Add(prefabName, prefab);
            }

            EnemyStruct enemy;
            enemy.prefab = this.gameManager.levelsLoader.prefabPool[prefabName];
            // A missing weight counts as 1.
            enemy.weight = toFloatOneIfNull(item.weight);

            this.sceneEnemyList.Add(enemy);
        }
    }

    private void RollBackSpeed()
    {
        // FindGameObjectsWithTag returns only active objects, so inactive enemies keep their
        // current speed.
        GameObject[] enemies = GameObject.FindGameObjectsWithTag("Enemy");

        if (enemies.Length > 0)
        {
            foreach (GameObject enemyObject in enemies)
            {
                Enemy enemyScript = enemyObject.GetComponent<Enemy>();
                enemyScript.speed = enemyScript.savedSpeed;

                animator = enemyScript.transform.GetComponent<Animator>();
                animator.SetInteger("AnimState", 0);
            }
        }
    }

    /// <summary>
    /// These parsers use the invariant culture, so the level data must use a dot as decimal
    /// separator; a null field gives the default in the name.
    /// </summary>
    private float toFloatZeroIfNull(string value)
    {
        return value == null ? 0 : float.Parse(value, CultureInfo.InvariantCulture);
    }

    private float toFloatOneIfNull(string value)
    {
        return value == null ? 1 : float.Parse(value, CultureInfo.InvariantCulture);
    }

    private int toIntOneIfNull(string value)
    {
        return value == null ? 1 : int.Parse(value);
    }

    private int toIntZeroIfNull(string value)
    {
        return value == null ? 0 : int.Parse(value);
    }
}
