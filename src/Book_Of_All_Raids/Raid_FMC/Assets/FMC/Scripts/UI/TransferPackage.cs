/*
 * A package that trades gems for coins. SetupPackage keeps the caller's handler, parses the price
 * as the gem cost and the quantity as the coin count, and shows both. A click passes the two
 * numbers to that handler.
 */
using UnityEngine;

public class TransferPackage : MonoBehaviour
{
    public delegate void TransferHandler(int gemNum, int coinNum);

    [SerializeField]
    private UISprite icon;
    [SerializeField]
    private UILabel coinLabel;
    [SerializeField]
    private UILabel gemLabel;

    private TransferHandler transferHandler;
    private int gemNum;
    private int coinNum;

    // a coin package gives its quantity of coins for its price in gems
    public void SetupPackage(Definition def, TransferHandler handler)
    {
        transferHandler = handler;
        // int.Parse throws FormatException when the attribute is not an integer; a price of "50"
        // gives a cost of 50 gems.
        gemNum = int.Parse(def.GetAttributeValue(PackageConfiguration.KEY_PRICE));
        coinNum = int.Parse(def.GetAttributeValue(PackageConfiguration.KEY_QUANTITY));
        icon.spriteName = def.GetAttributeValue(PackageConfiguration.KEY_ICON);
        gemLabel.text = gemNum.ToString();
        coinLabel.text = coinNum.ToString();
    }

    void OnClick()
    {
        transferHandler(gemNum, coinNum);
    }
}
