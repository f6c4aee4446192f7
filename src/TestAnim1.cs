/*
 * Plays a lift-then-walk scene for a character. Start resets the character's local position and
 * rotation, locates ContainerAll and its Animator, sets Lift and takes a shoe angle from the d5
 * model's mesh name. Update runs each frame: while the container is in Container.Lift, past 80% it
 * enables the camera animator, and at 100% it shows the Button, sets LifePose and sends
 * AnimationEvent. The character's walk states advance only when count, raised by CountTimes alone,
 * passes 8 and then 16, and the end state stops the lift and calls AnimationController.ac.EndAnim.
 */
using UnityEngine;
public class TestAnim1 : MonoBehaviour
{
    private Animator animator;

    private AnimatorStateInfo stateInfo;
    private GameObject _Camera;
    private float _cameraZ;

    private Transform humanBody, ContainerAll;
    private Animator ContainerAnim, CameraAnimator;
    public int angle;

    /// <summary>
    /// Gates the walk: Lwalk1 waits until count is 8, and Lfwalk1 waits until it is 16.
    /// </summary>
    int count = 0;
    private float _speed = 35.0f;
    // Use this for initialization
    void Start()
    {
        this.gameObject.transform.localPosition = new Vector3(0, 0, 0);
        this.gameObject.transform.localEulerAngles = new Vector3(0, 0, 0);
        ContainerAll = GameObject.Find("ContainerAll").transform;
        humanBody = ContainerAll.Find("human/humanObject");
        ContainerAnim = ContainerAll.GetComponent<Animator>();
        PlayLift();

        // When this name is null or empty, no d5 model exists and angle is left unchanged.
        string d = AvatarSys.instance.GetSameLayerModelName("d5");
        if (!string.IsNullOrEmpty(d))
        {
            Transform t = this.transform.Find(d);
            string tempSharedMesh = t.GetComponent<SkinnedMeshRenderer>().sharedMesh.name;
            // Splitting a mesh name like a_b_45 on underscores gives angle 45; a name with under
            // three fields, or a non-numeric third field, throws.
            angle = int.Parse(tempSharedMesh.Split('_')[2]);
            AssetBundleController.assetController.AdjustShoesHight(d, false);
        }
        ContainerAnim.SetBool("Lift", true);
    }

    // Update is called once per frame
    void Update()
    {
        if (ContainerAnim)
        {
            // Looked up and set up on every frame; the animator block below is skipped until this
            // assignment has happened.
            animator = this.GetComponent<Animator>();
            animator.enabled = true;
            animator.SetLayerWeight(1, 1);
            animator.SetInteger("shoeAngle", angle);
            if (ContainerAnim.GetCurrentAnimatorStateInfo(0).IsName("Container.Lift"))
            {
                if (ContainerAnim.GetCurrentAnimatorStateInfo(0).normalizedTime > 0.8f)
                {
                    CameraAnimator = ContainerAll.Find("GameObject/Tjingtou_721_407").GetComponent<Animator>();
                    CameraAnimator.enabled = true;
                    // From normalizedTime 1 on, the Button, LifePose and SendMessage repeat on
                    // each frame the Lift state lasts.
                    if (ContainerAnim.GetCurrentAnimatorStateInfo(0).normalizedTime >= 1.0f)
                    {
                        GameObject.Find("Canvas").transform.Find("Button").gameObject.SetActive(true);
                        animator.SetBool("LifePose", true);
                        SendMessage("AnimationEvent", "1,4");
                    }
                }
            }
        }

        if (animator)
        {
            stateInfo = animator.GetCurrentAnimatorStateInfo(0);
            // Any early return here also skips the AdditionalBone call at the end.
            if (stateInfo.IsName("Base Layer.Lwalk1"))
            {
                if (count >= 8)
                {
                    animator.SetBool("walk_zouting", true);
                }
                else
                {
                    return;
                }
            }
            //human zhuan180
            if (stateInfo.IsName("Base Layer.Lzhuan180") && stateInfo.normalizedTime >= 0.98f)
            {

                this.gameObject.SetActive(false);
                this.gameObject.transform.localEulerAngles = new Vector3(0, 180, 0);
                this.gameObject.SetActive(true);
                // Crossfades into Lfwalk1 over 0.2 s on layer 0, starting at normalized time 0,
                // now facing the reverse direction.
                animator.CrossFade("Lfwalk1", 0.2f, 0, 0f);
            }
            //human zhuan90
            if (stateInfo.IsName("Base Layer.Lfwalk1"))
            {
                if (count >= 16)
                {
                    animator.SetBool("walk_zhuan90", true);
                }
                else
                {
                    return;
                }
            }
            // Stays true, and so repeats, while the end state remains past normalized time 1.
            if (stateInfo.IsName("Base Layer.end") && stateInfo.normalizedTime >= 1.0f)//stand
            {
                StopLift();
                AnimationController.ac.EndAnim();
            }
            AnimationController.ac.AdditionalBone(false);
        }
    }
    /// <summary>
    /// 起吊
    /// </summary>
    void PlayLift()
    {
        ContainerAnim.SetBool("Lift", true);

    }
    /// <summary>
    /// 停止起吊
    /// </summary>
    void StopLift()
    {
        ContainerAnim.SetBool("Lift", false);
    }
    /// <summary>
    /// 动画累计
    /// </summary>
    void CountTimes()
    {
        count++;
    }


    /// <summary>
    /// The empty target of SendMessage("AnimationEvent") in Update.
    /// </summary>
    void AnimationEvent(string value)
    {

    }
    void WalkEvent(string value)
    {
    }
}
