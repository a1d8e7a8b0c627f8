/*
 * Defines an enemy that walks forward but keeps burrowing underground, where it cannot be hit.
 * OnEnable resets its stats and animator state for a pooled reuse, then starts an endless dig loop
 * that OnDisable stops. During each dig the collider is off and the zombie, its shadow and its
 * health bar images are hidden.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;
using CodeStage.AntiCheat.ObscuredTypes;

public class TunnelZombie : Enemy
{
    private Animator anim;
    private IEnumerator digCoroutine;

    private SpriteRenderer zombieSpriteRender;
    private SpriteRenderer shadowSpriteRender;
    private BoxCollider2D boxCollider2D;

    protected override void Start()
    {
        prefabName = "TunnelZombie";
        zombieSpriteRender = GetComponent<SpriteRenderer>();
        // Child index 1 must hold the shadow sprite.
        shadowSpriteRender = transform.GetChild(1).GetComponent<SpriteRenderer>();
    }

    private void OnEnable()
    {
        scoreByKill = Constants.TUNNEL_KILL_SCORE;
        speed = Constants.TUNNEL_SPEED * levelControl.speedBoost;
        savedSpeed = speed;
        maxHealth = Constants.TUNNEL_BASE_HEALTH * levelControl.levelBoost;
        health = maxHealth;
        healthBar.size = 1;
        healthBar.gameObject.SetActive(false);
        // Re-enabling can follow a deactivation made mid-dig, so the dig flag and collider are
        // restored here.
        isDig = false;
        isBeingKilled = false;
        GetComponent<BoxCollider2D>().enabled = true;

        anim = GetComponent<Animator>();
        anim.SetFloat("OffsetCycle", UnityEngine.Random.Range(-1f, 1f));
        anim.SetFloat("Speed", 0.5f + (GameManager.Instance.playingLevel - 1) * 0.008f);
        
        anim.SetInteger("AnimState", 0);
        anim.SetInteger("Dig", 0);
        anim.SetBool("Die", false);
        // The enumerator is stored so OnDisable can stop this same loop.
        digCoroutine = TunnelZombieHide();
        StartCoroutine(digCoroutine);
    }

    private void OnDisable()
    {
        // Stops the outer loop so a reused zombie does not run two dig cycles at once.
        StopCoroutine(digCoroutine);
    }

    private void Update()
    {
        Move();
    }

    private IEnumerator TunnelZombieHide()
    {
        // Runs one dig cycle after another; each waits for the previous to finish.
        while (true)
        {
            yield return StartCoroutine(IntoOutTheGround());
        }
    }

    private IEnumerator IntoOutTheGround()
    {
        // One full cycle lasts between 3 + 0.58 + 2 + 0.58 = 6.16 and 5 + 0.58 + 4 + 0.58 = 10.16
        // seconds.
        yield return new WaitForSeconds(Random.Range(3.0f, 5.0f));
        
        // Being killed is checked only here, so a dig already under way runs to its end.
        if (!isBeingKilled)
        {
            isDig = true;
            // The collider is off for the whole dig, so shots pass through while it is
            // underground.
            GetComponent<BoxCollider2D>().enabled = false;
            animator.SetInteger("Dig", 1);
            // Waits for the burrow animation before hiding the sprites.
            yield return new WaitForSeconds(0.58f);
            
            zombieSpriteRender.enabled = false;
            healthBar.GetComponent<Image>().enabled = false; 
            // Hides the bar's fill image as well as its background.
            healthBar.transform.GetChild(0).GetChild(0).GetComponent<Image>().enabled = false;
            shadowSpriteRender.enabled = false;
            yield return new WaitForSeconds(Random.Range(2f, 4f));
            zombieSpriteRender.enabled = true;
            healthBar.GetComponent<Image>().enabled = true; 
            healthBar.transform.GetChild(0).GetChild(0).GetComponent<Image>().enabled = true;
            shadowSpriteRender.enabled = true;
            
            // Dig state 2 plays the emerge animation and state 0 returns to walking; the collider
            // comes back only after it ends.
            animator.SetInteger("Dig", 2);
            yield return new WaitForSeconds(0.58f);
            animator.SetInteger("Dig", 0);
            isDig = false;
            GetComponent<BoxCollider2D>().enabled = true;
        }
    }

    protected override void Move()
    {
        transform.Translate(GetDirection() * speed * Time.deltaTime, Space.Self);
    }

    public override void Damage(float loss)
    {
        health -= loss;
        healthBar.size = health / maxHealth;
    }
}
