/*
 * Toggle button bound to the shared vibration setting; the base class picks sprites from the
 * setting and logs the button press.
 */
using UnityEngine;

public class ButtonVibration : ButtonToggle
{
    public override void OnClick()
    {
        base.OnClick();
        Debug.Log("OnClick");
    }

    protected override bool GetSettingsValue()
    {
        // True means vibration is off, so the base shows spriteOn while vibration is on.
        return GameData.GetSharedGamedata().isVibrationOff;
    }

    protected override void ToggleSettingsValue()
    {
        GameData gameData = GameData.GetSharedGamedata();
        gameData.isVibrationOff = !gameData.isVibrationOff;
        // The event suffix reflects the new state after the flip.
        FirebaseTracker.LogEventOldFirebase(VersionConfig.PREFIX + "button_vibrate_toggle_" + (gameData.isVibrationOff ? "off" : "on"));
        // new firebase event
        FirebaseTracker.LogPressButton("vibrate_" + (gameData.isVibrationOff ? "off" : "on"));
    }
}
