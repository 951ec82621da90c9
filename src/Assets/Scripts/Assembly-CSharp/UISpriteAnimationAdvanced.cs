using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Very basic sprite animation. Doesn't support per-frame offsets nor timings, but is fast.
/// </summary>

[AddComponentMenu("NGUI/UI/Sprite Animation Advanced")]
[RequireComponent(typeof(UISprite))]
public class UISpriteAnimationAdvanced : MonoBehaviour
{
	public AnimationMode mode;
	public int mFPS = 30;
	public string mPrefix = string.Empty;
	/// <summary>
	/// With loop off, playback holds the end frame and disables the component.
	/// </summary>
	public bool loop = true;
	
	private bool reverse = false;
	private UISprite mSprite;
	private float mDelta = 0f;
	private int mIndex = 0;
	private List<string> mSpriteNames = new List<string>();

	public enum AnimationMode
	{
		Normal,
		Reverse,
		PingPong,
	}
	/// <summary>
	/// Number of frames played per second.
	/// </summary>

	public int framesPerSecond { get { return mFPS; } set { mFPS = value; } }

	/// <summary>
	/// Sprite name prefix used to filter out the sprites.
	/// </summary>

	public string namePrefix { get { return mPrefix; } set { if (mPrefix != value) { mPrefix = value; RebuildSpriteList(); } } }

	/// <summary>
	/// Rebuild the sprite list first thing.
	/// </summary>

	void Start ()
	{
		RebuildSpriteList();
	}

	/// <summary>
	/// Advance the sprite animation process.
	/// </summary>

	void Update ()
	{
		// Animation doesn't work if there are less than 2 frames to play
		if (mSpriteNames.Count > 1 && Application.isPlaying)
		{
			mDelta += Time.deltaTime;
			// rate is the number of seconds per frame: 30 fps gives about 0.033. With mFPS at 0 or
			// below, every Update advances one frame.
			float rate = mFPS > 0f ? 1f / mFPS : 0f;

			if (rate < mDelta)
			{
				// Only one frame's time is taken off, so after a long hitch the animation catches
				// up by one frame per Update.
				mDelta = (rate > 0f) ? mDelta - rate : 0f;
				switch (mode)
				{
					case AnimationMode.Normal:
						// Play the next frame in line
						if (++mIndex >= mSpriteNames.Count)
						{
							if(!loop)
							{
								mIndex = mSpriteNames.Count-1;
								enabled = false;
							}
							else{
								mIndex = 0;
							}
						}
						break;
					
					case AnimationMode.Reverse:
						// Play the previous frame
						if (--mIndex < 0)
						{
							if(!loop)
							{
								mIndex = 0;
								enabled = false;
							}
							else{
								mIndex = mSpriteNames.Count - 1;
							}
						}
						break;
					
					case AnimationMode.PingPong:
						// If ping-pong, we don't want to play the last frame twice in a row, so we do some math
						if (!reverse)
						{							
							if (++mIndex >= mSpriteNames.Count)
							{
								// Example with 4 frames: 0,1,2,3,2,1,0,1... The turn skips
								// repeating frame 3.
								mIndex = mSpriteNames.Count - 2;
								reverse = true;
							}
						}
						else
						{
							if (--mIndex <= 0)
							{
								// Without loop, ping-pong stops at frame 0 after one round trip.
								if(!loop)
								{
									reverse = false;
									mIndex = 0;
									enabled = false;
								}
								else{
									reverse = false;
									mIndex = 0;
								}

							}
						}
						break;
				}
				
				// Update the sprite
				mSprite.spriteName = mSpriteNames[mIndex];
				// Resizes the widget to the new frame's pixel size.
				mSprite.MakePixelPerfect();
			}
		}
	}

	/// <summary>
	/// Return the list of sprites that match the requirement.
	/// </summary>

	void RebuildSpriteList ()
	{
		// Grab the sprite
		if (mSprite == null) mSprite = GetComponent<UISprite>();
		
		// Clear the previous sprite list
		mSpriteNames.Clear();

		// Only when a valid atlas has been specified
		if (mSprite != null && mSprite.atlas != null)
		{
			List<UIAtlas.Sprite> sprites = mSprite.atlas.spriteList;

			// Find all sprites that match this prefix
			for (int i = 0, imax = sprites.Count; i < imax; ++i)
			{
				UIAtlas.Sprite sprite = sprites[i];

				// An empty prefix takes every sprite in the atlas.
				if (string.IsNullOrEmpty(mPrefix) || sprite.name.StartsWith(mPrefix))
				{
					// Frame order comes from sorting the names, so numbers need zero padding:
					// "run10" sorts before "run2".
					mSpriteNames.Add(sprite.name);
				}
			}
			
			// Sort the names alphabetically
			mSpriteNames.Sort();
		}
		
		// Reset the frame index
		if(mode == AnimationMode.Reverse)
		{
			// Reverse starts from the last frame.
			mIndex = mSpriteNames.Count-1;
		}else
			mIndex = 0;

	}
	

	/// <summary>
	/// Only the index and direction are reset. The shown sprite changes on the next frame step.
	/// </summary>
	public void Reset ()
	{
		reverse = false;
		if(mode == AnimationMode.Reverse)
		{
			mIndex = mSpriteNames.Count-1;
		}else
			mIndex = 0;
	}
	public void Stop ()
	{
		// Shows frame 0 whatever the mode. With fewer than two frames it does nothing.
		if (mSpriteNames.Count > 1 && Application.isPlaying)
		{
			reverse = false;
			enabled = false;
			mSprite.spriteName = mSpriteNames[0];
			mSprite.MakePixelPerfect();
		}
	}
	public void Play(bool reset)
	{
		if(reset) Reset();
		// Play restarts Update even after a non-looping run has disabled the component.
		enabled = true;
	}
}
