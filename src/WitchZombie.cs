/*
 * Defines an enemy that walks forward and keeps turning transparent, during which it cannot be
 * hit. OnEnable resets its stats and animator state for a pooled reuse and starts an endless
 * transparency loop. Unlike the tunnel zombie, it leaves its sprites and health bar visible and
 * relies on the animator for the look.
 */
using System.Collections;
using UnityEngine;
using CodeStage.AntiCheat.ObscuredTypes;

public class WitchZombie : Enemy
{
    private IEnumerator transCoroutine;
    private Animator anim;    

    protected override void Start()
    {
        prefabName = "WitchZombie";        
    }

    private void OnEnable()
    {
        scoreByKill = Constants.WITCH_KILL_SCORE;
        speed = Constants.WITCH_SPEED * levelControl.speedBoost;
        savedSpeed = speed;
        maxHealth = Constants.WITCH_BASE_HEALTH * levelControl.levelBoost;
        health = maxHealth;
        healthBar.size = 1;
        healthBar.gameObject.SetActive(false);
        // Reset here because a deactivation can happen mid-transparency, leaving the flag and
        // collider off.
        isTransparent = false;
        isBeingKilled = false;
        GetComponent<BoxCollider2D>().enabled = true;

        anim = GetComponent<Animator>();
        anim.SetFloat("OffsetCycle", UnityEngine.Random.Range(-1f, 1f));
        anim.SetFloat("Speed", 0.5f + (GameManager.Instance.playingLevel - 1) * 0.008f);
        
        anim.SetInteger("AnimState", 0); 
        anim.SetInteger("Trans", 0);       
        anim.SetBool("Die", false);
        // Kept in a field so the running loop can be referred to later.
        transCoroutine = WitchZombieTrans();
        StartCoroutine(transCoroutine);
    }

    private void Update()
    {
        Move();
    }

    private IEnumerator WitchZombieTrans()
    {
        // Repeats transparency cycles with no end, one after another.
        while (true)
        {
            yield return StartCoroutine(InOutTrans());
        }
    }    

    private IEnumerator InOutTrans()
    {
        // A cycle spans 3 + 0.5 + 2 + 0.5 = 6 to 5 + 0.5 + 4 + 0.5 = 10 seconds.
        yield return new WaitForSeconds(Random.Range(3.0f, 5.0f));
        
        // Only a zombie not being killed starts a cycle; one already begun finishes.
        if (!isBeingKilled)
        {
            isTransparent = true;
            // The collider stays off from the fade-out until the fade-in ends, so hits pass
            // through.
            GetComponent<BoxCollider2D>().enabled = false;
            anim.SetInteger("Trans", 1);
            yield return new WaitForSeconds(0.5f);
            
            // transparent
            yield return new WaitForSeconds(Random.Range(2f, 4f));

            // Trans state 2 fades back in, and state 0 restores normal walking.
            anim.SetInteger("Trans", 2);
            yield return new WaitForSeconds(0.5f);
            anim.SetInteger("Trans", 0);
            isTransparent = false;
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
