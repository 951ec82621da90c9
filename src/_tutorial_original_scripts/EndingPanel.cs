/*
 * Shows the ending message with the selected hero's localized name, and renders only the hero
 * sprite matching that hero.
 */
using UnityEngine;

public class EndingPanel : MonoBehaviour
{
	[SerializeField]private UILabel endingMessage;
	[SerializeField]private GameObject[] heroSprite;
	
	public void Start (){
		Localization localize = Localization.instance;
		string userHero = Manager.UserProfileManager.GetSelectedHero();
		Definition heroConfig = Manager.ArmyUnitConfig.GetDefinitionByInternalKey(userHero);
		string nameKey = heroConfig.GetAttributeValue("name");
		endingMessage.text = string.Format(localize.Get("txt_EndMessage"),localize.Get(nameKey));
		
		// The digits after the four-character prefix select the sprite; for example, "Hero2" gives
		// index 1.
		int i = int.Parse(userHero.Substring(4))-1;
		for(int n=0; n<heroSprite.Length; n++){
			if(n == i){
				Debug.Log("true"+ n);
				heroSprite[i].gameObject.renderer.enabled = true;			
			}
			else{
				Debug.Log("false"+ n);
				heroSprite[n].gameObject.renderer.enabled = false;
			}
		}
	}
	
}
