/*
 * Each new single-finger touch advances an Animator integer through 1 to 4, and the value keeps
 * being sent every frame until the current base-layer state has played once through.
 */
using UnityEngine;

public class StandbyPose : MonoBehaviour
{
    private Animator animator;
    private AnimatorStateInfo stateInfo;
    private bool isplay;
    private int daijiPlay = 1;

    // Use this for initialization
    void Start()
    {
        this.animator = GetComponent<Animator>();
    }

    // Update is called once per frame
    void Update()
    {
        if (Input.touchCount == 1)
        {
            if (Input.GetTouch(0).phase == TouchPhase.Began)
            {
                //standby
                if (daijiPlay >= 4){
                    // Wrapping here means 4 becomes 0 then 1 below, so taps from the start value
                    // give 2, 3, 4, 1.
                    daijiPlay = 0;
                }
                daijiPlay++;
                isplay = true;
            }
        }

        if (isplay && animator){
            stateInfo = animator.GetCurrentAnimatorStateInfo(0);
            animator.SetInteger("daijiPlay", daijiPlay);
            // End animation and close 'isplay' flag.
            if (stateInfo.normalizedTime >= 1.0f){
                isplay = false;
            }else{
                isplay = true;
            }
        }
    }
}
