/*
 * Buys the product whose ID was last passed to LoadData when the button is pressed, and shows that
 * product's localized price.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;
using UnityEngine.Purchasing;

public class ButtonShop : MonoBehaviour
{
    private string productID;
    public Text text;
    
    private Button button;

    private void Awake()
    {
        button = GetComponent<Button>();
        // Without a Button component no click listener is added, so LoadData only updates the
        // price text.
        if (button)
        {
            button.onClick.AddListener(delegate ()
            {
                // productID is read at click time, so LoadData can run after Awake.
                GlobalServices.shareInstance.inAppPurchaser.BuyProductID(productID);
            });
        }
    }

    // Start is called before the first frame update
    void Start()
    {
        
    }

    // Update is called once per frame
    void Update()
    {
        
    }

    public void LoadData(string productIDVal)
    {
        productID = productIDVal;
        Product product = GlobalServices.shareInstance.inAppPurchaser.GetProduct(productID);
        if (product != null)
        {
            // If the product is not found, the text keeps its previous value.
            text.text = product.metadata.localizedPriceString;
        }
    }
}
