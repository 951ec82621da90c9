/*
 * Turns NGUI's hover, press, click and double-click messages into C# events. Each event passes
 * this GameObject, so one handler can serve many buttons. While the component is disabled, every
 * message is dropped and no event fires. mHighlighted keeps the last hover state seen while
 * enabled, and OnEnable uses it to resend hover after the component is re-enabled.
 */
using System;
using UnityEngine;

[AddComponentMenu("NGUI/Interaction/Button Event Dispatcher")]
public class UIButtonEventDispatcher : MonoBehaviour
{
	public delegate void EventHandler(GameObject sender);
	
	public event EventHandler ClickHandler;
	public event EventHandler MouseOverHandler;
	public event EventHandler MouseOutHandler;
	public event EventHandler PressHandler;
	public event EventHandler ReleaseHandler;
	public event EventHandler DoubleClickHandler;
	
	private bool mStarted = false;
	private bool mHighlighted = false;

	private void Start()
	{
		mStarted = true;
	}
	
	private void OnEnable()
	{
		// Runs only after Start and only if the pointer was over the button when it was last
		// enabled. UICamera.IsHighlighted then reports the current state, so a pointer that left
		// while the component was disabled raises MouseOut, and one still over it raises MouseOver
		// again.
		if(mStarted && mHighlighted)
			OnHover(UICamera.IsHighlighted(gameObject));
	}
	
	private void OnHover (bool isOver)
	{
		if (enabled)
		{
			if (isOver)
			{
				if(MouseOverHandler != null)
					MouseOverHandler(gameObject);
			}
			else
			{	
				if(MouseOutHandler != null)
					MouseOutHandler(gameObject);
			}
	
			// Updated only while enabled. A hover change that happens while disabled therefore
			// leaves the old value for OnEnable to check.
			mHighlighted = isOver;
		}
	}
	
	private void OnPress (bool isPressed)
	{
		if (enabled)
		{
			if (isPressed)
			{
				if(PressHandler != null)
					PressHandler(gameObject);
			}
			else
			{
				if(ReleaseHandler != null)
					ReleaseHandler(gameObject);
			}
		}
	}
	
	private void OnClick ()
	{
		if (enabled)
		{
			if (ClickHandler != null)
				ClickHandler(gameObject);
				
		}
	}
	
	private void OnDoubleClick ()
	{
		if (enabled)
		{
			if (DoubleClickHandler != null)
				DoubleClickHandler(gameObject);
			
		}
	}
}
