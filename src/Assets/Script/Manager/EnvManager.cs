using UnityEngine;

public class EnvManager : MonoBehaviour {

	//the horizontal extent of the stage background, from the home portal side to the enemy portal side
	private const float MAP_MIN_X = 0f;
	private const float MAP_MAX_X = 30f;
	[SerializeField] private float bgMinX = MAP_MIN_X;
	[SerializeField] private float bgMaxX = MAP_MAX_X;

	/// <summary>
	/// This is static so the static BoundVectorInMap can read it. It holds 0..30 until an Awake
	/// replaces it, and the last Awake to run wins.
	/// </summary>
	private static Rect bgBound = new Rect(MAP_MIN_X, 0f, MAP_MAX_X - MAP_MIN_X, 0f);

	private bool isFinishLoad = false;
	public bool IsFinishLoad { get { return this.isFinishLoad; } }

	public Rect BgBound { get { return bgBound; } }

	public void Awake () {
		bgBound = new Rect(bgMinX, 0f, bgMaxX - bgMinX, 0f);
		isFinishLoad = true;
	}

	public void BoundInMap(GameObject obj)
	{
		BoundInMap(obj, 0f, 0f);
	}

	//keep obj between the left and right bounds of the map; a negative offset keeps it that far inside
	public void BoundInMap(GameObject obj, float leftOffset, float rightOffset)
	{
		obj.transform.position = BoundVectorInMap(obj.transform.position, leftOffset, rightOffset);
	}

	public static Vector3 BoundVectorInMap(Vector3 position, float leftOffset, float rightOffset)
	{
		// With bounds 0..30 and offsets (0, -1), x is clamped to [0, 29].
		position.x = Mathf.Clamp(position.x, bgBound.x - leftOffset, bgBound.x + bgBound.width + rightOffset);
		return position;
	}

	//the same place seen from the other player's side: the map mirrored
	public Vector3 ConvertPositionToOtherSide(UnitOwner owner, Vector3 position)
	{
		// This mirrors x about the map centre: with bounds 0..30, x = 3 becomes 27.
		position.x = bgBound.x + bgBound.x + bgBound.width - position.x;
		return position;
	}
}
