/*
 * Wires a fixed row of language buttons, by index, to the languages the localization supports.
 * Each enable relabels the buttons in their own language's font, marks the current one and hides
 * the extra buttons. A click on a different language saves the choice, switches the localization
 * and reloads the option scene.
 */
using UnityEngine;

public class LanguageButtonControl : UnityEngine.MonoBehaviour {
	
	[SerializeField]
	private UIButtonEventDispatcher[] langButtonDispatchers; // 언어 선택 버튼
	[SerializeField]
	private UISprite currentLangBar;
	
	void OnEnable ()
	{
		// Handlers are removed before being added again so repeated enables do not subscribe a
		// button twice; removing one that was never added does nothing.
		foreach( UIButtonEventDispatcher dispatcher in langButtonDispatchers) {
			dispatcher.ClickHandler -= HandleLanguageButtonClick;
		}
		
		// 게임이 지원하는 언어 버튼 활성화
		for( int i = 0; i < langButtonDispatchers.Length; ++i ) {
			
			if( i < Localization.instance.languages.Length ) {
				// 언어버튼 활성화 : 클릭 이벤트 넣기
				langButtonDispatchers[i].ClickHandler += HandleLanguageButtonClick;
				
				// 버튼 라벨 설정
				UILabel tLabel = langButtonDispatchers[i].GetComponentInChildren<UILabel>();
				if( tLabel != null ) {
					
					// 지정된언어 폰트로 변경
					GameObject fontRes = (GameObject)Resources.Load( Localization.instance.Get("ThorTxt_Small_en",i) );
					if( fontRes != null ) {
						tLabel.font = fontRes.GetComponent<UIFont>();
					}
					
					// 언어명으로 변경
					tLabel.text = Localization.instance.Get("txt_Eng",i); 
				}
				
				// 현재언어 표시
				if( Manager.UserProfileManager.CurrentLanguage == (GameLanguage)i ) {
					// The marker bar sits 40 units below the current language's button.
					currentLangBar.cachedTransform.localPosition = langButtonDispatchers[i].transform.localPosition + new Vector3(0, -40 , 0);
				}
				
			} else {
				// 언어버튼 비 활성화
				langButtonDispatchers[i].gameObject.SetActiveRecursively( false );
			}
		}
		
		
	}
	
	private void HandleLanguageButtonClick( GameObject sender ) {
		// 주어진 배열 검색
		for( int i =0; i < langButtonDispatchers.Length; ++i ) {
			
			if( sender == langButtonDispatchers[i].gameObject ) {
				
				// Clicking the language already in use does nothing.
				if( Manager.UserProfileManager.CurrentLanguage != (GameLanguage)i) {
					OnSelectedLanguage( i );
				}
				return;
			}
		}
	}
	
	private void OnSelectedLanguage( int langIndex ) {
		Manager.UserProfileManager.CurrentLanguage = (GameLanguage) langIndex;
		Localization.instance.currentLanguage = System.Enum.GetName(typeof(GameLanguage), Manager.UserProfileManager.CurrentLanguage);
		
		Manager.SceneManager.LoadSceneWithLoadingScreen(Scene.Option);
	}
}
