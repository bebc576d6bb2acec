/*
 * Chooses each frame whether this shadow's SpriteRenderer shows the ground sprite or nothing. The
 * hero's shadow follows the hero's grounded state and the scenario's corner flag; any other shadow
 * follows its parent's Jumpable or Tile. Start caches the renderer and, for non-hero shadows,
 * those parent components, which Update then reads.
 */
using UnityEngine;

public class Shadow : MonoBehaviour {

    //--------------------------------------
    // INITIALIZE
    //--------------------------------------
    public Sprite ground;
    public Sprite air;
    SpriteRenderer sr;
    Jumpable jmp;
    Tile tile;
    public bool show = true;
    public bool isHero = true;
    void Start () {
        sr = GetComponent<SpriteRenderer>();

        if(!isHero){
            // Both lookups go to the parent object, so a non-hero shadow must be a child of the
            // jumpable or tile it belongs to.
            jmp = transform.parent.gameObject.GetComponent<Jumpable>();
            tile = transform.parent.gameObject.GetComponent<Tile>();            
        }
    }
    public void setPos(){
        
        Vector3 curPos = transform.localPosition;
        curPos.z = 0.0001f;
        transform.localPosition = curPos;
    }
    void Update () {
        // Hiding overrides every other rule, for hero and non-hero shadows alike.
        if(!show){
            sr.sprite = null;
            return;
        }
        if(isHero){
            if(Hero.obj.isGrounded || Scenario.obj.isCorner){
                sr.sprite = ground;            
            }else{
                sr.sprite = null;
            }
        }else{
            // When the parent has both a Jumpable and a Tile, only the Jumpable is consulted.
            if(jmp != null){
                if(!jmp.showShadow){
                    sr.sprite = null;
                    return;
                }
                if(!jmp.onAirVal){
                    sr.sprite = ground;            
                }else{
                    sr.sprite = null;
                }
            }
            else if(tile != null){
                if(tile.isActive){
                    sr.sprite = ground;            
                }else{
                    sr.sprite = null;
                }
            }
        }
    }
}
