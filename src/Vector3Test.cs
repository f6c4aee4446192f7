/*
 * Moves this object along an arc from sunrise to sunset over journeyTime seconds, and draws debug
 * lines of the geometry each frame. Start records when the journey begins. Update builds a pivot
 * near the two points' midpoint, slerps their offsets from that pivot, then adds the pivot back.
 */
using UnityEngine;

public class Vector3Test : MonoBehaviour
{
    public Transform sunrise;
    public Transform sunset;

    private float startTime;

    public float journeyTime = 1.0f;

    // Start is called before the first frame update
    void Start()
    {
        startTime = Time.time;
    }

    // Update is called once per frame
    public Vector3 centerPoint = new Vector3(0, 5, 0);
    void Update()
    {
        Vector3 center = (sunrise.position + sunset.position) * .5f;
        Debug.DrawLine(Vector3.zero,sunrise.position,Color.yellow);
        Debug.DrawLine(Vector3.zero, sunset.position, Color.yellow);
        Debug.DrawLine(sunrise.position, sunset.position, Color.yellow);
        Debug.DrawLine(Vector3.zero, center, Color.red);

        Vector3 ProJVec = Vector3.Project(center, sunrise.position - sunset.position);
        Debug.DrawLine(Vector3.zero, ProJVec, Color.red);
        center = Vector3.MoveTowards(center, ProJVec, 1);
        var Rvec = sunrise.position - center;
        var Svec = sunset.position - center;
        //move object
        transform.position = Vector3.Slerp(Rvec, Svec, (Time.time - startTime) / journeyTime);
        transform.position += center;
    }
}
