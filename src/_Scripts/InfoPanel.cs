/*
 * Shows a definition's icon, localized name and description; showInfo activates or deactivates the
 * object together with all its children.
 */
using UnityEngine;

public class InfoPanel : MonoBehaviour
{
	[SerializeField] private UISprite icon;
	[SerializeField] private UILabel nameLabel;
	[SerializeField] private UILabel descriptionLabel;

	public void setupInfo(Definition def)
	{
		Localization loc = Localization.instance;
		icon.spriteName = def.GetAttributeValue("icon");
		// MakePixelPerfect resizes the sprite to match the new icon.
		icon.MakePixelPerfect();
		nameLabel.text = loc.Get(def.GetAttributeValue("name"));
		descriptionLabel.text = loc.Get(def.GetAttributeValue("Description"));
	}

	public void showInfo(bool show)
	{
		gameObject.SetActiveRecursively(show);
	}
}
