/*
 * Turns a left-button press into a hit test at its world point and strikes a hit zombie with the
 * touch power. The bomb damages every zombie whose collider is on, and the meat stops every zombie
 * and sets LevelControl's meatAction flag. Every path that damages a zombie ends in KillIfDead,
 * which marks it dying, scores it and gives it back to the pool half a second later. The
 * references are cached in Start, so the actions rely on it having run.
 */
using System.Collections;

using UnityEngine;

/// <summary>
/// Carries out the player's items on the zombies: the tap (touch item), bomb, meat and heart, and
/// the death of a zombie that has no health left.
/// </summary>
public class ItemControl : MonoBehaviour
{
    private GameManager gameManager;
    private SoundManager soundManager;
    private GUIControl_Level guiControl;
    private LevelControl levelControl;
    private PoolControl poolControl;

    /// <summary>
    /// FindObjectOfType returns one matching object, so each controller is expected to exist once
    /// in the Play scene.
    /// </summary>
    private void Start()
    {
        this.gameManager = GameManager.Instance;
        this.soundManager = SoundManager.Instance;
        this.guiControl = FindObjectOfType(typeof(GUIControl_Level)) as GUIControl_Level;
        this.levelControl = FindObjectOfType(typeof(LevelControl)) as LevelControl;
        this.poolControl = FindObjectOfType(typeof(PoolControl)) as PoolControl;
    }

    private void Update()
    {
        if (Input.GetMouseButtonDown(0))
        {
            // OverlapPoint takes a Vector2, so the world point's z is dropped.
            Collider2D hit = Physics2D.OverlapPoint(Camera.main.ScreenToWorldPoint(Input.mousePosition));

            // A digging or faded zombie has its collider off, so it is never hit.
            if (hit != null && hit.gameObject.tag == "Enemy")
            {
                Enemy enemy = hit.GetComponent<Enemy>();
                // A tapped zombie's health bar is shown from its first hit on.
                enemy.healthBar.gameObject.SetActive(true);
                this.soundManager.effectSource.PlayOneShot(this.soundManager.hitSound);
                enemy.Damage(this.levelControl.touchPower);
                KillIfDead(enemy);
            }
        }
    }

    public IEnumerator BombEffectsAction()
    {
        // The item count and the item bar are updated before any zombie is damaged.
        this.gameManager.UpdateItemBomb(-1);
        this.guiControl.UpdateItemBomb();
        this.soundManager.effectSource.PlayOneShot(this.soundManager.bombSound);

        foreach (GameObject enemyObject in GameObject.FindGameObjectsWithTag("Enemy"))
        {
            if (enemyObject.GetComponent<BoxCollider2D>().enabled)
            {
                Enemy enemy = enemyObject.GetComponent<Enemy>();
                enemy.Damage(this.levelControl.bombPower);
                KillIfDead(enemy);
            }
        }

        // The wait only delays the end of the coroutine; every zombie has already been damaged.
        yield return new WaitForSeconds(0.5f);
    }

    public IEnumerator MeatEffectsAction()
    {
        this.gameManager.UpdateItemMeat(-1);
        this.guiControl.UpdateItemMeat();
        this.soundManager.effectSource.PlayOneShot(this.soundManager.meatSound);

        // LevelControl.RollBackSpeed undoes both once the meat time is over.
        foreach (GameObject enemyObject in GameObject.FindGameObjectsWithTag("Enemy"))
        {
            // Every tagged zombie is stopped, including one that is dying or whose collider is
            // off.
            enemyObject.GetComponent<Enemy>().speed = 0;
            enemyObject.GetComponent<Animator>().SetInteger("AnimState", 1);
        }

        this.levelControl.meatAction = true;
        yield return null;
    }

    public void ShootHeart()
    {
        // Adds heartPower hearts and then takes one heart item.
        this.gameManager.UpdateHeart(this.levelControl.heartPower);
        this.gameManager.UpdateItemHeart(-1);
        this.soundManager.effectSource.PlayOneShot(this.soundManager.heartSound);
    }

    private void KillIfDead(Enemy enemy)
    {
        // The isBeingKilled flag stops a zombie hit by both a tap and a bomb from being scored
        // twice; health 0 or below is dead, so health 3 does nothing.
        if (enemy.health > 0 || enemy.isBeingKilled)
        {
            return;
        }

        enemy.isBeingKilled = true;
        // Turning the collider off keeps taps and bombs from hitting the dying zombie again.
        enemy.GetComponent<BoxCollider2D>().enabled = false;
        enemy.speed = 0;
        enemy.GetComponent<Animator>().SetBool("Die", true);
        this.soundManager.effectSource.PlayOneShot(this.soundManager.dieSound);

        this.gameManager.UpdateScore((long)enemy.scoreByKill);
        this.gameManager.numOfKilledZombies++;
        this.levelControl.coinsFromKill++;
        this.guiControl.UpdateScore();

        StartCoroutine(RecycleAfterDeath(enemy));
    }

    private IEnumerator RecycleAfterDeath(Enemy enemy)
    {
        // The half second lets the death animation play before the object goes back to the pool
        // under its prefab name.
        yield return new WaitForSeconds(0.5f);

        this.poolControl.Recycle(enemy.prefabName, enemy.gameObject);
    }
}
