/*
 * Gift button handler: finds _ResultScreenController by name and calls BtnYellowColor with this Id
 * and the fixed type 2.
 */
using UnityEngine;
using UnityEngine.UI;

public class RibbonGiftVideoController : MonoBehaviour {
    public int Id;
    public Button Gift;

    public void ActivateGift() {
        GameObject go = GameObject.Find("_ResultScreenController");
        go.GetComponent<ResultScreenController>().BtnYellowColor(Id, 2);
    }
}
