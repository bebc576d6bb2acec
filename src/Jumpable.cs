/*
 * Holds the tile still until jump switches it to a falling body and pushes it up and sideways,
 * while OnEnable puts it back at rest.
 */
using UnityEngine;

public class Jumpable : MonoBehaviour {
	Rigidbody2D rb;
	public float jumpForce = 400f;
	public float sideJmpForce = 200f;
	public bool showShadow = true;
	public bool jumpInverse = false;
	public bool isOnAir;
	public bool onAirVal;
	void OnEnable() {
		// On first enable rb is still null because Unity runs OnEnable before Start, so the reset
		// only applies on later re-enables.
		if (rb != null) {
			rb.bodyType = RigidbodyType2D.Kinematic;
			rb.gravityScale = 0;
			onAirVal = isOnAir;
		}
		showShadow = true;
	}
	// Start is called before the first frame update
	void Start() {
		rb = GetComponent<Rigidbody2D>();
	}

	public void jump() {
		showShadow = false;
		Tile t = GetComponent<Tile>();
		rb.bodyType = RigidbodyType2D.Dynamic;
		rb.gravityScale = 1;
		// Sideways push is positive unless the tile is inverse and jumpInverse is false; with the
		// defaults it is then (-200, 400).
		if (!t.isInverse || jumpInverse) {
			GetComponent<Rigidbody2D>().AddForce(new Vector2(sideJmpForce, jumpForce));
		} else {
			GetComponent<Rigidbody2D>().AddForce(new Vector2(-sideJmpForce, jumpForce));
		}
		onAirVal = true;
	}
}
