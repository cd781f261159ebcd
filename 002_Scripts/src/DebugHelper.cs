using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Shows the distance between two assigned transforms in the inspector while playing.
/// </summary>
public class DebugHelper : MonoBehaviour
{
    public Transform Node1;
    public Transform Node2;
    public float Distance;
    // Start is called before the first frame update
    void Start()
    {
    }

    // Update is called once per frame
    void Update()
    {
        if (Node1 != null && Node2 != null)
        {
            Distance = Vector3.Distance(Node1.position, Node2.position);
        }
    }
}
