using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Base for on/off buttons; subclasses supply the setting through GetSettingsValue and
/// ToggleSettingsValue.
/// </summary>
public class ButtonToggle : ButtonFunction
{
    // custom the sprite for vibrating button
    // I don't know why the newly function don't work but custom sprite's working well
    public Sprite spriteOn;
    public Sprite spriteOnHover;
    public Sprite spriteOff;
    public Sprite spriteOffHover;

    // Start is called before the first frame update
    protected override void Start()
    {
        base.Start();
        UpdateUI();
    }

    private void UpdateUI()
    {
        // A false value shows the On sprites, so settings stored as "is off" read naturally.
        if (GetSettingsValue() == false)
        {
            button.image.sprite = spriteOn;
            SpriteState state = button.spriteState;
            // SpriteState is a struct; it must be copied, edited and assigned back for the pressed
            // sprite to apply.
            state.pressedSprite = spriteOnHover;
            button.spriteState = state;
        }
        else
        {
            button.image.sprite = spriteOff;
            SpriteState state = button.spriteState;
            state.pressedSprite = spriteOffHover;
            button.spriteState = state;
        }
    }

    // Update is called once per frame
    void Update()
    {
        
    }

    public override void OnClick()
    {
        base.OnClick();
        
        // Toggles the stored value before redrawing, so the sprites show the new state.
        ToggleSettingsValue();
        UpdateUI();
    }

    /// <summary>
    /// get the value from game setting to show the UI for tooglw
    /// </summary>
    /// <returns></returns>
    protected virtual bool GetSettingsValue()
    {
        return false;
    }

    /// <summary>
    /// change the game setting
    /// </summary>
    protected virtual void ToggleSettingsValue()
    {
    }
}
