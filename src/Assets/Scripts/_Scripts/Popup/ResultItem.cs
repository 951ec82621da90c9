/*
 * Exposes the icon sprite that a result popup entry shows, set in the Inspector.
 */
using UnityEngine;

public class ResultItem : MonoBehaviour
{
    [SerializeField]
    private UISprite itemIcon;

    public UISprite ItemIcon
    {
        get { return itemIcon; }
    }
}
