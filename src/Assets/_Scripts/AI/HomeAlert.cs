/*
 * Flashes an alert sprite when the home portal takes damage while the hero is far from it. Start
 * attaches HomePortalBeingAttack as the portal's damage delegate, replacing any delegate already
 * set there. Each qualifying hit resets the countdown to defaultAlertDuration, and Update hides
 * the sprite once the countdown drops below zero.
 */
using UnityEngine;

public class HomeAlert : MonoBehaviour 
{
	[SerializeField]
	private UnitManager unitManager;
	
	private Character homePortal;
	
	public float defaultAlertDuration = 3f;
	public float heroDistance = 3f;
	
	UISprite alertSprite;
	float alertDuration;
	
	Transform heroTransform;
	Transform homePortalTransform;
	
	// Use this for initialization
	void Start () 
	{
		homePortal = unitManager.HomePortal;
		
		homePortal.dealDamageDelegate = HomePortalBeingAttack;
		
		heroTransform = unitManager.SummonedHero.transform.parent;
		homePortalTransform = homePortal.transform.parent;
		
		alertSprite = gameObject.GetComponent<UISprite>();
	}
	
	// Update is called once per frame
	void Update () 
	{	
		if (alertSprite.enabled)
		{
			alertDuration -= Time.deltaTime;
			
			if (alertDuration < 0)
			{
				alertSprite.enabled = false;
			}
		}
	}
	
	private void HomePortalBeingAttack()
	{
		if (homePortalTransform != null)
		{
			// Only a hero more than heroDistance to the right of the portal on local x triggers
			// the alert: hero at 5 and portal at 1 gives 4 > 3 and shows it, while a hero at 3
			// gives 2 and shows nothing.
			if (heroTransform.localPosition.x - homePortalTransform.localPosition.x > heroDistance)
			{
				alertDuration = defaultAlertDuration;
				
				if (!alertSprite.enabled)
				{
					alertSprite.enabled = true;		
				}
			}
		}
		
	}
}
