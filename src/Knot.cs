/// <summary>
/// 锚点
/// </summary>
using System.Collections.Generic;
using UnityEngine;

public class Knot : MonoBehaviour
{
	public Transform modelRoot;
	public string modelKnotName; //需要绑定在人身上相同名字的物体名
	public Transform modelKnotTrans; //绑定在人身上相同名字的物体
	public Transform humanKnotTrans; //穿戴物绑定了：modelRoot里名字相同的物体之后 变成的物体有个一模一样的
	public Transform humanKnotParent;//一个人身上的父物体
	public int index; //皮肤顶点 下标
	public Vector3 pos = Vector3.zero; //计算得出的位置
	public Vector3 normal = Vector3.zero; //计算得出的法线

	/// <summary>
	/// Draws a red segment in the Scene view from the computed position along the computed normal.
	/// KnotManager stores the normal normalized, so the segment is one unit long.
	/// </summary>
	private void OnDrawGizmos()
	{
		Gizmos.color = Color.red;
		Gizmos.DrawLine(pos, pos + normal);
	}

	/// <summary>
	/// Toggles only the copied object, so humanKnotTrans must already exist from Init or
	/// ChangePosition.
	/// </summary>
	public void SetActive(bool active)
	{
		humanKnotTrans.gameObject.SetActive(active);
	}

	/// <summary>
	/// Searches modelRoot and its whole hierarchy, modelRoot included, for the first transform
	/// named modelKnotName, and then instantiates a copy of it. If nothing matches, modelKnotTrans
	/// keeps its previous value, and a copy is made only when that value is non-null.
	/// </summary>
	public void Init()
	{
		Transform[] ts = modelRoot.GetComponentsInChildren<Transform>();
		Debug.Log("modelKnotName==" + modelKnotName);
		foreach (Transform t in ts)
		{
			if (t.name == modelKnotName)
			{
				modelKnotTrans = t;
				Debug.Log("modelKnotTrans==" + modelKnotTrans.name);
				break;
			}
		}
		if (modelKnotTrans != null)
			humanKnotTrans = Instantiate(modelKnotTrans.gameObject).transform;
	}

	public void ChangePosition()
	{
		// Every call makes a new copy and replaces the reference; the earlier copy is destroyed.
		if (humanKnotTrans != null)
			Destroy(humanKnotTrans.gameObject);
		humanKnotTrans = Instantiate(modelKnotTrans.gameObject).transform;
		// The copy is reparented before its local values are set. Its position, rotation and scale
		// are therefore taken relative to humanKnotParent, matching the model's values relative to
		// its own parent.
		humanKnotTrans.parent = humanKnotParent;
		humanKnotTrans.localPosition = modelKnotTrans.localPosition;
		humanKnotTrans.localRotation = modelKnotTrans.localRotation;
		humanKnotTrans.localScale = modelKnotTrans.localScale;
		humanKnotTrans.gameObject.AddComponent<ScaleFixed>();
	}

	/// <summary>
	/// Adds a new SkinnedMeshRenderer to go that reuses the shared mesh and materials of mesh but
	/// binds to the avatar's own bones. For each source bone it takes the first transform in
	/// AvatarSys.instance.hips with the same name. Source bones with no name match get no entry, so
	/// the new bones array can be shorter than mesh.bones.
	/// </summary>
	public void ChangeMesh(GameObject go, SkinnedMeshRenderer mesh)
	{
		SkinnedMeshRenderer skin = go.AddComponent<SkinnedMeshRenderer>();
		List<Transform> ts = new List<Transform>();
		for (int i = 0; i < mesh.bones.Length; i++)
		{
			for (int j = 0; j < AvatarSys.instance.hips.Count; j++)
			{
				if (AvatarSys.instance.hips[j].name == mesh.bones[i].name)
				{
					ts.Add(AvatarSys.instance.hips[j]);
					break;
				}
			}
		}
		skin.sharedMesh = mesh.sharedMesh;
		skin.bones = ts.ToArray();
		skin.materials = mesh.materials;
	}
}
