/*
 * Plays a fixed runway sequence for a model whose height and heel pose depend on a child named
 * Shoe. InitTransform reads the shoe's material name and takes its third underscore field as an
 * angle and its fourth as extra height, then lifts the model by both. Update passes that angle to
 * the Animator every frame. As turn states finish, it writes the new rotation into the transform
 * and cross-fades to the next clip. The count field, raised one per call only by CountTimes,
 * controls progress: Update returns early in Lwalk1 until count reaches 9, and in Lfwalk1 until it
 * reaches 17.
 */
using UnityEngine;

public class AnimatorTtaiOneZ : MonoBehaviour
{

    private Animator myAnim;
    private AnimatorStateInfo stateInfo;
    private Transform _mainCamera;
    private float _cameraZ;
    private int _cameraMoveSpeed = 25;
    Vector3 focus = Vector3.up;
    int count = 0;
    float angle = 0;

    void Start()
    {
        myAnim = GetComponent<Animator>();
        InitTransform();
    }
    void InitTransform()
    {
        if (transform.Find("Shoe") != null)
        {
            Transform shoe = this.transform.Find("Shoe");
            string n = shoe.GetComponent<SkinnedMeshRenderer>().material.name;
            // The name needs at least four underscore fields, and a field that is not a number
            // makes float.Parse throw. For example, angle 30 and height field 2 give sin(30°) * 10
            // + 2 = 7.
            angle = float.Parse(n.Split('_')[2]);
            float a = Mathf.Sin(angle * Mathf.Deg2Rad);
            float height = a * 10 + float.Parse(n.Split('_')[3].Replace("(Instance)", string.Empty).Trim());
            // The height is converted from the parsed units at 0.01, e.g. a height of 5 lifts the
            // model 0.05.
            this.transform.localPosition = new Vector3(-2.7f, height * 0.01f, 0);
        }
        else
        {
            this.transform.localPosition = new Vector3(-2.7f, 0, 0);
        }

        this.transform.localEulerAngles = new Vector3(0, 90, 0);

    }

    // Update is called once per frame
    void Update()
    {
        if (myAnim)
        {
            stateInfo = myAnim.GetCurrentAnimatorStateInfo(0);

            // Layer 1 is forced to full weight every frame, and the angle is truncated toward
            // zero: 12.7 becomes 12.
            myAnim.SetLayerWeight(1, 1.0f);
            myAnim.SetInteger("shoeAngle", (int)angle);
            if (stateInfo.IsName("Base Layer.Lzhuan_90"))
            {
            }
            if (stateInfo.IsName("Base Layer.Lzhuan_90") && stateInfo.normalizedTime >= 1.0f)
            {
                this.gameObject.SetActive(false);
                this.gameObject.transform.localEulerAngles = new Vector3(0, 0, 0);
                this.gameObject.SetActive(true);
                myAnim.SetLayerWeight(1, 1.0f);
                myAnim.CrossFade("Lwalk1", 0.2f, 0, 1.0f);
            }

            if (stateInfo.IsName("Base Layer.Lwalk1"))
            {
                // walk_zouting is set only once count reaches 9; until then the rest of this
                // frame's checks are skipped.
                if (count >= 9)
                {
                    myAnim.SetBool("walk_zouting", true);
                }
                else {
                    return;
                }

            }
            if (stateInfo.IsName("Base Layer.Lzhuan180"))
            {
            }

            if (stateInfo.IsName("Base Layer.Lfwalk1"))
            {
                if (count >= 17)
                {//17是最后一次转弯
                    myAnim.SetBool("walk_zhuan90", true);
                }
                else {
                    return;
                }

            }
            if (stateInfo.IsName("Base Layer.Lfzhuan90") && stateInfo.normalizedTime >= 1.0f)
            {
                this.gameObject.SetActive(false);
                this.gameObject.transform.localEulerAngles = new Vector3(0, 90, 0);
                this.gameObject.SetActive(true);
                myAnim.SetLayerWeight(1, 1);
                myAnim.CrossFade("end", 0.2f, 0, 1.0f);
            }
        }
    }


    /// <summary>
    /// 记录动画动作帧
    /// </summary>
    void CountTimes()
    {
        count += 1;

    }
}
