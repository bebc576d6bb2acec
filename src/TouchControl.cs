/*
 * Turns mouse clicks in the editor, or taps, holds and swipes on a device, into calls to
 * Hero.action. A touch starts a short timer when it begins. If it ends early without a swipe it is
 * a tap, if it lasts maxTouchTime it fires as a hold, and if it moves past minSwipeDist first it
 * fires as a swipe. isTouch and moved are shared across frames so each touch fires at most once.
 */
using UnityEngine;

/// <summary>
/// Control of move player on device
/// </summary>
public class TouchControl : MonoBehaviour {
	public bool isDevice = false;
    private bool moved = false;
    private bool isTouch = false;
    private bool isSwipe = false;
    private float minSwipeDist;//minimun distance to swipe
    private float touchTime= 0.0f;
    private Vector2 fingerStartPos = Vector2.zero;
    /// <summary>
    /// Seconds a touch may stay down before it fires on its own as a hold.
    /// </summary>
    private float maxTouchTime = 0.1F;

    //============================================
    // INITIALIZE
    //============================================
    void Start () {
        // On a 1920-pixel-tall screen this gives 1920 / 2 / 2 / 10 = 48 pixels of travel before a
        // move counts as a swipe.
        minSwipeDist = Screen.height / 2f / 2f /10f;//Screen height divided 2 divided 2 = right and left / 10 distance for swipe gesture
    }

    //============================================
    // Update is called once per frame
    //============================================
    void Update (){
        /*If i'm on the editor press on mouse to get jump*/
        if(!isDevice){
			if(Input.GetMouseButtonDown(0)){
                Hero.obj.action();
            }
        }else{
            //If i'm on device

            int touchCount =  Input.touchCount;
            // The hold timer runs before this frame's touches are read. Once it fires it clears
            // isTouch, so the same touch's later swipe or release does nothing.
            if(isTouch){
                touchTime+= Time.deltaTime;
                if(touchTime >= maxTouchTime){
                    touchTime = 0;
                    isTouch = false;
                    Hero.obj.action();
                    return;
                }
            }

            //No swipe => Exit
            if(touchCount == 0)
                return;
			
            //There's swipe?
            for (int i = 0; i < touchCount; i++){
                // Every active touch goes through the same shared flags, so several fingers can
                // reset each other's state.
                Touch t = Input.GetTouch(i);

                //Check if my finder begin
                switch (t.phase){
                    case TouchPhase.Began:
                    // get the starting position
                    fingerStartPos = t.position;
                    // Each new touch restarts the hold timer from zero.
                    isTouch = true;
                    touchTime = 0;
                    break;
                    case TouchPhase.Canceled:
                    isTouch = false;
                    isSwipe = false;
                    moved = false;
                    break;
                    case TouchPhase.Moved:
                        isSwipe = true;
                        // After a swipe has fired, later moves of that touch are ignored until
                        // Ended or Canceled clears moved.
                        if(moved)
                            break;//if already jump, break;

                        //Check if my finder move > Screen.height/2/2/10
                        float dist = (t.position - fingerStartPos).magnitude;
                        // Requiring isTouch stops a touch that already fired as a hold from firing
                        // again as a swipe.
                        if(dist > minSwipeDist && isTouch){ // if on distance to "swipe"
                            moved = true;
                            
                            Vector2 swipe = t.position - fingerStartPos;
                            Vector2 swipeDirection = Vector2.zero;
                            // The larger axis decides the direction, and on a tie it counts as
                            // vertical.
                            if (Mathf.Abs(swipe.x) > Mathf.Abs(swipe.y)){//HORIZONTAL SWIPE
                                swipeDirection = Vector2.right * Mathf.Sign(swipe.x);                                
                            } else {//VERTICAL SWIPE
                                swipeDirection = Vector2.up * Mathf.Sign(swipe.y);
                            }
                            // All four directions call the same action, so any swipe acts like a
                            // tap. Clearing isTouch keeps the release from acting again.
                            if (swipeDirection.x != 0.0f) {
                                if (swipeDirection.x > 0.0f) {
                                    Hero.obj.action();
                                } else {
                                    Hero.obj.action();
                                }
                                isTouch = false;
                            } else if(swipeDirection.y != 0.0f){
                                if (swipeDirection.y  > 0.0f) {
                                    Hero.obj.action();
                                } else {
                                    Hero.obj.action();
                                }
                                isTouch = false;
                            }
                        }
                    break;
                    //Get off my finder
                    case TouchPhase.Ended:
                        //Jump when touch once
                        if(!moved && isTouch){
                            Hero.obj.action();
                            isTouch = false;
                        }else{
                            moved = false;
                            isTouch = false;
                        }
                    break;
                }
            }
        }
    }
}
