/*
 * A tower that every half second picks the nearest tagged creep within range, turns toward it
 * about the vertical axis and, fireRate times per second, throws a homing food prefab, or sprays
 * water or barks to affect every creep within 90% of its range. Two clicks within doubleClickReset
 * seconds sell it through the TowerBase given by SetTowerBase, which must be set before a second
 * click.
 */
using UnityEngine;

[SelectionBase]
public class Tower : MonoBehaviour
{
    [Header("General")]
    public float range = 15f;
    public float turnSpeed = 10f;
    public float fireRate = 1f;
    public float doubleClickReset = 1f;
    
    public int healthBoost = 10;
    public float speedBoostAmountWater = .3f;
    public float speedBoostAmountBark = .5f;

    [Header("Unity Setup Fields")]
    public string creepTag = "Creep";

    private Transform target;
    private Creep _targetCreep;

    private TowerBase _towerBase;

    private int _clickedTimes;
    
    private float _fireCountdown = 0f;
    private float _clickCountdown;

    [Header("Use Food (default)")]
    public GameObject foodPrefab;

    [Header("Use Water")]
    public bool useWater = false;
    public GameObject waterSprayEffect;
    
    [Header("Bark")] 
    public bool bark;
    public GameObject barkEffect;
    
    public Transform feedPoint;

    private Animator _animator;

	// Use this for initialization
	void Start ()
	{
	    // Targeting runs every 0.5 s from start rather than every frame.
	    InvokeRepeating(nameof(UpdateTarget), 0f, 0.5f);
	    _animator = GetComponent<Animator>();
	    _clickedTimes = 0;
	}
	
	// Update is called once per frame
	void Update () {
	    // The countdown starts at 0, so the first frame arms it; it only runs after a click, and
	    // on reaching 0 the click count resets. With doubleClickReset 1, a second click more than
	    // 1 s later counts as a first.
	    if (_clickCountdown <= 0f)
	    {
	        _clickCountdown = doubleClickReset;
	        _clickedTimes = 0;
	    }

	    if (_clickedTimes > 0)
	    {
	        _clickCountdown -= Time.deltaTime;
	    }

	    // With no creep in range the tower idles: the feeding animation stops, and the fire
	    // countdown is left untouched until a target appears.
	    if (target == null)
	    {
	        _animator.SetBool("IsFeeding", false);
	        return;
	    }

	    LockOnTarget();
        _animator.SetBool("IsFeeding", true);

	    // Example: fireRate 2 gives 0.5 s between shots.
	    if (_fireCountdown <= 0f)
	    {
	        // Water takes precedence when both water and bark are set.
	        if (!useWater && !bark)
	        {
	            ThrowFood();
	        }
	        else if(useWater)
	        {
	            SprayWater();
	        }
	        else if (bark)
            {
                Bark();
            }

	        _fireCountdown = 1f/fireRate;
	    }

	    _fireCountdown -= Time.deltaTime;
	}

	void UpdateTarget()
	{
	    GameObject[] creeps = GameObject.FindGameObjectsWithTag(creepTag);
	    var shortestDistance = Mathf.Infinity;
	    GameObject closestCreep = null;
	    foreach (var creep in creeps)
	    {
	        float distance = Vector3.Distance(transform.position, creep.transform.position);
	        if (distance < shortestDistance)
	        {
	            shortestDistance = distance;
	            closestCreep = creep;
	        }
	    }

	    // The nearest creep is found first and then checked against range, so a nearer creep out
	    // of range means no target even if none is closer; _targetCreep keeps its last value when
	    // the target is cleared.
	    if (closestCreep != null && shortestDistance <= range)
	    {
	        target = closestCreep.transform;
	        _targetCreep = closestCreep.GetComponent<Creep>();
	    }
	    else
	    {
	        target = null;
	    }
	}

	void LockOnTarget()
	{
        Quaternion lookRotation = Quaternion.LookRotation(target.position - transform.position);
        // Lerp eases toward the target each frame; keeping only the Y angle holds the tower
        // upright.
        Vector3 rotation = Quaternion.Lerp(transform.rotation, lookRotation, Time.deltaTime * turnSpeed).eulerAngles;
	    transform.rotation = Quaternion.Euler(0f, rotation.y, 0f);
	}

    void ThrowFood()
    {
        GameObject foodGameObject = Instantiate(foodPrefab, feedPoint.position, feedPoint.rotation);
        Food food = foodGameObject.GetComponent<Food>();

        // A food prefab without a Food component is still spawned but never aimed.
        if (food != null)
        {
            food.Seek(target);
        }
    }

    void SprayWater()
    {
        // The spray effect removes itself after 3 s.
        Destroy(Instantiate(waterSprayEffect, feedPoint.transform.position, transform.rotation), 3f);
        // Hits creeps within 90% of range, so one near the edge can be targeted yet missed; each
        // hit creep gets healthBoost through Feed and the water speed through Run.
        var colliders = Physics.OverlapSphere(transform.position, range * .9f);
        foreach (var creep in colliders)
        {
            if (creep.tag == creepTag)
            {
                var creepScript = creep.transform.GetComponent<Creep>();
                if (creepScript != null)
                {
                    creepScript.Feed(healthBoost);
                    creepScript.Run(speedBoostAmountWater);
                }
            }
        }
    }

    void Bark()
    {
	    Destroy(Instantiate(barkEffect, feedPoint.transform.position, transform.rotation), 3f);
        var colliders = Physics.OverlapSphere(this.transform.position, range * .9f);
        foreach (var creep in colliders)
        {
            if (creep.tag == creepTag)
            {
                var creepScript = creep.transform.GetComponent<Creep>();
                if (creepScript != null)
                {
                    // Bark only changes speed; it gives no health.
                    creepScript.Run(speedBoostAmountBark);
                }
            }
        }
    }

    public void SetTowerBase(TowerBase towerBase)
    {
	    _towerBase = towerBase;
	}

    void OnDrawGizmosSelected()
    {
        Gizmos.color = Color.grey;
        Gizmos.DrawWireSphere(transform.position, range);
    }

    void OnMouseDown()
    {
        // The second click within the window sells the tower.
        _clickedTimes += 1;
        if (_clickedTimes == 2)
        {
            _clickedTimes = 0;
            _towerBase.SellTower();
        }
    }
}
