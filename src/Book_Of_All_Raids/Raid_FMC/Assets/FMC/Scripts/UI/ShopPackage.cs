/*
 * A shop entry for one package. SetupPackage looks up the package definition by key and fills the
 * icon, quantity and price with its attributes as given. A click asks Manager.M2Wrapper to buy
 * that stored package.
 */
using UnityEngine;

public class ShopPackage : MonoBehaviour
{
    [SerializeField]
    private UISprite icon;
    [SerializeField]
    private UILabel quantityLabel;
    [SerializeField]
    private UILabel priceLabel;

    private string packageKey;

    public void SetupPackage(string packageKey)
    {
        this.packageKey = packageKey;
        Definition def = Manager.PackageConfig.GetDefinitionByInternalKey(packageKey);
        icon.spriteName = def.GetAttributeValue(PackageConfiguration.KEY_ICON);
        quantityLabel.text = def.GetAttributeValue(PackageConfiguration.KEY_QUANTITY);
        priceLabel.text = def.GetAttributeValue(PackageConfiguration.KEY_PRICE);
    }

    void OnClick()
    {
        Manager.M2Wrapper.PurchasePackage(packageKey);
    }
}
