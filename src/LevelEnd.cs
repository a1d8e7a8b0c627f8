/*
 * Handles the level's end trigger and timer. Each enemy touching the trigger costs a heart and
 * goes back to the pool, and the game ends when hearts run out or the boss touches it. A
 * once-per-second timer runs to LevelControl.playTime, then flags time over, switches to the boss
 * music, spawns the boss after any meat pause, and waits until no Enemy-tagged object is active
 * before clearing the level and saving progress.
 */
using System.Collections;

using UnityEngine;

public class LevelEnd : MonoBehaviour
{
    private GameManager gameManager;
    private SoundManager soundManager;
    private GUIControl_Level guiControl;
    private LevelControl levelControl;
    private PoolControl poolControl;

    private float playTime;
    private float currentTime;
    private Coroutine coroutine;

    private void Start()
    {
        this.gameManager = GameManager.Instance;
        this.soundManager = SoundManager.Instance;
        this.guiControl = FindObjectOfType(typeof(GUIControl_Level)) as GUIControl_Level;
        this.levelControl = FindObjectOfType(typeof(LevelControl)) as LevelControl;
        this.poolControl = FindObjectOfType(typeof(PoolControl)) as PoolControl;

        this.playTime = this.levelControl.playTime;

        this.coroutine = StartCoroutine(PlayTimeControl());
    }

    private void OnTriggerEnter2D(Collider2D other)
    {
        GameObject enemy = null;
        
        // An Extra-tagged collider belongs to a child of the enemy, so its parent is taken as the
        // enemy.
        if (other.gameObject.tag == "Enemy" || other.gameObject.tag == "Extra")
        {
            if (other.gameObject.tag == "Enemy")
            {
                enemy = other.gameObject;
            }
            else if (other.gameObject.tag == "Extra")
            {
                enemy = other.gameObject.transform.parent.gameObject;
            }
            
            this.guiControl.RemoveUIHeart();
            this.gameManager.UpdateHeart(-1);
            this.guiControl.UpdateUIHeart();

            // A boss reaching the trigger ends the game even with hearts left, and it is not
            // recycled.
            if (this.gameManager.numOfHearts <= 0 || enemy.GetComponent<Enemy>().isBoss)
            {
                this.guiControl.GameOverEvent();
            }
            
            if (!enemy.gameObject.GetComponent<Enemy>().isBoss)
            {
                GameObject enemyObject = enemy.gameObject;

                // The WitchZombie clone's sprite, its second child's sprite and a nested UI image
                // are reset to fixed colors before recycling, so a reused instance starts from
                // them.
                if (enemyObject.name == "WitchZombie(Clone)")
                {
                    // initialize to previous
                    enemyObject.GetComponent<SpriteRenderer>().color = Color.white;
                    enemyObject.transform.GetChild(1).GetComponent<SpriteRenderer>().color = new Color(1f, 1f, 1f, 0.750882f);
                    enemyObject.transform.GetChild(0).GetChild(0).GetChild(0).GetComponent<UnityEngine.UI.Image>().color = Color.red;
                }

                Handheld.Vibrate();
                poolControl.Recycle(enemy.GetComponent<Enemy>().prefabName, enemy);
            }
        }
    }

    /// <summary>
    /// currentTime counts whole seconds, so a playTime of 59.5 runs 60 ticks before the boss phase
    /// starts.
    /// </summary>
    private IEnumerator PlayTimeControl()
    {
        while (this.currentTime < this.playTime)
        {
            yield return new WaitForSeconds(1f);

            this.currentTime++;
            this.guiControl.PlayTimeBarMove();
        }

        StopCoroutine(this.coroutine);

        // LevelControl.Update sees this on its next frame and stops spawning.
        this.levelControl.timeOver = true;
        this.soundManager.BgmStop();
        this.soundManager.bgmSource.clip = this.soundManager.bgmBoss;
        this.soundManager.BgmPlay();

        // Turning this off ends SoundManager's voice loop after its current wait.
        this.soundManager.zombieVoiceOn = false;

        StartCoroutine(SpawnBossAndCheckForLastEnemy());
    }

    private IEnumerator SpawnBossAndCheckForLastEnemy()
    {
        // The boss waits out any meat pause, checked every 0.2 seconds.
        while(this.levelControl.onMeatTime)
        {
            yield return new WaitForSeconds(0.2f);
        }

        this.levelControl.SpawnBoss();
        this.guiControl.dangerSign.SetActive(true);
        this.guiControl.dangerSign.GetComponent<Animator>().SetBool("isHidden", false);

        yield return new WaitForSeconds(2.5f);

        this.guiControl.dangerSign.GetComponent<Animator>().SetBool("isHidden", true);

        yield return new WaitForSeconds(0.5f);

        this.guiControl.dangerSign.SetActive(false);

        // Polls every 0.2 seconds until no active Enemy-tagged object remains.
        while (GameObject.FindGameObjectsWithTag("Enemy").Length > 0)
        {
            yield return new WaitForSeconds(0.2f);
        }
        
        this.guiControl.GameClearEvent();
        // UpdateLevelInfo runs before GameDataSave so the unlocked level is in the written file.
        this.gameManager.UpdateLevelInfo();
        this.gameManager.GameDataSave();
    }
}
