/*
 * An enemy that, when damaged, switches off its circle collider and makes its Jumpable component
 * jump. The collider is switched on again when the object is re-enabled.
 */
using UnityEngine;

public class Enemy : MonoBehaviour {
	Collider2D coll;	
		
	private void OnEnable(){
		if(coll != null)	
			coll.enabled = true;
	}
	
	private void Start () {
		coll = gameObject.GetComponent<CircleCollider2D> ();	
	}

	public void damage(){
		clearCollider();		
		// Requires a Jumpable component on the same object.
		gameObject.GetComponent<Jumpable> ().jump ();
	}

	public void clearCollider(){
		if (coll == null)					
			return;		
			
		coll.enabled=false;
	}
}
