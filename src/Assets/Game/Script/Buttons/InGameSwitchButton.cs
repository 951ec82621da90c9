using UnityEngine;

public class InGameSwitchButton : MonoBehaviour
{
	// the tutorial holds the switch until it shows the skills
	public bool disableSwitch;

	Transform summonControl;
	Transform skillControl;

	void Start()
	{
		summonControl = GameObject.Find("SummonControl").transform;
		skillControl = GameObject.Find("SkillControl").transform;
	}

	void OnClick()
	{
		if(!disableSwitch)
		{
			Switch();
		}
	}

	// the summon and skill buttons trade places: one set is on screen, the other off it
	public void Switch()
	{
		Vector3 position = summonControl.localPosition;
		summonControl.localPosition = skillControl.localPosition;
		skillControl.localPosition = position;
	}
}
