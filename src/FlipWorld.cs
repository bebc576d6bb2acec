/*
 * Tilts this object between its starting angle and Zval about z at corners. Each flip consumes
 * Scenario's isCorner flag, so one corner causes one flip. isFlipped is toggled and the hero is
 * flipped as well.
 */
using UnityEngine;

public class FlipWorld : MonoBehaviour {
	public static FlipWorld obj;	
	public bool isFlipped;	
	public Vector3 iniRot;
	public float Zval = -53.1306f;
		
	private void Awake(){	
		obj = this;	
	}	
	
	// Use this for initialization	
	private void Start () {	
		iniRot = transform.rotation.eulerAngles;	
	}	
	
	public void doFlipWorld () {
		if( !Scenario.obj.isCorner )											
			return;	

		Scenario.obj.isCorner = false;		
		// A z of 0 goes to Zval and any other value goes to 0. An object that starts tilted
		// therefore flips to 0 first.
		if(iniRot.z == 0)	
			iniRot.z = Zval;	
		else	
			iniRot.z = 0;	
		
		transform.rotation = Quaternion.Euler (iniRot);	
		isFlipped = !isFlipped;	
		
		Hero.obj.flip();			
	}	
}
