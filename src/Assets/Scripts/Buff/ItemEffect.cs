using UnityEngine;

//the icon of an item buff, shown beside the life bar while the buff lasts
public class ItemEffect : MonoBehaviour {

	[SerializeField] private UISprite icon;

	public void SetupEffect(string spriteName) {
		icon.spriteName = spriteName;
		icon.MakePixelPerfect();
	}

	public void EndBuff() {
		Destroy(gameObject);
	}
}
