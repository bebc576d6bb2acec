/*
 * Runs the hero as an endless runner. FixedUpdate sets horizontal velocity to movHor*speed and
 * keeps the vertical velocity. Update reads a Control key press, counts time off the ground and
 * calls Game.obj.heroKilled after maxAirTime, then raycasts down for ground and tile state.
 * FixedUpdate passes the stored press to action, which releases a stopped hero, punches when
 * PunchArea has set enemyAhead, flips the world at a corner, or jumps. damage and revive switch
 * isAlive, the collider and camera following.
 */
using UnityEngine;

public class Hero : MonoBehaviour {
	/// <summary>
	/// Read from PlayerPrefs FIRST_INSTALL and defaults to 1 when the key is absent; while it is 1,
	/// Update keeps step sounds off.
	/// </summary>
	public int firstInstall;
	public static Hero obj;
	/// <summary>
	/// speed carries the sign of the direction: flip negates it, so speed 4 becomes -4 and the hero
	/// runs the other way.
	/// </summary>
	public float jumpForce=100, groundXOffset=.18f, groundRayDist=.5f, speed=4, speedIncrement=.33f, movHor=1;
	public float overRayDist=3, maxAirTime=1;//time before game over in air
	/// <summary>
	/// While isStopped is true, FixedUpdate pins the hero with zero velocity and zero gravity;
	/// revive sets it and the next action clears it.
	/// </summary>
	public bool isStopped, revived;
	public bool isAlive=true, allowRevive, enemyAhead, runningInverse;
	public bool canJump=true;
	public Vector3 iniPos;
	public bool cornerLastTile;

	private Vector2 movement;
	private Animator anim;
	private Vector3 locScale;
	private float gravitySet=1.5f;
	private Collider2D coll;

	//Tiles
	public LayerMask groundLayer;
	public int stepTile;
	public bool isGrounded, isOver;
	private float airTime;

	//Inputs
	private bool actionKey;

	void Awake(){
		obj=this;
		firstInstall = PlayerPrefs.GetInt("FIRST_INSTALL", 1);
	}

	void OnEnable(){
		isAlive=true;
		cornerLastTile=false;
		isStopped=false;
		revived=false;
		transform.position=iniPos;
	}

	void Start(){
		locScale=transform.localScale;
		updateHeroAnimator();
		coll = GetComponent<CircleCollider2D> ();
		gravitySet=GetComponent<Rigidbody2D>().gravityScale;
	}

	public void setSprBlink(){
		HeroModel _currentHero=GetComponentInChildren<HeroModel>();
		SpriteBlink _spBlink = GetComponent<SpriteBlink>();

		if(_currentHero==null||_spBlink==null){
			return;
		}

		_spBlink.sprRender=_currentHero.gameObject.GetComponent<SpriteRenderer>();
	}

	void Update(){
		if(Game.obj.isGamePaused){
			return;
		}

		//get Keyboard Keys
		actionKey = Input.GetKeyDown(KeyCode.LeftControl);
		actionKey |= Input.GetKeyDown(KeyCode.RightControl);

		//Game Over if in Air
		if(!isGrounded){
			// isGrounded here comes from the previous frame's raycast, and checkGrounded resets
			// airTime on a hit. With maxAirTime 1, the hero dies only after one full second with
			// no ground below.
			airTime+=Time.deltaTime;
			if(airTime>=maxAirTime){
				airTime=0;
				Game.obj.heroKilled();
			}
		}

		checkGrounded();
		checkOver();

		if (firstInstall == 1) {
			SoundsManager.obj.enableSteps (false);
		}else if(!isStopped){
			SoundsManager.obj.enableSteps(isGrounded);
		}


  }

	void FixedUpdate(){
		if(Game.obj.isGamePaused||isStopped){
			GetComponent<Rigidbody2D>().velocity=Vector3.zero;
			GetComponent<Rigidbody2D>().gravityScale=0;
			return;
		}

		GetComponent<Rigidbody2D>().gravityScale=gravitySet;
		//normal move from left to right
		movement=new Vector2(movHor*speed, GetComponent<Rigidbody2D>().velocity.y);
		GetComponent<Rigidbody2D>().velocity=movement;



		anim.SetBool("air", (!isGrounded && !Scenario.obj.isCorner) || !isAlive);

		if(actionKey){
			action();
		}

		// Cleared after use so one press triggers only one action, even if several physics steps
		// run in a frame.
		actionKey = false;
	}

