/*
 * Walks an object forward from its start position, jumping back and picking a new speed every
 * resetTime seconds, and turns on the running animation when isRunning is set.
 */
using UnityEngine;

public class SheepWalkMainMenu : MonoBehaviour
{
    public bool isRunning;
    public float resetTime = 5f;
    public float startSpeed = 0.8f;

    private Vector3 _startPosition;
    private float _countdown;
    // Animation
    private Animator _animator;
    private float _speed;
    // Start is called before the first frame update
    void Start()
    {
        _animator = GetComponent<Animator>();
        _startPosition = transform.position;
        SetSpeed();

        if (isRunning)
        {
            _animator.SetBool("IsRunning", true);
        }
    }

    // Update is called once per frame
    void Update()
    {
        // The countdown starts at 0, so the first frame already resets the position and picks a
        // speed.
        if (_countdown <= 0f)
        {
            _countdown = resetTime;
            transform.position = _startPosition;
            SetSpeed();
        }

        Vector3 dir = transform.forward;
        transform.Translate(dir.normalized * _speed * Time.deltaTime, Space.World);
        _countdown -= Time.deltaTime;
    }

    private void SetSpeed()
    {
        _speed = startSpeed;
        // Random.Range with floats includes both ends, so a startSpeed of 0.8 gives a speed from
        // 0.5 to 1.1.
        _speed += Random.Range(-0.3f, 0.3f);
    }
}
