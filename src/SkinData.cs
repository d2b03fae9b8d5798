/*
 * Gives a tile background colour: light gray in day mode or dark gray otherwise when
 * isHaveBgrColor is set, and white when it is not. Both constructors ignore their arguments.
 */
using UnityEngine;

public class SkinData
{
    private Sprite bgrSprite;
    private Sprite blockSprite;
    public bool isHaveBgrColor = false;

    private static Sprite tileSpritePrefab;
    private static Sprite tileSpriteBgrPrefab;

    public SkinData(string blockNameVal) {
    }

	public SkinData(string blockNameVal, string blockDayNameVal, string bgrNameVal, string bgrDayNameVal) 
		{
	}

	public Color GetBgrColor() {
		if (this.isHaveBgrColor) {
			if (ThemeModeController.IsDayMode())
				return Utilities.hexToColor ("#DADADA");
			else
				return Utilities.hexToColor ("#444444");
		} else{
			return Color.white;
		}
	}
}
