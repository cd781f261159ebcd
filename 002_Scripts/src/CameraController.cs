using UnityEngine;

public class CameraController : MonoBehaviour
{
    public float OffsetY = 10.5f;
    public float OffsetZ = -6.5f;
    
    private MapGenerator _mapGenerator;
    private Camera _camera;
    // Start is called before the first frame update
    void Start()
    {
        _mapGenerator = FindObjectOfType<MapGenerator>();
        _camera = GetComponent<Camera>();
        PositionCamera();
    }

    // Update is called once per frame
    void Update()
    {
    }

    /// <summary>
    /// Scales the camera offset with map height: a map 20 tall gives y = 21 and z = -13 with the
    /// default offsets.
    /// </summary>
    public void PositionCamera()
    {
        float size = _mapGenerator.mapSize.y;
        _camera.transform.position = new Vector3(0, size / 10 * OffsetY, size / 10 * OffsetZ);
    }
}
