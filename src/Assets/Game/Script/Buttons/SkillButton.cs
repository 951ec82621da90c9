/*
 * A button for one of the summoned hero's special attacks. SetupButton binds its definition and
 * index, and lock, disable or a running cooldown fill block clicks. Outside PVP a click fires the
 * skill at once. In PVP a click sends a special-attack request: the host fires at once, while the
 * client waits for the host's response, which HandleResponseSpecialAttack matches by index.
 * UseSkill reads the skill level from the profile, fires the attack, starts the cooldown fill from
 * the skill's attackCoolDown and notifies skillActivedHandler.
 */
using UnityEngine;
using System;
using System.Collections;

public class SkillButton : MonoBehaviour, IComparable
{
	public delegate void SkillActivedHandler(int spIndex);

	private const string LOCK_ICON_NAME = "icon_lock";

	[SerializeField] UIFilledImageButton filledButton;
	[SerializeField] UISprite debuffIcon;
	[SerializeField] TweenAlpha debuffTweenAlpha;

	public SkillActivedHandler skillActivedHandler;

	Definition spDef;
	int spIndex;
	bool disabled;
	bool locked;
	UnitManager unitManager;
	PlayMakerFSM gameCoreFsm;

	public UIFilledImageButton FilledButton
	{
		get{return filledButton;}
	}

	void Start()
	{
		GameObject gameCore = GameObject.Find("GameCore");
		unitManager = gameCore.GetComponent<UnitManager>();
		gameCoreFsm = gameCore.GetComponent<PlayMakerFSM>();
		if(Manager.UserProfileManager.GetSelectedProfile().GameMode == GamePlayMode.PVP)
		{
			// Only PVP needs the host's responses, so the handler is subscribed only then.
			Manager.PhotonNetworkManager.CustomEventHandler += HandleResponseSpecialAttack;
		}
	}

	public int CompareTo(object obj)
	{
		// Orders buttons by GameObject name with an ordinal comparison, so "Skill1" comes before
		// "Skill2"; comparing with anything but a SkillButton throws InvalidCastException.
		return string.CompareOrdinal(name, ((SkillButton)obj).name);
	}

	public void SetupButton(Definition spDef, int index)
	{
		this.spDef = spDef;
		spIndex = index;
		filledButton.SetIcon(spDef.GetAttributeValue("icon"));
		filledButton.TriggerButton(false);
	}

	public void LockButton()
	{
		locked = true;
		filledButton.SetIcon(LOCK_ICON_NAME);
	}

	public void UnLockButton()
	{
		locked = false;
		// The skill icon comes back only once SetupButton has bound a definition.
		if(spDef != null)
		{
			filledButton.SetIcon(spDef.GetAttributeValue("icon"));
		}
	}

	public void DisableButton(bool disable)
	{
		disabled = disable;
		filledButton.allowPress = !disable;
	}

	public void PlayDebuffEffect(bool trigger)
	{
		debuffIcon.enabled = trigger;
		// Reset before enabling makes the tween start over from its beginning.
		debuffTweenAlpha.Reset();
		debuffTweenAlpha.enabled = trigger;
	}

	void OnClick()
	{
		if(!enabled || locked || disabled || spDef == null || filledButton.filling)
		{
			return;
		}
		Hero hero = unitManager.SummonedHero;
		if(hero == null || hero.IsDead || gameCoreFsm.FsmVariables.GetFsmBool("freezeSkill").Value)
		{
			return;
		}
		if(Manager.UserProfileManager.GetSelectedProfile().GameMode == GamePlayMode.PVP)
		{
			Hashtable evData = new Hashtable();
			evData.Add((int)ParamKeySPAttack.SPIndex, spIndex);
			evData.Add((int)ParamKeySPAttack.Position, hero.transform.position);
			if(Manager.PhotonNetworkManager.IsHost())
			{
				evData.Add((int)ParamKeyBasic.Sender, EventSender.Host);
				UseSkill(hero);
			}
			else
			{
				// the host answers before the skill goes off
				evData.Add((int)ParamKeyBasic.Sender, EventSender.Client);
			}
			Manager.RequestManager.SendRequestSpecialAttack(evData);
		}
		else
		{
			UseSkill(hero);
		}
	}

	void UseSkill(Hero hero)
	{
		string key = hero.SpDef[spIndex].Key;
		UserProfile userProfile = Manager.UserProfileManager.GetSelectedProfile();
		// A skill with no level in the profile counts as level 1; otherwise a LevelNum of "3"
		// gives level 3.
		int spLevel = userProfile.SPLevel.ContainsKey(key) ? int.Parse(userProfile.SPLevel[key].LevelNum) : 1;
		hero.DoHeroSPAttack(spIndex, spLevel);

		// SkillCoolDownBuff changes the hero's attackCoolDown
		string coolDown = (string)hero.SpDef[spIndex].AttributeMap["attackCoolDown"];
		filledButton.FillDuration = coolDown == null ? 0f : float.Parse(coolDown);
		filledButton.TriggerButton(true);

		if(skillActivedHandler != null)
		{
			skillActivedHandler(spIndex);
		}
	}

	public void HandleResponseSpecialAttack(byte eventCode, Hashtable evData)
	{
		if(!Manager.ResponseManager.CheckCustomResponseCode(CustomResponse.SpecialAttack, evData))
		{
			return;
		}
		// Every subscribed button hears each response, and only the one whose spIndex matches
		// fires.
		if(!evData.Contains((int)ParamKeySPAttack.SPIndex) || (int)evData[(int)ParamKeySPAttack.SPIndex] != spIndex || spDef == null)
		{
			return;
		}
		Hero hero = unitManager.SummonedHero;
		if(hero == null || hero.IsDead)
		{
			return;
		}
		UseSkill(hero);
	}
}
