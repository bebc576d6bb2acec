/*
 * Shakes the camera for a short moment once enableShake is set (CameraBhvr.shake sets it when the hero is hit):
 * the camera jumps around the spot where it stood, then goes back there and the flag is cleared.
 */
using UnityEngine;

public class CameraShake : MonoBehaviour {
    public bool enableShake;
    public float shakeTime = 0.3f;
    public float shakeAmount = 0.1f;
    private bool isShaking;
    private float curTime;
    private Vector3 restPos;

    void Update () {
        if(!enableShake)
            return;

        if(!isShaking){
            isShaking = true;
            curTime = 0;
            restPos = transform.localPosition;
        }

        curTime += Time.deltaTime;
        if(curTime >= shakeTime){
            transform.localPosition = restPos;
            isShaking = false;
            enableShake = false;
            return;
        }

        Vector3 pos = restPos;
        pos.x += Random.Range(-shakeAmount, shakeAmount);
        pos.y += Random.Range(-shakeAmount, shakeAmount);
        transform.localPosition = pos;
    }
}
