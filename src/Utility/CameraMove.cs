/*
 * Eases the camera's x position toward a target's x minus an offset each physics step, clamped to
 * the map by EnvManager, while y and z stay fixed. Start aims at the summoned hero's parent object
 * and snaps there at once; ChangeTarget and ChangeXDiff alter the target and offset used from the
 * next step.
 */
using UnityEngine;

public class CameraMove :MonoBehaviour
{
	private GameObject targetObject;
	private UnitManager unitManager;
	private EnvManager envManager;
	
	[SerializeField]
	private float CAM_WIDTH = -2;
	
	[SerializeField]
	private float CAM_SPEED = 4;
	[SerializeField]
	private float CAM_START_CHASE_DIST = 1;
	[SerializeField]
	private float CAM_X_DIFF = -2;
	
	public void Start()
	{
		GameObject gamecore = GameObject.Find("GameCore");
		unitManager = gamecore.GetComponent<UnitManager>();
		targetObject = unitManager.SummonedHero.transform.parent.gameObject;
		
		float x = targetObject.transform.position.x;
		
		Vector3 camPos = transform.position;
		// With CAM_X_DIFF -2 and a target at x 5, the camera starts at x 7.
		camPos.x = x - CAM_X_DIFF;
		transform.position = camPos;

		envManager = gamecore.GetComponent<EnvManager>();
	}
	
	public void ChangeTarget( GameObject newTarget )
	{
		targetObject = newTarget;
	}
	
	public void ChangeXDiff( float newXDiff )
	{
		CAM_X_DIFF = newXDiff;
	}
	
	public void FixedUpdate()
	{
		if( targetObject != null )
		{
			Vector3 camPos = transform.position;
			camPos.x = Mathf.Lerp(transform.position.x, 
			                      targetObject.transform.position.x - CAM_X_DIFF, 
			                      Time.smoothDeltaTime * CAM_SPEED);
			transform.position = camPos;
			
			envManager.BoundInMap(gameObject, CAM_WIDTH/2, CAM_WIDTH/2);
		}
	}
	
	public void OnGUI2()
	{
		if (Manager.UserProfileManager.GetSelectedProfile ().GameMode == GamePlayMode.PVP 
		    && GUI.Button(new Rect(Screen.width - 100, 60f, 100, 40), "Chase other hero") )
		{
			if( targetObject == unitManager.SummonedHero.transform.parent.gameObject )
			{
				targetObject = unitManager.SummonedEnemyHero.gameObject;
			}
			else 
			{
				targetObject = unitManager.SummonedHero.transform.parent.gameObject;
			}
		}
	}
}
