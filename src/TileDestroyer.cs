/*
 * Removes tiles behind the hero one numbered step at a time. While the game is idle, the target
 * number is kept beforeStepTile behind the hero's current stepTile. Once play runs unpaused, with
 * the hero alive and moving, every destroyTime seconds the tiles with that number are removed and
 * the number advances. decreaseTime shortens the interval as play goes on.
 */
using UnityEngine;

public class TileDestroyer : MonoBehaviour {
	//--------------------------------------------
	// VARIABLES INIT
	//--------------------------------------------
    public static TileDestroyer obj;
    void Awake(){
        obj = this;
    }
    void Start(){
        curDestroyNum = 0;
    }

    //--------------------------------------------
    // VARIABLES
    //--------------------------------------------
    private float inTime = 0;
    public float  destroyTime = 1;
    public float  timeDecrment = 0.01f;
    public int curDestroyNum = -1;
    public int beforeStepTile = 5;

    //--------------------------------------------
    // FUNCTIONS
    //--------------------------------------------
    void Update () {
        if(Game.obj.isGameIdle){
            // For example, a stepTile of 12 with beforeStepTile 5 puts the first removal at tile
            // 7.
            curDestroyNum = Hero.obj.stepTile - beforeStepTile;
            return;
        }

        if(Game.obj.isGamePaused)
            return;

        if(Game.obj.isHeroKilled)
            return;

		if(Hero.obj.isStopped)
            return;

        if(Game.obj.isGameEnded)
            return;

        //Time to destroy
        inTime +=  Time.deltaTime;
        if(inTime >= destroyTime ){
            // The timer restarts from zero rather than carrying the overshoot, so every gap is at
            // least destroyTime.
            inTime = 0;
            destroyTile();
        }
    }

    /**
    *   Decrease time to destroy a tile
    */
    public void decreaseTime(){
        if(Game.obj.isGameIdle)
            return;

        // Each call cuts 0.01 s by default, so 50 calls take a 1 s interval down to 0.5 s.
        destroyTime -= timeDecrment;
    }

    /**
    *   Check if current tile to destroy exist and destroy
    */
    void destroyTile(){
        Scenario.obj.removeTilesByNum(curDestroyNum);
        curDestroyNum++;
    }
}
