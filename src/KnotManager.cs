/*
 * Keeps a list of Knot anchors for one human model and places them on it. When built with a human
 * transform, it caches the SkinnedMeshRenderer on the child named body and every transform under
 * the human. Knots are registered with AddKnot, and Init then lets each knot find and copy its
 * model object. After that, SetPositionByMesh skins each knot's chosen vertex on the CPU to get a
 * world position and normal, while SetPositionByPos copies a parent pose instead. SetActive shows
 * or hides every knot's copy.
 */
using System.Collections.Generic;
using UnityEngine;

//锚点管理器 绑定穿戴物与人的位置
public class KnotManager : KnotManagerBase
{

	private Transform human;
	private SkinnedMeshRenderer humanMesh;
	private string assetName;
	private List<Knot> knots;
	/// <summary>
	/// Every transform under human, human included; GetTransByName uses it to resolve bones by
	/// name.
	/// </summary>
	private Transform[] humanTrans;

	public KnotManager()
	{
		knots = new List<Knot>();
	}

	public KnotManager(string assetName, Transform human) : this()
	{
		this.assetName = assetName;
		this.human = human;
		this.humanMesh = human.Find("body").GetComponent<SkinnedMeshRenderer>();
		this.humanTrans = human.GetComponentsInChildren<Transform>();
	}

	/// <summary>
	/// Swaps axes so that (x, y, z) becomes (x, z, -y); for example, (1, 2, 3) gives (1, 3, -2).
	/// </summary>
	public Vector3 Convert(Vector3 point)
	{
		Vector3 vector = Vector3.zero;
		vector.x = point.x;
		vector.y = point.z;
		vector.z = -1f * point.y;
		return vector;
	}

	/// <summary>
	/// Must run after knots are added and before positioning, because this is where each knot
	/// creates its humanKnotTrans.
	/// </summary>
	public void Init()
	{
		Debug.Log(knots.Count);
		for (int i = 0; i < this.knots.Count; ++i)
		{
			Knot knot = this.knots[i];

			knot.Init();
		}
	}

	//begin 设置位置
	public void SetPositionByPos()
	{
		for (int i = 0; i < this.knots.Count; ++i)
		{
			Knot knot = this.knots[i];
			// Moves the parent of each copy, not the copy itself, to the world position and
			// rotation of humanKnotParent. The copy therefore needs a parent at this point.
			knot.humanKnotTrans.parent.position = knot.humanKnotParent.position;
			knot.humanKnotTrans.parent.rotation = knot.humanKnotParent.rotation;
		}
		return;
	}


	/// <summary>
	/// Reproduces linear blend skinning for each knot's vertex index. The bind-pose vertex is
	/// mapped by each of its four bone bind poses, then by the matching bone of the human
	/// hierarchy, and the results are blended by the four weights. Influences with weight zero add
	/// nothing.
	/// </summary>
	public void SetPositionByMesh()
	{

		Vector3[] verts = humanMesh.sharedMesh.vertices;
		Vector3[] normals = humanMesh.sharedMesh.normals;
		BoneWeight[] boneWeights = humanMesh.sharedMesh.boneWeights;
		Matrix4x4[] bindPoses = humanMesh.sharedMesh.bindposes;

		// This bones array is the one that the boneIndex values in boneWeights index into.
		Transform[] trans = humanMesh.bones;

		for (int i = 0; i < knots.Count; ++i)
		{
			Knot knot = this.knots[i];

			Vector3 vert = verts[knot.index];
			// Setting w to 1 lets the matrix translations apply. The final w equals the sum of the
			// four weights, so the divide rescales the point only when the weights do not add up
			// to one.
			Vector4 newVert = new Vector4(vert.x, vert.y, vert.z, 1);

			Vector3 normal = normals[knot.index];

			BoneWeight boneWeight = boneWeights[knot.index];

			// Bones are resolved by name in the cached human hierarchy, so the result follows that
			// hierarchy's current pose. A name with no match yields null.
			Transform trans0 = GetTransByName(trans[boneWeight.boneIndex0]);
			Transform trans1 = GetTransByName(trans[boneWeight.boneIndex1]);
			Transform trans2 = GetTransByName(trans[boneWeight.boneIndex2]);
			Transform trans3 = GetTransByName(trans[boneWeight.boneIndex3]);

			Vector4 vec = trans0.localToWorldMatrix * (bindPoses[boneWeight.boneIndex0] * newVert) * boneWeight.weight0
				+ trans1.localToWorldMatrix * (bindPoses[boneWeight.boneIndex1] * newVert) * boneWeight.weight1
				+ trans2.localToWorldMatrix * (bindPoses[boneWeight.boneIndex2] * newVert) * boneWeight.weight2
				+ trans3.localToWorldMatrix * (bindPoses[boneWeight.boneIndex3] * newVert) * boneWeight.weight3;
			Vector3 position = new Vector3(vec.x, vec.y, vec.z) / vec.w;

			// Each normal goes through the implicit Vector3-to-Vector4 conversion with w = 0.
			// Translations therefore drop out, and only rotation and scale apply before the result
			// is normalized.
			Vector3 nor = trans0.localToWorldMatrix * (bindPoses[boneWeight.boneIndex0] * normal) * boneWeight.weight0
				+ trans1.localToWorldMatrix * (bindPoses[boneWeight.boneIndex1] * normal) * boneWeight.weight1
				+ trans2.localToWorldMatrix * (bindPoses[boneWeight.boneIndex2] * normal) * boneWeight.weight2
				+ trans3.localToWorldMatrix * (bindPoses[boneWeight.boneIndex3] * normal) * boneWeight.weight3;


			knot.pos = position;
			knot.normal = nor.normalized;

			// The knot's own transform is moved to the point and turned so its forward axis points
			// along the normal.
			knot.transform.position = position;
			knot.transform.LookAt(position + nor);
		}
	}

	/// <summary>
	/// Linear search that returns the first transform in humanTrans whose name matches, or null if
	/// none does.
	/// </summary>
	private Transform GetTransByName(Transform trans)
	{
		Transform trans0 = null;
		for (int i = 0; i < humanTrans.Length; i++)
		{
			if (trans.name == humanTrans[i].name)
			{
				trans0 = humanTrans[i];
				break;
			}
		}
		return trans0;
	}

	/// <summary>
	/// Multiplies local scales component by component from trans up to the root. For example, a
	/// local scale of (2, 1, 1) under a parent scaled (0.5, 1, 1) gives (1, 1, 1).
	/// </summary>
	private Vector3 GetScale(Transform trans)
	{
		Vector3 scale = Vector3.one;
		while (trans != null)
		{
			scale.x *= trans.localScale.x;
			scale.y *= trans.localScale.y;
			scale.z *= trans.localScale.z;
			Debug.Log("trans===" + trans.name + " scale==" + trans.localScale);
			trans = trans.parent;
		}
		return scale;
	}

	//end

	public void SetActive(bool active)
	{
		for (int i = 0; i < this.knots.Count; ++i)
		{
			knots[i].SetActive(active);
		}
	}

	/// <summary>
	/// Ignores a knot that is already registered, so each knot appears only once in every
	/// positioning pass.
	/// </summary>
	public void AddKnot(Knot knot)
	{
		if (!this.knots.Contains(knot))
		{
			this.knots.Add(knot);
		}
	}

}
