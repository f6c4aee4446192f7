/*
 * Logs matrices to the console when keys are pressed: Space logs this object's local-to-world
 * matrix, A its inverse world-to-local matrix, and S the main camera's projection matrix.
 */
using UnityEngine;

public class TransformTest : MonoBehaviour
{
    public Transform child;
    public TransformTest()
    {
    }

    void Start()
    {

    }

    void Update()
    {
        if (Input.GetKeyDown(KeyCode.Space))
        {
            Debug.Log(transform.localToWorldMatrix);
        }

        if (Input.GetKeyDown(KeyCode.A))
        {
            Debug.Log(transform.worldToLocalMatrix);
        }

        if (Input.GetKeyDown(KeyCode.S))
        {
            Debug.Log(Camera.main.projectionMatrix);
        }
    }
}
