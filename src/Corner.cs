/*
 * Only colliders tagged Player count: entering marks the scenario as at a corner, blocks hero
 * jumping and clears colliders for this tile's line, while leaving resets both flags.
 */
using UnityEngine;

public class Corner : MonoBehaviour
{
    private int id = -1;

    void OnTriggerEnter2D(Collider2D _col)
    {
        if (_col.gameObject.tag != "Player")
            return;
        Scenario.obj.isCorner = true;
        Hero.obj.canJump = false;
        id = (gameObject.GetComponent("Tile") as Tile).lineId;
        Scenario.obj.clearColliders(id);
    }

    void OnTriggerExit2D(Collider2D _col)
    {
        if (_col.gameObject.tag != "Player")
            return;
        // Exit does not restore the cleared colliders; it only resets the two flags.
        Scenario.obj.isCorner = false;
        Hero.obj.canJump = true;
    }
}
