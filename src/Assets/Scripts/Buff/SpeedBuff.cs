/*
 * Multiplies the move speed of every unit in the owner side's spawn list and restores the recorded
 * speeds on reset, showing an item effect under that side's life bar meanwhile. Awake records the
 * speed of each unit already spawned, and UpdateValue records later spawns on first sight, so each
 * unit is scaled from its first recorded speed rather than an already buffed one. The spawn list
 * is looked up again on every update and reset.
 */
using UnityEngine;
using System.Collections.Generic;

public class SpeedBuff : Buff {

	protected const string RESOURCE_EFFECT = "Prefabs/Effects/Item/ItemEffect";

	private Character character;
	private float originalSpeed;
	private UnitManager unitManager;
	private Dictionary<string, Character> currentSpawnList;
	private Dictionary<string, float> resetSpawnList;
	protected exSpriteAnimation effectAnimation;
	
	private ItemEffect itemEffect;
    private InGamePanel inGamePanel;

	protected override void Awake() {
		base.Awake();
		character = GetComponent<Character>();
		unitManager = GameObject.Find("GameCore").GetComponent<UnitManager>();
		inGamePanel = GameObject.Find("InGamePanel").GetComponent<InGamePanel>();
		resetSpawnList = new Dictionary<string, float>();
		// The side follows this character's owner: player units read PlayerSpawnList, all others
		// EnemySpawnList.
		if (character.UnitOwner == UnitOwner.Player) {
			currentSpawnList = unitManager.UnitCounter.PlayerSpawnList;
		}
		else {
			currentSpawnList = unitManager.UnitCounter.EnemySpawnList;
		}
		foreach (KeyValuePair<string, Character> chars in currentSpawnList) {
			resetSpawnList.Add(chars.Key, chars.Value.MoveSpeed);
		}
	}

	public override void AddBuff(BuffData buff)
	{
		base.AddBuff (buff);
		
		try
		{
			GameObject effect = (GameObject)Instantiate(Resources.Load(RESOURCE_EFFECT, typeof(GameObject)));
			itemEffect = effect.GetComponent<ItemEffect>();
			itemEffect.SetupEffect("CI_25");

			if(character.UnitOwner==UnitOwner.Player)
			{
				effect.transform.parent = inGamePanel.HeroLife.transform;
			}
			else
			{
				effect.transform.parent = inGamePanel.EnemyLife.transform;
			}

			
			effect.transform.localPosition = new Vector3(260f, -120f, 1f);
			effect.transform.localScale = Vector3.one;
		}
		catch (System.Exception e)
		{
			Debug.LogWarning(e.Message);
		}
	}

	protected override void Reset () {
		Dictionary<string, Character> currentlist;
		if (character.UnitOwner == UnitOwner.Player) {
			currentlist = unitManager.UnitCounter.PlayerSpawnList;
		}
		else {
			currentlist = unitManager.UnitCounter.EnemySpawnList;
		}
		foreach (KeyValuePair<string, Character> chars in currentlist) {
			// Only units with a recorded speed are restored; any unit missing from resetSpawnList
			// keeps its current speed.
			if(resetSpawnList.ContainsKey(chars.Key)) {
				chars.Value.MoveSpeed = resetSpawnList[chars.Key];
				Debug.Log(chars.Key + " "+ chars.Value.MoveSpeed+":"+resetSpawnList[chars.Key]);
			}
		}

		itemEffect.EndBuff();

		if (effectAnimation != null) {
			Destroy(effectAnimation.gameObject);
		}
		
		Debug.Log("Reset SpeedBuff "+Time.renderedFrameCount);
	}

	protected override void UpdateValue (float value) {
		Dictionary<string, Character> currentlist;
		if (character.UnitOwner == UnitOwner.Player) {
			currentlist = unitManager.UnitCounter.PlayerSpawnList;
		}
		else {
			currentlist = unitManager.UnitCounter.EnemySpawnList;
		}
		foreach (KeyValuePair<string, Character> chars in currentlist) {
			if (!resetSpawnList.ContainsKey(chars.Key)) {
				resetSpawnList.Add(chars.Key, chars.Value.MoveSpeed);
			}
			// value is a plain multiplier here: recorded speed 2 with value 1.5 gives 3.
			chars.Value.MoveSpeed = resetSpawnList[chars.Key] * value;
		}
	}
}
