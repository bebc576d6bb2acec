/*
 * Trigger zone that tracks one Enemy-tagged object: entering stores it and sets
 * Hero.obj.enemyAhead, exiting clears both, and punch damages it.
 */
using UnityEngine;

public class PunchArea : MonoBehaviour {
	public static PunchArea obj;
	private GameObject enemy;

	void Awake(){
		obj=this;
	}

	public void punch(){
		if(enemy==null){
			return;
		}

		enemy.GetComponent<Enemy>().damage();
	}

	void OnTriggerEnter2D(Collider2D _col){
		if (_col.gameObject.tag != "Enemy") {
			return;
		}

		enemy=_col.gameObject;
		Hero.obj.enemyAhead=true;
	}

	void OnTriggerExit2D(Collider2D _col){
		if (_col.gameObject.tag != "Enemy") {
			return;
		}
		// Exits by other enemies are ignored.
		if (_col.gameObject != enemy) {
			return;
		}

		enemy=null;
		Hero.obj.enemyAhead=false;
	}
}
