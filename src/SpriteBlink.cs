/*
 * Makes a sprite blink by flipping its renderer on and off every blinkTime seconds while blink is
 * set, and forces the renderer back on when blink is cleared.
 */
using UnityEngine;

public class SpriteBlink : MonoBehaviour {
    public SpriteRenderer sprRender;
    public bool blink;
    private bool isShow = true;
    private float curTime = 0;
    public float blinkTime = 0.2f;
	// Update is called once per frame
	void Update () {
        if(sprRender == null)
            return;

        if(!blink){
            sprRender.enabled = true;
            return;
        }

        curTime += Time.deltaTime;
        // With blinkTime 0.2 the sprite flips about five times a second, so it shows for 0.2 s and
        // hides for 0.2 s.
        if(curTime >= blinkTime){
            sprRender.enabled = isShow = !isShow;
            curTime = 0;
        }
    }
}
