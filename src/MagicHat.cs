using UnityEngine;
using UnityEngine.UI;

public class MagicHat : MonoBehaviour
{
    public Image magicHatImage;
    public SpriteRenderer magicWandSR;
    public SpriteRenderer numHatBoxSR;

    // Start is called before the first frame update
    void Start()
    {
        
    }

    // Update is called once per frame
    void Update()
    {
        
    }

    /// <summary>
    /// Dims the hat image, wand and counter box together by setting each to white at half alpha;
    /// nothing here restores the colour.
    /// </summary>
    public void Disable() {
        this.magicHatImage.color = this.magicWandSR.color = this.numHatBoxSR.color = new Color(1, 1, 1, 0.5f);
    }
}
