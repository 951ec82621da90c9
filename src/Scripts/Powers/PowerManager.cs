/*
 * Holds maximum and current power as public floats starting at zero.
 */
using UnityEngine;

public class PowerManager : MonoBehaviour {

	public float maxPower = 0.0f;
	public float currentPower = 0.0f;
	
	
	public PowerManager(){}
}
