using UnityEngine;

public class ItemPanel : MonoBehaviour
{
	// how far the panel slides in when it shows
	[SerializeField] Vector3 showOffset = new Vector3(0f, 150f, 0f);
	[SerializeField] float slideTime = 0.3f;

	public bool isShowing;

	Vector3 hidePosition;

	void Awake()
	{
		hidePosition = transform.localPosition;
	}

	// the item button opens the panel, or closes it when it is open
	public void OnReleaseItemButton()
	{
		isShowing = !isShowing;
		TweenPosition tween = UITweener.Begin<TweenPosition>(gameObject, slideTime);
		tween.from = transform.localPosition;
		tween.to = isShowing ? hidePosition + showOffset : hidePosition;
	}
}
