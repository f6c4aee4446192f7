/*
 * Base type exposing an overridable InitKnot hook that does nothing by default.
 */
using UnityEngine;

public class KnotManagerBase
{
	public virtual void InitKnot()
	{
	}
}
