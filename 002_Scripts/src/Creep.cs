/*
 * Moves a creep along a list of world points while it starves over time. Food restores its health,
 * and Run makes it faster for a while. Reaching the last point calls SpawnSystem.CreepSurvived,
 * which adds money, and health reaching zero calls SpawnSystem.CreepDied, which costs a life.
 * SetPath must be called before the creep moves, since Update does nothing while the path is null.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

[SelectionBase]
public class Creep : MonoBehaviour
{
    public float startSpeed = 2f;
    public float startHealth = 100f;
    public float turnSpeed = 1f;
    public int moneyWorth = 50;
    public float starveRate = 1f;
    public float timeRunning = 2f;

    private List<Vector3> _path;
    private Vector3 _target;
    private int _pathIndex;

    private float _speed;
    private float _health;
    
    public GameObject deathEffect;

    [Header("Unity Stuff")] 
    public Image healthBar;

    private bool _isDead;

    // Animation
    private Animator _animator;

    /// <summary>
    /// Counts down only while running; at zero the speed returns to startSpeed and the countdown
    /// refills to timeRunning.
    /// </summary>
    private float _runCountdown;
    private bool _isRunning;

    // Start is called before the first frame update
    void Start()
    {
        _speed = startSpeed;
        _health = startHealth;

        _animator = GetComponent<Animator>();
        _runCountdown = timeRunning;
        
        if (_path != null && _path.Count > 0)
        {
            //rotate to looking at the start of the path
            transform.LookAt(_path[1]);
        }
    }

    // Update is called once per frame
    void Update()
    {
        if (_path == null)
        {
            return;
        }
        
        _target = _path[_pathIndex];

        Vector3 dir = _target - transform.position;
        transform.Translate(dir.normalized * _speed * Time.deltaTime, Space.World);

        //rotate in the correct direction
        if (dir != Vector3.zero)
        {
            Quaternion lookRotation = Quaternion.LookRotation(dir);
            transform.rotation = Quaternion.Slerp(transform.rotation, lookRotation, turnSpeed * Time.deltaTime);
        }

        // Within 0.2 units of the current point the creep aims at the next one, or finishes if it
        // was the last; a 5-point path finishes at index 4.
        if (Vector3.Distance(transform.position, _target) <= 0.2f)
        {
            if (_pathIndex >= _path.Count - 1)
            {
                Finish();
                return;
            }
            
            _pathIndex++;
        }

        if (_health <= 0 && !_isDead)
        {
            Die();
        }
        else
        {
            // Health drops by starveRate per second, so with 100 health and a rate of 1 an unfed
            // creep dies after about 100 seconds.
            _health -= Time.deltaTime * starveRate;
            UpdateHealthBar();
        }

        //run
        if (_isRunning)
        {
            _runCountdown -= Time.deltaTime;
        }
        if (_runCountdown <= 0)
        {
            _isRunning = false;
            _speed = startSpeed;
            _runCountdown = timeRunning;
        }
    }

    public void Finish()
    {
        //Player stats stuff
        Destroy(gameObject);
        // Destroy takes effect after the current frame, so this call still runs.
        SpawnSystem.CreepSurvived(moneyWorth);
    }

    public void Feed(float amount)
    {
        _health += amount;

        // Health is capped at startHealth: 80 plus a feed of 50 gives 100, not 130.
        if (_health > startHealth)
        {
            _health = startHealth;
        }
    }

    public void Run(float percent)
    {
        //increase on more than 1 effect applied
        if (_isRunning)
        {
            // A repeat effect while already running adds half of timeRunning to the time left, so
            // 2 seconds adds one more second.
            _runCountdown += timeRunning / 2;
        }
        
        // The speed is set from startSpeed, not stacked: percent 0.5 with startSpeed 2 gives 3,
        // however often it is applied.
        _speed = startSpeed * (1 + percent);
        _isRunning = true;

        //animation
        _animator.SetBool("IsRunning", true);
    }

    public void SetPath(List<Vector3> path)
    {
        _path = path;
    }

    private void UpdateHealthBar()
    {
        healthBar.fillAmount = _health / startHealth;
    }

    private void Die()
    {
        _isDead = true;
        
        var effect = Instantiate(deathEffect, transform.position, Quaternion.identity);
        Destroy(effect, 5f);
        
        //player stats stuff
        SpawnSystem.CreepDied();
        Destroy(gameObject);
    }
}
