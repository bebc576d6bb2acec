/*
 * Keeps the camera on the hero at depth zValue, plus an offset. After the game starts, that offset
 * eases in over introMoveSteps equal steps, introStepTime seconds in total. Update runs the step
 * timer, which raises isCheckTime, and then refreshPos, which applies one step per raised flag
 * until isInRightPos locks in the full offset. Hero.obj and Game.obj must exist before Start and
 * Update run.
 */
using UnityEngine;
									 
public class CameraBhvr : MonoBehaviour {	
	/// <summary>
	/// Single instance, set in Awake, so other scripts can reach the camera.
	/// </summary>
	public static CameraBhvr obj;	
	public bool followChar = true;	
	public float zValue = -10f;	
	public float xOffset = -1.55f;	
	public float yOffset = -1f;	
	public int introMoveSteps = 5;	
	public float introStepTime = 0.5f;	
	private float introDelayStep=0.2f;	
	private Vector3 pos;	
	private Vector3 pos2;	
	private float incX;	
	private float incY;	
	private float curIncX;	
	private float curIncY;	
	public float curTime;	
	public bool isCheckTime;	
	public bool isInRightPos;	
	public bool cosa;
	
	private void Awake(){	
		obj = this;	
	}	
	
	// Use this for initialization	
	private void Start(){	
		getCameraDecs();	
	}

	private void Update(){
		checkIsCheckTime();
		refreshPos ();
	}
									
	private void checkIsCheckTime(){	
		// The timer only runs after the game has started and before the offset is reached. It
		// waits while a raised flag has not yet been consumed by refreshPos.
		if(!Game.obj.isGameStarted)	
			return;	
		if(isInRightPos)	
			return;	
		if(isCheckTime)	
			return;	
		curTime+=Time.deltaTime;	
		if(curTime>=introDelayStep){	
			isCheckTime = true;	
			curTime = 0;	
		}	
	}	

	private void getCameraDecs(){
		pos = Hero.obj.transform.localPosition;	
		// The hero position cancels out, so each step is offset / steps: -1.55 / 5 gives -0.31 in
		// x.
		incX = (pos.x + xOffset - pos.x) / introMoveSteps;	
		incY = (pos.y + yOffset - pos.y) / introMoveSteps;			

		// Per-step delay, for example 0.5 s / 5 steps = 0.1 s.
		introDelayStep = introStepTime / introMoveSteps;	
	}	
	
	private void refreshPos(){	 
		if(!followChar)	
			return;	

		pos = Hero.obj.transform.localPosition;	
		pos.z =zValue;	
				
		// Once in position, the full offsets are applied every frame, so the camera tracks the
		// hero exactly.
		if(isInRightPos){	
			pos.x += xOffset;	
			pos.y += yOffset;	
			transform.localPosition = pos;	
			return;	
		}		
				
		if(isCheckTime && !isInRightPos){	
			curIncX += incX;	
			curIncY += incY;	

			if(curIncX <= xOffset)	
				isInRightPos = true;	
			
			isCheckTime=false;	
		}
				
		pos.x += curIncX;	
		pos.y += curIncY;	
		transform.localPosition = pos;	
	}

	public void shake(){		
		// Needs a CameraShake on the same object; GetComponent otherwise returns null and the next
		// line throws.
		CameraShake cameraShake = GetComponent<CameraShake>();	
		cameraShake.enableShake = true;
	}
}
