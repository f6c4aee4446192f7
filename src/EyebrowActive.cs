/*
 * Looks up the sibling transforms named eyebrow, eyeball and eyehair under its parent when the
 * component awakes.
 */
using UnityEngine;

public class EyebrowActive : MonoBehaviour
{
	private Transform eyebrow;
	private Transform eye_ball;
	private Transform eye_hair;
	void Awake()
	{
		eyebrow = transform.parent.Find("eyebrow");
		eye_ball = transform.parent.Find("eyeball");
		eye_hair = transform.parent.Find("eyehair");
	}

	void OnEnable()
	{
	}


	void OnDisable()
	{
	}
}
