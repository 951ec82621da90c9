using UnityEngine;
using System.Collections.Generic;

public class PanelManager : MonoBehaviour {

	[SerializeField] private UISprite screenPlane;
	public float fadeDuration = 0.5f;

	private GameObject screenPlaneClone;
	private TweenAlpha tweenAlpha;
	private Dictionary<string, UIPanelGroup> panels = new Dictionary<string, UIPanelGroup>();
	private List<string> panelSequence = new List<string>();

	//The screen plane that covers the screen while a scene fades, kept under the Manager through loads
	public GameObject ScreenPlaneClone
	{
		get {
			if(screenPlaneClone == null)
			{
				screenPlaneClone = (GameObject)Instantiate(screenPlane.gameObject);
				screenPlaneClone.transform.parent = transform;
				screenPlaneClone.SetActiveRecursively(false);
			}
			return screenPlaneClone;
		}
	}

	public TweenAlpha TweenAlpha
	{
		get {
			if(tweenAlpha == null)
			{
				tweenAlpha = ScreenPlaneClone.GetComponent<TweenAlpha>();
				tweenAlpha.enabled = false;
			}
			return tweenAlpha;
		}
	}

	public void AddPanel(string panelName, UIPanelGroup panel)
	{
		panelSequence.Remove(panelName);
		panelSequence.Add(panelName);
		panels[panelName] = panel;
	}

	public void CloseLastPanel()
	{
		while(panelSequence.Count > 0)
		{
			string panelName = panelSequence[panelSequence.Count - 1];
			UIPanelGroup panel = panels[panelName];
			panelSequence.RemoveAt(panelSequence.Count - 1);
			panels.Remove(panelName);
			if(panel != null)
			{
				panel.Hide();
				return;
			}
		}
	}

	public void ResetPanelManager()
	{
		panels.Clear();
		panelSequence.Clear();
	}

	//Fade the screen plane in (to opaque), then call back the receiver
	public void FadeIn(GameObject receiver, string callback)
	{
		Fade(0f, 1f, receiver, callback);
	}

	//Fade the screen plane out (to clear), then call back the receiver
	public void FadeOut(GameObject receiver, string callback)
	{
		Fade(1f, 0f, receiver, callback);
	}

	void Fade(float from, float to, GameObject receiver, string callback)
	{
		ScreenPlaneClone.SetActiveRecursively(true);
		TweenAlpha.from = from;
		TweenAlpha.to = to;
		TweenAlpha.duration = fadeDuration;
		TweenAlpha.eventReceiver = receiver;
		TweenAlpha.callWhenFinished = callback;
		TweenAlpha.Reset();
		TweenAlpha.enabled = true;
	}
}
