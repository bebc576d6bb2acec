/*
 * Trigger on a tile's child that hurts the hero when the player enters it. On a corner tile it
 * also records the tile number, passes the corner flag to damage, marks cornerLastTile and clears
 * the colliders of that tile's line through Scenario. The collider is turned back on whenever the
 * object is re-enabled.
 */
using UnityEngine;

public class DeathBar : MonoBehaviour {
	private Collider2D coll;	
		
	// Use this for initialization	
	private void Start () {
		coll = gameObject.GetComponent<PolygonCollider2D> ();	
	}
	
	/// <summary>
	/// On the first enable this runs before Start, so coll is still null and nothing happens. Later
	/// re-enables restore a collider switched off by clearCollider.
	/// </summary>
	private void OnEnable(){
		if(coll != null)	
			coll.enabled = true;
	}
	
	private void OnTriggerEnter2D(Collider2D _col){	
		if(_col.gameObject.tag != "Player")	
			return;	
		
		PolygonCollider2D parentColl;	
		parentColl = transform.parent.gameObject.GetComponent<PolygonCollider2D> ();	
		
		Tile tileObj;	
		// The parent must carry a Tile component; without one, the type check below throws.
		tileObj = transform.parent.gameObject.GetComponent<Tile> ();	
				
		if(tileObj.type == Tile.Type.hole){	
			Hero.obj.damage(false,false,false);		
		}else if(tileObj.type == Tile.Type.corner){		
					
			// stepTile is set before damage is called.
			Hero.obj.stepTile = tileObj.number;	
			Hero.obj.damage(false,false,true);		
			Hero.obj.cornerLastTile = true;		
			Scenario.obj.clearColliders(tileObj.lineId);
			
		}else if( parentColl == null){	
			Hero.obj.damage(false,false,false);		
		}else{
			Hero.obj.damage(false,false,false);
		}
	}
	
	public void clearCollider(){
		coll.enabled=false;
	}
}
