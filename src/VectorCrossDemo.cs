using UnityEngine;

public class VectorCrossDemo : MonoBehaviour
{
    private GameObject wheelObj;
    private Vector3 wheelPos = Vector3.zero;
    private Vector3 oldVec = Vector3.zero;
    private Vector3 currVec = Vector3.zero;

    // Start is called before the first frame update
    void Start()
    {
        wheelObj = GameObject.Find("Wheel");

        if (null != wheelObj)
        {
            wheelPos = wheelObj.transform.position;
        }
    }

    // Update is called once per frame
    void Update()
    {
        if (Input.GetMouseButtonDown(0))
        {
            oldVec = Vector3.zero;
        }
        if (Input.GetMouseButton(0))
        {
            //鼠标点击检测
            Ray ray = Camera.main.ScreenPointToRay(Input.mousePosition);
            RaycastHit hit;
            if (Physics.Raycast(ray, out hit))
            {
                if (hit.transform.name.Equals("Wheel"))
                {
                    RotateWheel(hit.point);
                }
            }
        }
    }

    private void RotateWheel(Vector3 pos)
    {
        // Offsets are taken from the wheel position cached in Start, which stays zero if no
        // "Wheel" object was found.
        currVec = pos - wheelPos;
        // The sign of the cross product's z picks the turn direction. On the first frame of each
        // drag oldVec is zero, so both cross and angle are zero and nothing turns.
        Vector3 cross = Vector3.Cross(currVec, oldVec);
        // Vector2.Angle drops z, so only the screen-plane part of each offset counts.
        float angles = Vector2.Angle(currVec, oldVec);
        if (cross.z > 0)
        {
            Debug.Log("11111111111");
            wheelObj.transform.rotation *= Quaternion.Euler(0, 0, -angles);
        }
        else if(cross.z < 0)
        {
            Debug.Log("22222222222");
            wheelObj.transform.rotation *= Quaternion.Euler(0, 0, angles);
        }

        // This must run after the rotation so the next frame measures from this hit.
        oldVec = currVec;
    }
}
