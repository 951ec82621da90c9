/*
 * Relays Unity's collision and trigger callbacks for its GameObject to C# events, so other scripts
 * can react to physics contacts without being on the collider's object themselves. Each callback
 * forwards its argument to the matching event, and the null check skips the call when no handler
 * is subscribed, since invoking a null event throws.
 */
using UnityEngine;

public class PhysicsEventDispatcher : MonoBehaviour
{
	public delegate void CollisionHandler(Collision collision);
	public event CollisionHandler CollisionEnterHandler;
	public event CollisionHandler CollisionStayHandler;
	public event CollisionHandler CollisionExitHandler;
	
	public delegate void TriggerHandler(Collider other);
	public event TriggerHandler TriggerEnterHandler;
	public event TriggerHandler TriggerStayHandler;
	public event TriggerHandler TriggerExitHandler;
	
	void OnCollisionEnter(Collision collision)
	{
		if(CollisionEnterHandler != null)
		{
			CollisionEnterHandler.Invoke(collision);
		}
	}

	void OnCollisionStay(Collision collision)
	{
		if(CollisionStayHandler != null)
		{
			CollisionStayHandler.Invoke(collision);
		}
	}

	void OnCollisionExit(Collision collision)
	{
		if(CollisionExitHandler != null)
		{
			CollisionExitHandler.Invoke(collision);
		}
	}
	
	void OnTriggerEnter(Collider other)
	{
		if(TriggerEnterHandler != null)
		{
			TriggerEnterHandler.Invoke(other);
		}
	}

	void OnTriggerStay(Collider other)
	{
		if(TriggerStayHandler != null)
		{
			TriggerStayHandler.Invoke(other);
		}
	}

	void OnTriggerExit(Collider other)
	{
		if(TriggerExitHandler != null)
		{
			TriggerExitHandler.Invoke(other);
		}
	}
}
