using UnityEngine;

/// <summary>
/// Turns this object to face the same way as the scene camera each frame, so it reads flat to the
/// viewer.
/// </summary>
public class AlignToCamera : MonoBehaviour
{
    private Camera _camera;
    // Start is called before the first frame update
    void Start()
    {
        _camera = FindObjectOfType<Camera>();
    }

    // Update is called once per frame
    void LateUpdate()
    {
        // Runs in LateUpdate so it follows any camera move made in Update this frame.
        transform.rotation = _camera.transform.rotation;
    }
}
