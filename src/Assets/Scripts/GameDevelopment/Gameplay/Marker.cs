/*
 * Exposes a read-only integer id set in the Unity inspector.
 */
using UnityEngine;

public class Marker : MonoBehaviour
{
	[SerializeField]
	int id;
	public int Id { get { return id; } }
}
