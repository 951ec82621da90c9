/*
 * Steers the summoned hero while the button is held and, for a PVP guest, sends the move to the
 * host.
 */
using UnityEngine;
using System.Collections;

public class HeroControlButton : MonoBehaviour
{
	// Left or Right, as the button is placed
	public Character.Direction direction;

	UnitManager unitManager;

	void OnPress(bool isPressed)
	{
		if(unitManager == null)
		{
			// Looked up on the first press and kept.
			unitManager = GameObject.Find("GameCore").GetComponent<UnitManager>();
		}
		Hero hero = unitManager.SummonedHero;
		if(hero == null)
		{
			return;
		}
		// Pressing walks the hero this button's way; releasing stops it.
		hero.MoveDirection = isPressed ? direction : Character.Direction.None;

		if(Manager.UserProfileManager.GetSelectedProfile().GameMode == GamePlayMode.PVP && !Manager.PhotonNetworkManager.IsHost())
		{
			// the host sees this hero from the other side
			Hashtable evData = new Hashtable();
			evData.Add((byte)ParamKeyHeroMove.Direction, hero.FlipDirection(hero.MoveDirection));
			evData.Add((byte)ParamKeyHeroMove.Position, hero.transform.parent.position);
			Manager.RequestManager.SendRequestHeroMove(evData);
		}
	}
}
