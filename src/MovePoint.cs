/*
 * Draws a magenta wire sphere at each active path point.
 */
using UnityEngine;


public class MovePoint : MonoBehaviour {
	void OnDrawGizmos(){
		if(this.gameObject.activeInHierarchy){
			Gizmos.color = Color.magenta;
			Gizmos.DrawWireSphere(transform.position, 0.25f);
		}
	}	
}
