/*
 * Base of the selection tab pages; validation passes unless a subclass overrides it.
 */
using UnityEngine;

public abstract class SelectPanel : MonoBehaviour
{
	public string TitleKey;
	protected UITabHost uiTabHost;

	public virtual bool ValidateSelectPage()
	{
		return true;
	}

	public abstract void Refresh();
}
