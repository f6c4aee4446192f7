using System;
using System.Threading.Tasks;
using UnityEngine;

/// <summary>
/// Drives the body's Animator: animations, static poses, Animator parameters for garments and
/// scenes, and the foot corrections for worn shoes.
/// </summary>
public class AnimationController : MonoBehaviour {
    public static AnimationController ac;

    private Animator animator;
    private StaticPoseShow poseShow;
    private AnimationScense scense = AnimationScense.None;

    void Awake () {
        ac = this;
    }

    void Start () {
        FindHuman ();
    }

    /// <summary>
    /// Calls can come before Start (AvatarSys.Start awaits the first pose, and messages can come
    /// before the first frame), so the body is also looked up on first use.
    /// </summary>
    private void FindHuman () {
        if (poseShow != null) {
            return;
        }
        GameObject human = GameObject.Find ("ContainerAll/human/humanObject");
        animator = human.GetComponent<Animator> ();
        poseShow = human.AddComponent<StaticPoseShow> ();
    }

    private Animator Anim {
        get {
            FindHuman ();
            return animator;
        }
    }

    private StaticPoseShow PoseShow {
        get {
            FindHuman ();
            return poseShow;
        }
    }

    public void PlayAnim (string name) {
        Anim.enabled = true;
        Anim.speed = 1;
        Anim.Play (name);
    }

    public void Pause () {
        Anim.speed = 0;
    }

    public void Play () {
        Anim.speed = 1;
    }

    /// <summary>
    /// Plays the body pose, then puts worn bags in their matching pose.
    /// </summary>
    public Task PlayCombinPoseByName (string name) {
        PoseShow.PlayPose (name);
        DecorationsManager.instance.PlayHandBagPose ();
        return Task.CompletedTask;
    }

    public void PlaySinglePose (string name) {
        PoseShow.PlayPose (name);
    }

    public void SetAngle (string angle) {
        PoseShow.SetAngle (angle);
    }

    /// <summary>
    /// With true, re-applies the heel tilt stored under "angle" to the feet of the worn shoes;
    /// with no stored angle or no shoes nothing changes. False applies nothing.
    /// </summary>
    public void AdditionalBone (bool flag) {
        if (!flag || !PlayerPrefs.HasKey ("angle")) {
            return;
        }
        string shoes = WornShoes ();
        if (!string.IsNullOrEmpty (shoes)) {
            AvatarSys.instance.AdjustShoesAnimation (PlayerPrefs.GetFloat ("angle").ToString (), "0", false, shoes);
        }
    }

    /// <summary>
    /// Flattens the feet while trousers (c5Name) are worn over shoes; otherwise the feet get their
    /// normal length back.
    /// </summary>
    public void ChangD6Bone (bool flag, string c5Name) {
        bool overShoes = flag && !string.IsNullOrEmpty (c5Name) && !string.IsNullOrEmpty (WornShoes ());
        AvatarSys.instance.SacleH12311111110_Z (!overShoes);
    }

    /// <summary>
    /// The worn d5 shoes, whether worn through AvatarSys or through the TryOnManager.
    /// </summary>
    private string WornShoes () {
        string shoes = AvatarSys.instance.GetSameLayerModelName ("d5");
        if (string.IsNullOrEmpty (shoes)) {
            shoes = TryOnManager.instance.GetPostfixByPantsName ("d5");
        }
        return shoes;
    }

    public void SetCollar (bool isDown) {
        Anim.SetBool ("collarDown", isDown);
    }

    public void SetTshit (bool flag) {
        Anim.SetBool ("tshirt", flag);
    }

    public void QuDong (JuanXiuType type) {
        Anim.SetInteger ("QuDong", (int)type);
    }

    public void QuDong1 (JuanXiuType type) {
        Anim.SetInteger ("QuDong1", (int)type);
    }

    /// <summary>
    /// Keeps the scene for the id (None for an unknown id) and hands it to the Animator.
    /// </summary>
    public Task ChangeScence (int id) {
        scense = Enum.IsDefined (typeof (AnimationScense), id) ? (AnimationScense)id : AnimationScense.None;
        Anim.SetInteger ("scence", (int)scense);
        return Task.CompletedTask;
    }

    /// <summary>
    /// Returns the body to the default pose "a1".
    /// </summary>
    public void EndAnim () {
        PlayCombinPoseByName ("a1");
    }
}
