using UnityEngine;

/// <summary>
/// Keeps the world scale its object had when it started, whatever its parents' scale does.
/// </summary>
public class ScaleFixed : MonoBehaviour
{
    private Vector3 worldScale;

    private void Start()
    {
        worldScale = transform.lossyScale;
    }

    private void LateUpdate()
    {
        Transform parent = transform.parent;
        if (parent == null)
        {
            transform.localScale = worldScale;
            return;
        }
        Vector3 p = parent.lossyScale;
        transform.localScale = new Vector3(worldScale.x / p.x, worldScale.y / p.y, worldScale.z / p.z);
    }
}
