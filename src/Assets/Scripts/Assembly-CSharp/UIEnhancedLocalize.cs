/*
 * Localizes the UIWidget on this GameObject whenever the language changes. For a UILabel it loads
 * a per-language font resource, fetches the text, and scales the transform from lblSize. For a
 * UISprite it can swap the atlas and sprite name. Each lookup goes through Localization.Get, and a
 * failed resource load keeps the original font or atlas. mLanguage records the language already
 * applied, so repeated OnLocalize calls with the same language do nothing.
 */
using UnityEngine;
using System;

[AddComponentMenu("NGUI/UI/EnchancedLocalize")]
[RequireComponent(typeof(UIWidget))]
public class UIEnhancedLocalize : MonoBehaviour
{
	private string[] langOptions = new string[] {"English", "Japan","zh_Hant"};
	
	public string atlasKey;
	/// <summary>
	/// The setters add the "ats_", "img_" or "txt_" prefix only when it is missing: "hero" becomes
	/// "img_hero", and "img_hero" stays as it is. The public fields skip this, and a null value
	/// throws in StartsWith.
	/// </summary>
	public string AtlasKey
	{
		get{return atlasKey;}
		set
		{
			if(value.StartsWith("ats_"))atlasKey = value;
			else atlasKey = "ats_" + value;
		}
	}

	public string imageKey;
	public string ImageKey
	{
		get{return imageKey;}
		set
		{
			if(value.StartsWith("img_")) imageKey = value;
			else imageKey = "img_" + value;
		}
	}
	
	public string textKey;
	public string TextKey
	{
		get{return textKey;}
		set
		{
			if(value.StartsWith("txt_")) textKey = value;
			else textKey = "txt_" + value;
		}
	}

	public int[] lblSize;
	
	//if UIsprite is not pixel perfect, this is due to the sprite's padding conflict with localization
	//set this to false to disable the pixel perfect behavior at run time. 
	public bool makePixelPerfect = true;
	
	string mLanguage;
	bool mStarted = false;

	// When localization changes, re-localize this label
	void OnLocalize (Localization loc)
	{
		UIWidget widget = GetComponent<UIWidget>();
		UILabel lbl = widget as UILabel;
		UISprite widgetSprite = widget as UISprite;
		
		// Work is done only when the language differs from the last one applied. The first call
		// always runs because mLanguage starts null.
		if(mLanguage != loc.currentLanguage)
		{
			//store text key
			if(string.IsNullOrEmpty(mLanguage) && string.IsNullOrEmpty(textKey) && lbl != null)
			{
				// On the first localization, a label with no textKey uses its authored text as the
				// key. Later language changes then look up that key rather than already translated
				// text.
				textKey = lbl.text;
			}
			
			if(lbl != null)
			{
				//update text
				UIFont f = GetFontTextrure(loc, lbl.font);
				lbl.font = f;
				
				// With no textKey, the widget's GameObject name is the lookup key.
				string localizedText = string.IsNullOrEmpty(textKey) ? loc.Get(widget.name) : loc.Get(textKey);
				lbl.text = localizedText;
				
				AdjustLangStyle(lbl);
			}
			else if(widgetSprite != null)
			{
				//update sprite atlas & name
				UIAtlas atlas = GetAltasTextrure(loc, widgetSprite.atlas);
				widgetSprite.atlas = atlas;
				
				// With no imageKey, the sprite keeps its current name. Only the atlas may change.
				string newSpriteName = string.IsNullOrEmpty(imageKey) ? widgetSprite.spriteName : loc.Get(imageKey);
				widgetSprite.spriteName = newSpriteName;
				
				if(makePixelPerfect)
					widgetSprite.MakePixelPerfect();
			}
			
			//store current language
			mLanguage = loc.currentLanguage;
		}
	}
	/// <summary>
	/// Uses the current font's name as a localization key. The looked-up value is the Resources
	/// path of a prefab that holds the replacement UIFont. Any exception, such as a load that
	/// returns no object, is logged and the original font is kept.
	/// </summary>
	UIFont GetFontTextrure(Localization loc, UIFont originalAtlas)
	{
		try
		{
			GameObject destAtalsObject = (GameObject)Resources.Load(loc.Get(originalAtlas.name));
			UIFont newFont =  destAtalsObject.GetComponent<UIFont>();
			return newFont;
		}
		catch(System.Exception e){
			Debug.Log("** Exception : fail to load Font, key: " + originalAtlas.name + ", value: " + loc.Get(originalAtlas.name) + ", " + e.Message);
		}
		
		return originalAtlas;
	}
	UIAtlas GetAltasTextrure(Localization loc, UIAtlas originalAtlas)
	{
		try
		{
			// The atlas is swapped only when atlasKey is set. Otherwise the sprite stays on its
			// current atlas.
			if(!string.IsNullOrEmpty(atlasKey))
			{
				GameObject destAtalsObject = (GameObject)Resources.Load(loc.Get(atlasKey));
				UIAtlas newAtlas = destAtalsObject.GetComponent<UIAtlas>();
				return newAtlas;

			}
		}
		catch(System.Exception){
			Debug.Log("** Exception : fail to load Altas, key: " + atlasKey + ", value: " + loc.Get(atlasKey));
		}
		return originalAtlas;
	}


	/// <summary>
	/// After the first Start, re-enabling re-applies localization. Because of the mLanguage check,
	/// this changes something only if the language switched while the component was disabled.
	/// </summary>
	void OnEnable () { if (mStarted && Localization.instance != null) OnLocalize(Localization.instance); }

	void Start ()
	{
		// Manager.LoadManager is called before any localization in this component.
		Manager.LoadManager ();
		mStarted = true;
		if (Localization.instance != null) OnLocalize(Localization.instance);
	}
	
	
	void AdjustLangStyle(UILabel lbl)
	{
		// lblSize lines up index by index with Localization.instance.languages, so entry i is the
		// uniform scale for language i. For example, lblSize {1, 2} with the second language
		// active sets localScale to (2, 2, 2). With no match, the scale is left alone.
		for(int i = 0 ; i<lblSize.Length;i++)
		{
			if(Localization.instance.currentLanguage == Localization.instance.languages[i].name)
			{
				transform.localScale = new Vector3(lblSize[i],lblSize[i],lblSize[i]);
			}
		}
	}

}
