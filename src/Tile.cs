/*
 * Drives one ground tile. It resets itself whenever it is enabled, reacts when the player lands on
 * it or leaves it, and can be told to fall away. deleteTile turns off the collider, marks the tile
 * inactive so its Shadow hides, and starts a timed fall in which Update fades the sprite and moves
 * it each frame. Landing can damage the hero, entering a coin tile adds a coin, and leaving any
 * tile adds to the score and reports the tile's line.
 */
using UnityEngine;

public class Tile : MonoBehaviour {
    /// <summary>
    /// The values are given explicitly, so a type stored as an int keeps its meaning even if the
    /// entries are reordered.
    /// </summary>
    public enum Type{tile=1,stairs=2,corner=3,top=4,bottom=5,damage=6,enemy=7,hole=8,trap=9,coin=10};

    //--------------------------------------------
    // VARIABLES
    //--------------------------------------------
    public bool isInverse = false;
    public bool isOver = false;
    public bool stepped = false;
    public Vector3 barIniPos;

    //--------------------------------------------
    // REFERENCIAS
    //--------------------------------------------
    Collider2D coll;
    SpriteRenderer sr;
    public Shadow shadowObj;

    //--------------------------------------------
    // FALLING
    //--------------------------------------------
    bool falling = false;
    private float curFallTime = 0;
    private float decX;
    private float decY;
    private float startTime;

    //--------------------------------------------
    // Variables SETINGS
    //--------------------------------------------
    public bool isActive = true;
    public bool checkOver = true;
    public Type type = Type.tile;
    public int lineId = -1;
    public int number = -1;

    //--------------------------------------------
    // FUNCTIONS
    //--------------------------------------------
    void OnEnable(){
        // Every field that a fall or a step changes is put back here, so a disabled tile can be
        // enabled again as a fresh one. Holes leave their renderer as it was.
        if(coll != null)
            coll.enabled = true;   

        if(sr != null && type != Type.hole){
            sr.enabled = true;   
            sr.color = new Color(1,1,1,1);
        }

        falling = false;
        startTime = 0;
        isActive = true;

        DeathBar[] _bars = GetComponentsInChildren<DeathBar>(); 
        foreach(DeathBar _bar in _bars){
            // Death bars go back to barIniPos, the position stored when the tile was set up.
            _bar.transform.localPosition = barIniPos;
        }
        isOver = false;
        stepped = false;
    }
    void Start(){
        // Only a PolygonCollider2D is picked up. A tile with a different collider keeps coll null,
        // and clearCollider then does nothing to it.
        coll = gameObject.GetComponent<PolygonCollider2D>();
        sr = gameObject.GetComponent<SpriteRenderer>();
    }    

    void OnLevelWasLoaded(){
        getFallingDecs();
    }
    void getFallingDecs(){
        if(Scenario.obj == null)
            return;

        float _xOffSet;
        float _yOffSet;
        if(isInverse){
            _xOffSet = Scenario.obj.xUpOffset2 * -1;
            _yOffSet = Scenario.obj.yUpOffset2 * -1;
        }
        else{
            _xOffSet = Scenario.obj.xUpOffset * -1;
            _yOffSet = Scenario.obj.yUpOffset * -1;
        }

        decX = _xOffSet / Scenario.obj.fallDistPerc;
        decY = _yOffSet / Scenario.obj.fallDistPerc;
    }
    void Update(){
        if(falling){
            // The fall lasts fallTime seconds from fallDown. Each frame within it fades the sprite
            // and shifts it by decX/decY, and afterwards the renderer is simply disabled.
            if(curFallTime <= Scenario.obj.fallTime){
                curFallTime+= Time.deltaTime;
                fading();
                fallingDown();
            }else{
                falling = false;
                curFallTime = 0;
                sr.enabled = false;              
            }
        }
    }
    void fading(){
        if(sr == null)
            return;
        if(!sr.enabled)
            return;

        // Progress is measured from startTime. For example, with fallTime 0.5 and 0.25 s elapsed,
        // _perc is 0.5 and SmoothStep gives alpha 0.5, easing toward 0 at the end.
        float _perc = (Time.time - startTime) / Scenario.obj.fallTime;     
        sr.color = new Color(1,1,1,Mathf.SmoothStep(1,0,_perc));
    }
    void fallingDown(){
        Vector2 _curPos = transform.localPosition;
        _curPos.x += decX;
        _curPos.y += decY;
        transform.localPosition = _curPos;
    }
    /// <summary>
    /// Pass true to also switch off the colliders of child death bars.
    /// </summary>
    public void clearCollider(bool _deathBarToo){
        if(coll != null)
            coll.enabled = false;   
        if(_deathBarToo){
            DeathBar[] _bars = GetComponentsInChildren<DeathBar>(); 
            foreach(DeathBar _bar in _bars){
                _bar.clearCollider();
            }
        }
    }
    
    public void deleteTile(){
        // Child death bars keep their colliders here, so they can still hit while the tile falls.
        clearCollider(false);
        if(gameObject.GetComponent<Jumpable>() != null){
            gameObject.GetComponent<Jumpable>().showShadow = false;
        }
        isActive = false;
        fallDown();
    }
    void fallDown(){
        falling = true; 
        startTime = Time.time;
    }
    public void setShadowPos(){
        if(shadowObj == null)
            return;

        shadowObj.setPos();
    }

    //--------------------------------------------
    // COLLISION
    //--------------------------------------------
    void OnCollisionEnter2D(Collision2D _col){
        if(_col.gameObject.tag != "Player")
            return;

        //if diff d sides
        if(Hero.obj.runningInverse != isInverse && !Scenario.obj.isCorner){
            Hero.obj.damage(false, false, false);
        }
        stepped = true;
        
        // Damage, trap and enemy tiles record their number as the hero's stepTile before dealing
        // the hit.
        if(type == Type.damage){
            Hero.obj.stepTile = number;
            Hero.obj.damage(true, true, true);
        }else if(type == Type.trap || type == Type.enemy){
                Hero.obj.stepTile = number;
                Hero.obj.damage(true, true, true);
        }
    }
    
    void OnTriggerEnter2D(Collider2D _col){
        if(_col.gameObject.tag != "Player")
            return;

        if(type == Type.coin){
            SoundsManager.obj.playCoin();
            // A coin tile must also carry a Jumpable, because the coin is made to jump through it.
            gameObject.GetComponent<Jumpable>().jump();
            Game.obj.coins++;
        }
    }
    void OnTriggerExit2D(Collider2D _col){
        if(_col.gameObject.tag != "Player")
            return;

        // Every tile the player leaves adds one point and hands its lineId to Game.checkIds.
        Game.obj.score++;
        Game.obj.checkIds(lineId);
    }
}
