/*
 * Flies a projectile toward a target each frame. On arrival it spawns an impact effect, adds
 * feedAmount to the target's Creep health and removes itself. Seek must set the target first.
 */
using UnityEngine;

public class Food : MonoBehaviour
{
    public float speed = 70f;
    public int feedAmount = 50;

    private Transform _target;
    
    public GameObject impactEffect;
    // Update is called once per frame
    void Update()
    {
        // A target that was destroyed reads as null here, so the food removes itself instead of
        // flying on.
        if (_target == null)
        {
            Destroy(gameObject);
            return;
        }

        Vector3 dir = _target.position - transform.position;
        float distanceThisFrame = speed * Time.deltaTime;

        // If this frame's step would reach or pass the target, it counts as a hit, so the food
        // never overshoots.
        if (dir.magnitude <= distanceThisFrame)
        {
            HitTarget();
            return;
        }
        
        transform.Translate(dir.normalized * distanceThisFrame, Space.World);
        
        //food looking at target
        transform.LookAt(_target);
    }

    public void Seek(Transform target)
    {
        _target = target;
    }

    private void HitTarget()
    {
        var effect = Instantiate(impactEffect, transform.position, transform.rotation);
        Destroy(effect, 3f);
        
        Feed(_target);
        
        Destroy(gameObject);
    }

    private void Feed(Transform creep)
    {
        Creep c = creep.GetComponent<Creep>();
        if (c != null)
        {
            c.Feed(feedAmount);
        }
    }

    private void OnDrawGizmosSelected()
    {
        Gizmos.color = Color.red;
    }
}
