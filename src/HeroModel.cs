using UnityEngine;

/// <summary>
/// Hero Model
/// </summary>
public class HeroModel : MonoBehaviour {

    public int PackId, Id;
    public string Name, Descrip;
    public bool IsUnlocked, IsHidden, IsNew;
    public GameObject BgPrefab;
    public AudioClip RunSnd, HitSnd, JumpSnd;
    public int Price, priceLevel;
    public bool machineObtain; //this hero is obtained by machine=true

    public int specialEventID, specialUnlockID;
    public string Code;
}
