/*
 * When its add-hat animation finishes, tells the hex or square game controller, chosen by the
 * shared isHex flag.
 */
using UnityEngine;
using UnityEngine.UI;

public class MagicHatAdd : MonoBehaviour
{
	public Text textMessage;
	public Text textNumHat;

	void Start()
	{
	}

	void Update()
	{

	}

	public void DidRunAnimation()
	{
		if (GameData.GetSharedGamedata().isHex)
		{
			GameControllerHex.instance.DidRunAnimationAddMagicHat();
		}
		else
		{
			GameController.instance.DidRunAnimationAddMagicHat();
		}
	}
}
