/*
 * Defines a basic enemy that only walks in its direction and takes damage. Its stats are reset in
 * OnEnable because pooled copies are re-enabled for each spawn.
 */
using CodeStage.AntiCheat.ObscuredTypes;
using UnityEngine;

public class SkullZombie : Enemy
{
    protected override void Start()
    {
        // Set once in Start, while the stats below are reset on every enable.
        prefabName = "SkullZombie";
    }

    private void OnEnable()
    {
        scoreByKill = Constants.SKULL_KILL_SCORE;
        speed = Constants.SKULL_SPEED * levelControl.speedBoost;
        savedSpeed = speed;
        maxHealth = Constants.SKULL_BASE_HEALTH * levelControl.levelBoost;
        health = maxHealth;        
        healthBar.size = 1;
        healthBar.gameObject.SetActive(false);
        isBeingKilled = false;
        GetComponent<BoxCollider2D>().enabled = true;

        animator.SetFloat("OffsetCycle", UnityEngine.Random.Range(-1f, 1f));
        // Animation speeds up slightly per level: at level 26 it is 0.5 + 25 × 0.008 = 0.7.
        animator.SetFloat("Speed", 0.5f + (GameManager.Instance.playingLevel - 1) * 0.008f);
    }

    private void Update()
    {
        Move();
    }

    protected override void Move()
    {
        // Moves along GetDirection() in local space, scaled by speed and frame time.
        transform.Translate(GetDirection() * speed * Time.deltaTime, Space.Self);
    }

    public override void Damage(float loss)
    {
        // The bar shows the remaining fraction: with maxHealth 100, a loss of 25 gives 0.75.
        health -= loss;
        healthBar.size = health / maxHealth;
    }
}
