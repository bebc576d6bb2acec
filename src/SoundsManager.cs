/*
 * Plays one-shot sound effects through a single 2D AudioSource that the component adds to itself,
 * and mutes or unmutes a separate looping steps source. Awake publishes the instance in the static
 * obj field and creates the source. Start reads the SFX preference. Every named play method
 * funnels into MakeSound, which drops the clip while effects are off.
 */
using UnityEngine;

public class SoundsManager : MonoBehaviour {
    //---------------------------------
    // INITIALIZE
    //---------------------------------
    public static SoundsManager obj;
    void Awake(){
        obj = this;
        // spatialBlend 0 makes the source fully 2D, so the volume does not depend on where the
        // camera or this object sits.
        audioSrc = this.gameObject.AddComponent<AudioSource>();	
		audioSrc.spatialBlend = 0.0f;
    }
    void Start () {
        checkSettings();
    }
    void OnDestroy(){
        // Clearing obj stops callers from reaching a destroyed manager through the static field.
        obj = null;
    }
    public void checkSettings(){
        // A stored 0, which is also the default when the key is missing, means effects are on, and
        // any other value means off. This is why a fresh install starts with sound.
        int _val = PlayerPrefs.GetInt("SFX",0);
		if(_val == 0)
			isSFXActive = true;
		else
			isSFXActive = false;
    }

    //---------------------------------
    // AUDIO
    //---------------------------------
    public AudioSource steps;
    private AudioSource audioSrc;
    public bool isSFXActive = true;

    //sounds game
    public AudioClip jump;
    public AudioClip hitEnemy;
    public AudioClip getHit;
    public AudioClip cornerChange;
    public AudioClip coin;
    public AudioClip click;
    public AudioClip giftReceived;
    public AudioClip machineLeverPull;
    public AudioClip machinePreparingPrize;
    public AudioClip machineCapsuleOut;
    public AudioClip newPrize;
    public AudioClip resultBanner;
    

    //game
    public void playJump(){
        MakeSound(jump);
    }
    public void playHitEnemy(){
        MakeSound(hitEnemy);
    }
    public void playGetHit(){
        MakeSound(getHit);
    }
    public void playCornerChange(){
        MakeSound(cornerChange);
    }
    public void playCoin(){
        MakeSound(coin);
    }
    public void ClickSound(){
        MakeSound(click);
    }
    public void GiftReceivedSound(){
        MakeSound(giftReceived);
    }
    public void machineLeverPullSound(){
        MakeSound(machineLeverPull);
    }
    public void machinePreparingPrizeSound(){
        MakeSound(machinePreparingPrize);
    }
    public void machineCapsuleOutSound(){
        MakeSound(machineCapsuleOut);
    }
    public void NewPrizeSound(){
        MakeSound(newPrize);
    }
    public void ResultBannerSound(){
        MakeSound(resultBanner);
    }
    
    //FUNCTIONS
    public void MakeSound(AudioClip _originalClip){
        if(!isSFXActive)
            return;

        // PlayOneShot lets several clips overlap on the one source instead of cutting each other
        // off.
        audioSrc.PlayOneShot(_originalClip);
    }
    public void enableSteps(bool _enable){
        // Steps play only when the caller enables them and effects are on, so enableSteps(true)
        // still mutes them while SFX is off.
        steps.mute = !_enable || !isSFXActive;
    }
}
