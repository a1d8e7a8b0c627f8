/*
 * Chinese zombie enemy. Its stats come from constants times the level boosts on every enable,
 * after which it moves each frame and reflects damage on its health bar.
 */
using UnityEngine;

public class ChineseZombie : Enemy
{
	protected override void Start()
	{
		prefabName = "ChineseZombie";
	}
	
	void OnEnable()
	{
		scoreByKill = Constants.CHINESE_KILL_SCORE;
		speed = Constants.CHINESE_SPEED * levelControl.speedBoost;
		savedSpeed = speed;
		maxHealth = Constants.CHINESE_BASE_HEALTH * levelControl.levelBoost;
		health = maxHealth;
		
		healthBar.size = 1;
		healthBar.gameObject.SetActive(false);
		
		isBeingKilled = false;
		GetComponent<BoxCollider2D>().enabled = true;
		
		animator.SetFloat("OffsetCycle", Random.Range(-1f, 1f));
		animator.SetFloat("Speed", 0.5f + (GameManager.Instance.playingLevel - 1) * 0.008f);
	}
	
	// Update is called once per frame
	void Update()
	{
		Move();
	}
	
	protected override void Move()
	{
		// Scaling by Time.deltaTime turns speed into a distance per second, so movement does not
		// depend on the frame rate.
		transform.Translate(GetDirection() * speed * Time.deltaTime, Space.World);
	}
	
	public override void Damage(float loss)
	{
		health -= loss;
		healthBar.size = health / maxHealth;
	}
}
