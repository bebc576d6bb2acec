/*
 * Gift button handler: finds _ResultScreenController and calls BtnYellowColor with this Id and
 * ResultSR's TYPE as an int, so TIMED gives 1.
 */
using UnityEngine;
using UnityEngine.UI;

public class RibbonGiftController : MonoBehaviour {
    public int Id;
    public Button Gift;
    public ResultScreenRibbon ResultSR;

    public void ActivateGift() {
        GameObject go = GameObject.Find("_ResultScreenController");
        go.GetComponent<ResultScreenController>().BtnYellowColor(Id, (int)ResultSR.Type);
    }
}
