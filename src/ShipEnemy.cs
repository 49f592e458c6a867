/*
 * Drives a NavMeshAgent enemy that patrols waypoints, becomes alerted, chases a target, shoots it
 * with raycasts and dies into a ragdoll. Update runs the state machine each frame. It freezes
 * during hit animations, fires on a fireRate timer while canFire is set, then picks doIdle,
 * doWalkNormal, doRun, RunCustom or doFire from BasicBehavior, AlertMotions, Alerted and distance.
 * Those methods share the agent's speed, the animator's State_ID float and canFire, and each
 * changes speed only when it differs. Damage comes through getDamage, from other code or from car
 * collisions, and at zero health it calls Die. Start reads CurrentWaypoints, which Awake fills
 * first.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.AI;
using Greyman;

public class ShipEnemy : MonoBehaviour {

	public enum StateOfEnemy
	{
		IDLE,
		IDLE_AIM,
		WALKING,
		RUNNING,
		CROUCHING,
		FIRING

	}
	/// <summary>
	/// WALKER selects the waypoint patrol branch of Update; any other value falls to the branch
	/// that acts only when AlertMotions is FOLLOWER.
	/// </summary>
	public enum Movement
	{
		IDLE,
		WALKER,
		OTHER

	}

	/// <summary>
	/// FOLLOWER chases the target; CROUCHER makes doFire ease State_ID to 4; any non-FOLLOWER value
	/// makes an alerted walker keep touring waypoints, firing at each stop.
	/// </summary>
	public enum AlertBehaviour
	{
		FOLLOWER,
		CROUCHER,
		CHANGE_POSITIONS,
		OTHER

	}

	private Animator Anim;
	private NavMeshAgent Agent;


    public Movement BasicBehavior = Movement.IDLE;									
	/// <summary>
	/// When set, Awake schedules AlertNow after alertDelayedTime seconds.
	/// </summary>
	public bool AlertDelayed = false;										
	public bool Alerted = false;												
	/// <summary>
	/// Set once by getDamage; afterwards getDamage and Update return at once.
	/// </summary>
	public bool Dead = false;													
	public AlertBehaviour AlertMotions = AlertBehaviour.FOLLOWER;								

	/// <summary>
	/// Needs a HitPoint component and, for CanAlert, a Rigidbody; Awake and setNormalState pass it
	/// DetectorRange and the two flags.
	/// </summary>
	public GameObject Detector;                                                 
	public bool canDetectPlayer = true;                                         //Detect When Enemy Hits Our Player
	public bool canAlertOther = true;
	public float DetectorRange;

	public float alertDelayedTime = 2.0f;										//How long to wait after spawning, till alerted?

	[HeaderAttribute("\t Walker && Runner")]								
	public float walkSpeed = 2.0f;												//Walking Speed
	public float runSpeed = 2.0f;												//Running Speed
	float moveTime = 0.0f;                                                      //Keeps track of the time the enemy is stopped before moving on towards his next goal
	public float StayTime = 3.0f;												//How long do we stay idle, while moving
	public float StayTimeAlert = 2.0f;											//How long do we stay idle, while alerted?
	public float FireDistance = 5.0f;
	public int idleID = 0;
	public bool randomizePoints = false;										//Take waypoints in order or at random
	public int currentIndex = 0;												//Index Of WayPoint

	/// <summary>
	/// Bit mask that selects only layer 13.
	/// </summary>
	private LayerMask raymask = 1 << 13;
	/// <summary>
	/// Awake copies their positions into CurrentWaypoints, so moving these transforms later leaves
	/// the route unchanged.
	/// </summary>
	public Transform[] Waypoints;												
	[HideInInspector]public Vector3[] CurrentWaypoints;							//Goal Waypoints
	public float speedOfLook = 120f;											//How fast the enemy turns towards the player

	/// <summary>
	/// State_ID units per second; at 0.5, easing from 0 to 2 takes 4 seconds.
	/// </summary>
	public float speedOfChangeState = 0.5f;

	public Transform PlayerTaregt = null;										//Player Traget
	public GameObject deadReplacement;											//Dead Prop
	Transform dead = null;

	private RemoveBody RemoveBodyComponent;
	[HideInInspector]public FPSRigidBodyWalker FPSWalker;

	[TooltipAttribute("Should this NPC's body be removed after Body Stay Time?")]
	public bool removeBody;
	[TooltipAttribute("Determine if this object or parent should be removed on death. This is to allow for different hit detection collider types as children of NPC parent.")]
	public bool notParent;

	[HeaderAttribute("Texture")]
	public SkinnedMeshRenderer[] bodyMeshes;
	public Texture[] Textures;
	public int selectedTexture;
	public bool RandomTextures = true;

	public GameObject circle;
	public GameObject HangedPrefab;

	/// <summary>
	/// Waypoint index last sent by getNextPoint; Update compares Agent.destination with it to reset
	/// moveTime.
	/// </summary>
	private int nextPoint;
	private float bodyForceTime;
	private Transform bodyHitted;
	public AudioClip[] AlertAnnouncings;
	/// <summary>
	/// Number of the Hit_ trigger last set, so getDamage can reset it before choosing another.
	/// </summary>
	private int hitTrg;
	/// <summary>
	/// True while a FOLLOWER walker heads to a random spot picked by CheckFiringTime; RunCustom
	/// clears it on arrival.
	/// </summary>
	private bool isChangingPos;
	public GameObject testObj;
	private Vector3 changedPos;
	private Vector3 randomPosition;
	/// <summary>
	/// Set by doFire and cleared by every movement method; Update shoots only while it is true.
	/// </summary>
	private bool canFire;

	public GameObject RaycastPoint;
	public GameObject Muzzle;
	public AudioClip FireSound;
	public AudioClip DeadSound;
	public AudioClip[] hitSounds;
	public AudioSource AudioManager;
	private float fireTimer;
	private RaycastHit Hit;
	private bool OnHit;
	public GameObject GunObject;
	public FPSPlayer damagePlayerRef;
	private float dist;
	/// <summary>
	/// Seconds spent in doFire since the last reset; CheckFiringTime compares it with
	/// timeToChangePosition.
	/// </summary>
	private float currentFireTime;
	private Hang hang;

	public float TotalHelath = 100f;
	public float hitForce = 0.2f;
	public float fireRate = 0.2f;
	public float damageTopPlayer = 0.5f;
	public float destroyTime = 5f;

	[HeaderAttribute("Change Position while Fire")]
	public float timeToChangePosition = 5f;
	public float sphereRadius = 5f;
	public float stopingDistanceWhileFiring = 5f;

	public void setTarget(GameObject target)
	{
		PlayerTaregt = target.transform;
	}

	/// <summary>
	/// Parameterless wrapper so Invoke can call CanAlert(true) by name.
	/// </summary>
	void AlertNow()
	{
		CanAlert(true);
	}

	/// <summary>
	/// Depth-first search that checks parent first, then each child subtree in order, returning the
	/// first exact name match or null.
	/// </summary>
	public static Transform FindTransform(Transform parent, string name)
	{
		if (parent.name.Equals(name))
		{
			return parent;
		}
		foreach (Transform child in parent)
		{
			Transform found = FindTransform(child, name);
			if (found != null)
			{
				return found;
			}
		}
		return null;
	}

	void Awake()
	{
		hang = GetComponentInChildren<Hang>();
		// Both lookups must succeed, since reading gameObject from a null result throws.
		Muzzle = FindTransform(transform, "MuzzleFlash").gameObject;
		GunObject = FindTransform(transform, "Model 16 Assault Rifle").gameObject;
		if (AlertDelayed)
		{
			Invoke("AlertNow", alertDelayedTime);
		}
		CurrentWaypoints = new Vector3[Waypoints.Length];
		for (int i = 0; i < Waypoints.Length; i++)
		{
			CurrentWaypoints[i] = Waypoints[i].position;
		}
		Detector.GetComponent<HitPoint>().doDetect(DetectorRange, canDetectPlayer, canAlertOther);
		Muzzle.SetActive(false);
		// Random.Range on ints excludes the top, so the index runs 0 to Length-1; Die reuses
		// selectedTexture so the ragdoll matches.
		if (RandomTextures && Textures.Length > 0)
		{
			selectedTexture = Random.Range(0, Textures.Length);
			foreach (SkinnedMeshRenderer mesh in bodyMeshes)
			{
				mesh.material.mainTexture = Textures[selectedTexture];
			}
		}
	}

	void OnEnable()
	{
		// Keeps RemoveBody off on the living enemy; Die enables the copy on the ragdoll instead.
		RemoveBodyComponent = GetComponent<RemoveBody>();
		if (removeBody && RemoveBodyComponent)
		{
			RemoveBodyComponent.enabled = false;
		}
	}

	void Start()
	{
		Agent = GetComponent<NavMeshAgent>();
		Anim = GetComponent<Animator>();
		// Needs at least one waypoint and a currentIndex inside CurrentWaypoints.
		Agent.destination = CurrentWaypoints[currentIndex];
		AudioManager = GetComponent<AudioSource>();
		if (OffScreenIndicator.instance)
		{
			OffScreenIndicator.instance.AddIndicator(transform, 0);
		}
	}

	/// <summary>
	/// Chooses the next waypoint at random or in order, wrapping to zero; with 3 points, index 2
	/// becomes 0.
	/// </summary>
	IEnumerator getNextPoint()
	{
		if (randomizePoints)
		{
			int temp = Random.Range(0, CurrentWaypoints.Length);
			// Each retry waits a frame, so a random pick that differs from currentIndex may take
			// several frames; with one point the loop is skipped.
			while (temp == currentIndex && CurrentWaypoints.Length > 1)
			{
				yield return null;
				temp = Random.Range(0, CurrentWaypoints.Length);
			}
			nextPoint = temp;
			currentIndex = temp;
		}
		else
		{
			currentIndex++;
			if (currentIndex >= CurrentWaypoints.Length)
			{
				currentIndex = 0;
			}
			nextPoint = currentIndex;
		}
		Agent.SetDestination(CurrentWaypoints[nextPoint]);
		// AlertAnnouncings must not be empty while AudioManager is set, or the index is out of
		// range.
		if (Alerted && AudioManager)
		{
			AudioManager.PlayOneShot(AlertAnnouncings[Random.Range(0, AlertAnnouncings.Length)]);
		}
		StopCoroutine(getNextPoint());
	}

	public bool statusAlert()
	{
		return Alerted;
	}

	/// <summary>
	/// AlertMotions becomes CHANGE_POSITIONS, so a non-walker then neither follows nor idles, while
	/// an unalerted walker keeps patrolling.
	/// </summary>
	public void setNormalState()
	{
		Alerted = false;
		canAlertOther = false;
		canDetectPlayer = false;
		Detector.GetComponent<HitPoint>().doDetect(DetectorRange, canDetectPlayer, canAlertOther);
		AlertMotions = AlertBehaviour.CHANGE_POSITIONS;
	}

	public void CanAlert(bool value)
	{
		Alerted = value;
		// The detector is only touched once Anim is set, which happens in Start.
		if (Anim)
		{
			Anim.SetBool("Alerted", value);
			Detector.GetComponent<HitPoint>().alertOthers(canAlertOther);
			Detector.GetComponent<Rigidbody>().isKinematic = false;
		}
		if (AudioManager)
		{
			AudioManager.PlayOneShot(AlertAnnouncings[Random.Range(0, AlertAnnouncings.Length)]);
		}
	}

	public void getDamage(float value, Transform bodyPart, bool isGrenadeDie)
	{
		if (Dead)
		{
			return;
		}
		// For example, 100 health and a 30-point hit leave 70 and play a hit reaction.
		TotalHelath -= value;
		// Death comes at zero health or below, as with CarFSM.OnGetHit.
		if (TotalHelath <= 0f)
		{
			TotalHelath = 0f;
			Dead = true;
			Muzzle.SetActive(false);
			if (AudioManager)
			{
				AudioManager.PlayOneShot(DeadSound);
			}
			if (Agent.speed != 0f)
			{
				Agent.speed = 0f;
				Agent.velocity = Vector3.zero;
				Agent.Stop();
			}
			bodyHitted = bodyPart;
			Die(isGrenadeDie);
			bodyForceTime = Time.time + 0.15f;
			// Destroy waits until the end of the frame, so unparenting the gun after Die still
			// keeps it out of the enemy's removal; it falls as its own rigid body.
			GunObject.transform.parent = null;
			Destroy(GunObject, destroyTime);
			Destroy(gameObject, destroyTime);
			GunObject.AddComponent<Rigidbody>();
			GunObject.AddComponent<MeshCollider>().convex = true;
			GunObject.GetComponent<Rigidbody>().AddForce(Vector3.forward * hitForce, ForceMode.Impulse);
			if (OffScreenIndicator.instance)
			{
				OffScreenIndicator.instance.RemoveIndicator(transform);
			}
			return;
		}
		// No new reaction while a Hit_ state plays (Update sets OnHit); Random.Range(1, 4) picks
		// trigger 1, 2 or 3.
		if (!OnHit)
		{
			Anim.ResetTrigger("Hit_" + hitTrg);
			hitTrg = Random.Range(1, 4);
			Anim.SetTrigger("Hit_" + hitTrg);
			if (AudioManager)
			{
				AudioManager.PlayOneShot(hitSounds[Random.Range(0, hitSounds.Length)]);
			}
		}
		// Any damage that does not kill also alerts an unalerted enemy.
		if (!Alerted)
		{
			CanAlert(true);
		}
	}

	void doIdle()
	{
		// The speed check stops the agent once instead of every frame.
		if (Agent.speed != 0f)
		{
			Agent.speed = 0f;
			Agent.acceleration = 80f;
			Agent.velocity = Vector3.zero;
			Agent.Stop();
		}
		if (Anim.GetFloat("State_ID") != idleID)
		{
			float state = Mathf.MoveTowards(Anim.GetFloat("State_ID"), idleID, Time.smoothDeltaTime * speedOfChangeState);
			Anim.SetFloat("State_ID", state);
		}
		if (canFire)
		{
			canFire = false;
		}
	}

	/// <summary>
	/// Walking and running share State_ID 2; only speed and acceleration differ.
	/// </summary>
	void doWalkNormal()
	{
		if (Agent.speed != walkSpeed)
		{
			Agent.speed = walkSpeed;
			Agent.acceleration = 20f;
			Agent.Resume();
		}
		if (Anim.GetFloat("State_ID") != 2f)
		{
			float state = Mathf.MoveTowards(Anim.GetFloat("State_ID"), 2f, Time.smoothDeltaTime * speedOfChangeState);
			Anim.SetFloat("State_ID", state);
		}
		if (canFire)
		{
			canFire = false;
		}
	}

	void doRun()
	{
		// Resetting here restarts the change-position countdown after each chase.
		currentFireTime = 0f;
		if (Agent.speed != runSpeed)
		{
			Agent.speed = runSpeed;
			Agent.acceleration = 20f;
			Agent.Resume();
		}
		if (Anim.GetFloat("State_ID") != 2f)
		{
			float state = Mathf.MoveTowards(Anim.GetFloat("State_ID"), 2f, Time.smoothDeltaTime * speedOfChangeState);
			Anim.SetFloat("State_ID", state);
		}
		if (canFire)
		{
			canFire = false;
		}
	}

	void RunCustom()
	{
		if (Agent.speed != runSpeed)
		{
			Agent.speed = runSpeed;
			Agent.acceleration = 10f;
			Agent.Resume();
		}
		if (Anim.GetFloat("State_ID") != 2f)
		{
			float state = Mathf.MoveTowards(Anim.GetFloat("State_ID"), 2f, Time.smoothDeltaTime * speedOfChangeState);
			Anim.SetFloat("State_ID", state);
		}
		if (canFire)
		{
			canFire = false;
		}
		// Once within stopingDistanceWhileFiring of the random spot, it fires and the position
		// change ends.
		if (Agent.remainingDistance < stopingDistanceWhileFiring)
		{
			doFire();
			isChangingPos = false;
		}
	}

	void doFire()
	{
		if (Agent.speed != 0f)
		{
			Agent.speed = 0f;
			Agent.acceleration = 80f;
			Agent.velocity = Vector3.zero;
			Agent.Stop();
		}
		// FOLLOWER and CHANGE_POSITIONS ease toward State_ID 3, CROUCHER toward 4; other values
		// leave the animation as it is.
		if (AlertMotions == AlertBehaviour.CHANGE_POSITIONS || AlertMotions == AlertBehaviour.FOLLOWER)
		{
			if (Anim.GetFloat("State_ID") != 3f)
			{
				float state = Mathf.MoveTowards(Anim.GetFloat("State_ID"), 3f, Time.smoothDeltaTime * speedOfChangeState);
				Anim.SetFloat("State_ID", state);
			}
		}
		else if (AlertMotions == AlertBehaviour.CROUCHER && Anim.GetFloat("State_ID") != 4f)
		{
			float state = Mathf.MoveTowards(Anim.GetFloat("State_ID"), 4f, Time.smoothDeltaTime * speedOfChangeState);
			Anim.SetFloat("State_ID", state);
		}
		if (!canFire)
		{
			canFire = true;
		}
		CheckFiringTime();
	}

	void CheckFiringTime()
	{
		currentFireTime += Time.smoothDeltaTime;
		// At 5 seconds, after about 5 seconds of firing it sends the agent to a new random spot.
		if (currentFireTime > timeToChangePosition)
		{
			currentFireTime = 0f;
			Agent.SetDestination(GetPosition());
			isChangingPos = true;
		}
	}

	Vector3 GetPosition()
	{
		randomPosition = Random.insideUnitSphere * sphereRadius;
		randomPosition += transform.position;
		NavMeshHit navHit;
		// Snaps the random point to the NavMesh within sphereRadius using area mask 1.
		NavMesh.SamplePosition(randomPosition, out navHit, sphereRadius, 1);
		changedPos = navHit.position;
		return changedPos;
	}

	void LookAtPlayer()
	{
		Vector3 direction = PlayerTaregt.position - transform.position;
		// Flattening y keeps the turn to yaw only.
		direction.y = 0f;
		Quaternion lookRotation = Quaternion.LookRotation(direction);
		// Slerp clamps t to 1, so at 60 fps with speedOfLook 120 (t about 2) the turn finishes in
		// one frame.
		transform.rotation = Quaternion.Slerp(transform.rotation, lookRotation, Time.smoothDeltaTime * speedOfLook);
	}

	void Update()
	{
		if (Dead)
		{
			return;
		}
		// While a hit animation plays the agent is held still and nothing else runs.
		if (Anim.GetCurrentAnimatorStateInfo(0).IsName("Hit_1") || (Anim.GetCurrentAnimatorStateInfo(0).IsName("Hit_2") || Anim.GetCurrentAnimatorStateInfo(0).IsName("Hit_3") && Anim.GetCurrentAnimatorStateInfo(0).normalizedTime > 0f))
		{
			OnHit = true;
			if (Agent.speed != 0f)
			{
				Agent.velocity = Vector3.zero;
				Agent.acceleration = 80f;
				Agent.speed = 0f;
				Agent.Stop();
			}
			return;
		}
		if (OnHit)
		{
			OnHit = false;
		}
		if (canFire && !Dead && !OnHit)
		{
			fireTimer += Time.deltaTime;
			// The direction is taken from the muzzle, but the ray starts at RaycastPoint and
			// reaches 200 units.
			Vector3 fireDirection = PlayerTaregt.position - Muzzle.transform.position;
			if (fireTimer >= fireRate)
			{
				fireTimer = 0f;
				Muzzle.SetActive(true);
				if (Physics.Raycast(RaycastPoint.transform.position, fireDirection, out Hit, 200f))
				{
					Debug.DrawRay(Muzzle.transform.position, fireDirection * 200f, Color.blue, 5f);
					if (Hit.collider.tag == "Player" || Hit.collider.tag == "Car")
					{
						// The first hit on a Player or Car caches its FPSPlayer; every hit on one
						// that has an FPSPlayer deals damage.
						if (damagePlayerRef == null)
						{
							damagePlayerRef = Hit.transform.GetComponent<FPSPlayer>();
						}
						if (damagePlayerRef)
						{
							damagePlayerRef.ApplyDamage(damageTopPlayer, null, false);
						}
					}
					else if (AlertMotions != AlertBehaviour.FOLLOWER)
					{
						AlertMotions = AlertBehaviour.FOLLOWER;
					}
				}
				if (AudioManager)
				{
					AudioManager.PlayOneShot(FireSound);
				}
			}
			else if (Muzzle.activeSelf)
			{
				Muzzle.SetActive(false);
			}
		}
		if (BasicBehavior == Movement.WALKER)
		{
			// moveTime stays at zero while heading to the current waypoint, so the idle wait
			// starts on arrival.
			if (Agent.destination == CurrentWaypoints[nextPoint] && Agent.remainingDistance > 0.2f)
			{
				moveTime = 0f;
			}
			if (Alerted)
			{
				if (PlayerTaregt == null)
				{
					// Needs an object tagged Player in the scene.
					PlayerTaregt = GameObject.FindGameObjectWithTag("Player").transform;
				}
				if (AlertMotions == AlertBehaviour.FOLLOWER)
				{
					if (PlayerTaregt && !isChangingPos)
					{
						Agent.SetDestination(PlayerTaregt.position);
					}
					// While no path length is known, the straight-line distance to the current
					// goal stands in for it.
					if (Agent.pathPending || Agent.remainingDistance == float.PositiveInfinity)
					{
						if (isChangingPos)
						{
							dist = Vector3.Distance(transform.position, changedPos);
						}
						else
						{
							dist = Vector3.Distance(transform.position, PlayerTaregt.position);
						}
					}
					else
					{
						dist = Agent.remainingDistance;
					}
					if (dist < FireDistance)
					{
						if (!isChangingPos)
						{
							doFire();
							LookAtPlayer();
						}
						else
						{
							RunCustom();
						}
					}
					else
					{
						doRun();
					}
				}
				else if (Agent.remainingDistance > 0.2f)
				{
					doRun();
				}
				else
				{
					doFire();
					LookAtPlayer();
					moveTime += Time.smoothDeltaTime;
					if (moveTime >= StayTime)
					{
						moveTime = 0f;
						StartCoroutine(getNextPoint());
					}
				}
			}
			else if (Agent.remainingDistance > 0.2f)
			{
				doWalkNormal();
			}
			else
			{
				doIdle();
				moveTime += Time.smoothDeltaTime;
				if (moveTime >= StayTime)
				{
					moveTime = 0f;
					StartCoroutine(getNextPoint());
				}
			}
		}
		else if (AlertMotions == AlertBehaviour.FOLLOWER)
		{
			if (Alerted)
			{
				if (PlayerTaregt == null)
				{
					PlayerTaregt = GameObject.FindGameObjectWithTag("Player").transform;
				}
				else
				{
					// Only asks for a new path when the target has moved.
					if (PlayerTaregt && Agent.destination != PlayerTaregt.position)
					{
						Agent.SetDestination(PlayerTaregt.position);
					}
					if (Agent.remainingDistance < FireDistance)
					{
						doFire();
						// Holds the firing timer at zero, so a non-walker keeps firing from where it
						// stands and CheckFiringTime never sends it to a new spot.
						currentFireTime = 0f;
						LookAtPlayer();
					}
					else
					{
						doRun();
					}
				}
			}
			else
			{
				doIdle();
			}
		}
	}

	/// <summary>
	/// Slow cars (speed below 30) deal 50 damage; faster cars deal all the health that is left.
	/// </summary>
	void OnCollisionEnter(Collision col)
	{
		if (col.collider.gameObject.CompareTag("Car"))
		{
			if (col.gameObject.GetComponent<RCC_CarControllerV3>().speed < 30f)
			{
				getDamage(50f, col.transform, false);
			}
			else
			{
				getDamage(TotalHelath, col.transform, false);
			}
		}
	}

	/// <summary>
	/// Disables this component so Update stops; getDamage calls it once health is gone.
	/// </summary>
	void Die(bool isExplosion)
	{
		hang.isDie = true;
		Detector.SetActive(false);
		circle.SetActive(false);
		GetComponent<Collider>().enabled = false;
		LevelHandler levelHandler = FindObjectOfType<LevelHandler>();
		levelHandler.UpdateEnemyKillCount();
		// Plays Death before disabling the component, which stops Update.
		Anim.StopPlayback();
		Anim.Play("Death");
		enabled = false;
		if (DeadSound)
		{
			PlayAudioAtPos.PlayClipAt(DeadSound, transform.position, 1f, 1f, 1f, 1f, 500f);
		}
		// The ragdoll swap and the object's destruction happen only when deadReplacement is set.
		if (deadReplacement)
		{
			// Arrows stuck in the body are detached and made physical, so they fall instead of
			// being destroyed with it.
			ArrowObject[] arrows = gameObject.GetComponentsInChildren<ArrowObject>(true);
			foreach (ArrowObject arrow in arrows)
			{
				arrow.transform.parent = null;
				arrow.myRigidbody.isKinematic = false;
				arrow.myBoxCol.isTrigger = false;
				arrow.gameObject.tag = "Usable";
				arrow.falling = true;
			}
			GameObject ragdoll = Instantiate(deadReplacement, transform.position, transform.rotation);
			if (RandomTextures && Textures.Length > 0)
			{
				ragdoll.GetComponent<RagdolSettings>().bodyMesh.material.mainTexture = Textures[selectedTexture];
			}
			dead = ragdoll.transform;
			if (dead)
			{
				RemoveBodyComponent = dead.GetComponent<RemoveBody>();
			}
			// Posing the ragdoll like the live skeleton makes the swap seamless.
			CopyTransformsRecurse(transform, dead);
			if (RemoveBodyComponent)
			{
				if (removeBody)
				{
					RemoveBodyComponent.enabled = true;
					RemoveBodyComponent.bodyStayTime = destroyTime;
				}
				else
				{
					RemoveBodyComponent.enabled = false;
				}
			}
			// With notParent, the parent object is destroyed as well as this one.
			if (notParent)
			{
				Destroy(transform.parent.gameObject);
			}
			else
			{
				Destroy(gameObject);
			}
		}
	}

	/// <summary>
	/// Matches dst's children to src's by name, one level per call; children with no match keep the
	/// prefab pose.
	/// </summary>
	static void CopyTransformsRecurse(Transform src, Transform dst)
	{
		dst.position = src.position;
		dst.rotation = src.rotation;
		foreach (Transform child in dst)
		{
			Transform curSrc = src.Find(child.name);
			if (curSrc)
			{
				CopyTransformsRecurse(curSrc, child);
			}
		}
	}
}