	//increase velocity
	public void increaseSpeed(){
		if(Game.obj.isGameIdle){
			return;
		}

		if(!runningInverse){
			// Both branches grow the magnitude: running inverse at -4, subtracting .33 gives
			// -4.33.
			speed+=speedIncrement;
		}else{
			speed-=speedIncrement;
		}
	}

	//Change Direction
	public void flip(){
		locScale.x*=-1;
		speed*=-1;
		GetComponent<Rigidbody2D>().velocity=Vector2.zero;
		transform.localScale=locScale;
		runningInverse=!runningInverse;
		checkGrounded();
		checkOver();
	}

	public void revive(){
		isAlive=true;
		coll.enabled=true;
		CameraBhvr.obj.followChar=true;
		isStopped=true;
		revived=true;
	}

	public void damage(bool _changeDir, bool _jump, bool _allowRevive){
		SoundsManager.obj.playGetHit();
		isAlive=false;
		allowRevive=_allowRevive;
		coll.enabled=false;

		if(_changeDir){
			flip();
		}

		if(_jump){
			jump();
		}

		// checkGrounded returns early while the hero is dead, so isGrounded stays false and the
		// air timer keeps running toward heroKilled.
		isGrounded=false;
		CameraBhvr.obj.shake();
		CameraBhvr.obj.followChar=false;
	}

	private void checkOver(){
		if(!isAlive){
			return;
		}

		Vector2 _dir = Vector2.down;
		_dir.y*=overRayDist;
		Debug.DrawRay(transform.position, _dir, Color.green);

		RaycastHit2D _hit = Physics2D.Raycast(transform.position, _dir,
			overRayDist, groundLayer);
		if(_hit.collider!=null){
			// Anything on groundLayer within reach must carry a Tile; this method only ever sets
			// Tile.isOver to true.
			_hit.collider.gameObject.GetComponent<Tile>().isOver=true;
			isOver=true;
		}else{
			isOver=false;
		}
	}

	private void checkGrounded(){
		if(!isAlive){
			return;
		}

		Vector2 _dir = Vector2.down;
		_dir.y*=groundRayDist;
		Debug.DrawRay(transform.position, _dir, Color.red);

		RaycastHit2D _hit = Physics2D.Raycast(transform.position, _dir,
			groundRayDist, groundLayer);
		if(_hit.collider!=null){
			isGrounded=true;
			airTime=0;
			stepTile = _hit.collider.GetComponent<Tile>().number;
    }else{
			isGrounded=false;
		}
	}

	public void action(){
		if(!isAlive){
			return;
		}

		// After revive, the first press only releases the stop and ends the blink; it does not
		// jump or attack.
		if(isStopped){
			isStopped=false;
			GetComponent<SpriteBlink>().blink=false;
			return;
		}

		if(Game.obj.isGamePaused){
			return;
		}

		if(Game.obj.isGameIdle){
			return;
		}

		if(enemyAhead){
			attack();
		}else{
			flipOrJump();
		}
	}

	private void flipOrJump(){
		if(!isAlive){
      return;
    }

    if(isStopped){
      return;
    }

    if (Scenario.obj.isCorner) {
      FlipWorld.obj.doFlipWorld();
      SoundsManager.obj.playCornerChange();
	}else{
		groundJump();
	}
}

	private void groundJump(){
    if(!canJump){
			return;
		}

		if(!isGrounded){
			return;
		}

		jump();
	}

	private void jump(){
			// Vertical velocity is zeroed before the force is added, so every jump starts from
			// rest whatever the fall speed.
			GetComponent<Rigidbody2D>().velocity=Vector2.zero;
			GetComponent<Rigidbody2D>().AddForce(new Vector2(0, jumpForce));
			SoundsManager.obj.playJump();
    }

	private void attack(){
		if(!isAlive){
			return;
		}

		if(isStopped){
			return;
		}

		PunchArea.obj.punch();
		anim.SetTrigger("hit");
		SoundsManager.obj.playHitEnemy();
	}




	public void updateHeroAnimator(){
		// Call this again after the child model is replaced, because the Animator is taken from
		// the first child.
		anim=transform.GetChild(0).GetComponent<Animator>();
	}
}
