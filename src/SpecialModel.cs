/*
 * Asset, creatable from the editor menu, that stores string lists and a CustomDic for shoes,
 * types, camera settings, special cloth and layers.
 */
using System.Collections.Generic;
using UnityEngine;

[CreateAssetMenu (fileName = "SpecialModel", menuName = "Creat SpecialModel Asset")]
public class SpecialModel : ScriptableObject
{
	[SerializeField]
	public List<string> specialXiezi;
	[SerializeField]
	public List<string> specialType;

	[SerializeField]
	public List<string> cameraParams;
	[SerializeField]
	public CustomDic cameraParamDic;
	[SerializeField]
	public List<string> SpecialCloth;
	[SerializeField]
	public List<string> cameraDontMoveList;
	[SerializeField]
	public List<string> CombinLayer;
}
