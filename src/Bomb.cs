/*
 * Exposes the Text on which a bomb object shows its countdown.
 */
using UnityEngine;
using UnityEngine.UI;

public class Bomb : MonoBehaviour
{
    public Text textBombCount;
    void Start()
    {
        
    }

    void Update()
    {
        
    }
}
