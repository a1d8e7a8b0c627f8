/*
 * Base class for every zombie. It finds the level controller and animator and clears the type
 * flags, and it makes subclasses define how they move and take damage.
 */
using UnityEngine;
using UnityEngine.UI;
using CodeStage.AntiCheat.ObscuredTypes;

public abstract class Enemy : MonoBehaviour
{
	public Scrollbar healthBar;
	public bool isBoss;
	public bool isDig;
	public bool isTransparent;
	public bool isBeingKilled;
	public bool isBat;
	public ObscuredFloat scoreByKill;
	public ObscuredFloat speed;
	public ObscuredFloat savedSpeed;
	public ObscuredFloat health;
	public string prefabName;
	public ObscuredFloat maxHealth;
	
	protected LevelControl levelControl;
	protected Animator animator;
	
	/// <summary>
	/// The default heading is straight down in world space. Subclasses that don't override
	/// GetDirection walk along it.
	/// </summary>
	private Vector3 zombieDir = new Vector3(0, -1, 0);
	
	void Awake()
	{
		// The first LevelControl in the scene is looked up once per enemy. Subclasses read its
		// boosts in OnEnable.
		levelControl = FindObjectOfType(typeof(LevelControl)) as LevelControl;
		animator = GetComponent<Animator>();
		
		isBoss = false;
		isDig = false;
		isTransparent = false;
		isBeingKilled = false;
		isBat = false;
	}
	
	protected virtual void Start()
	{
		
	}
	
	protected virtual Vector3 GetDirection()
	{
		return zombieDir;
	}
	
	protected abstract void Move();
	
	public abstract void Damage(float loss);
	
}
