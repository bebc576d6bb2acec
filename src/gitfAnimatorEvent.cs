/*
 * Forwards parameterless calls, such as animation events, to the assigned ResultScreenController:
 * one call activates the gift, and each of the others plays a single MachineSounds entry passed as
 * its int value.
 */
using UnityEngine;

public class gitfAnimatorEvent : MonoBehaviour
{
    public ResultScreenController RSController;

    public void CallActivation()
    {
        RSController.ActivateGift();
    }

    public void MachineLeverPull()
    {
        RSController.MachineSound((int)ResultScreenController.MachineSounds.MachineLeverPull);
    }

    public void MachinePreparingPrize()
    {
        RSController.MachineSound((int)ResultScreenController.MachineSounds.MachinePreparingPrize);
    }

    public void MachineCapsuleOut()
    {
        RSController.MachineSound((int)ResultScreenController.MachineSounds.MachineCapsuleOut);
    }

}
