/*
 * Keeps two lists of the units currently inside a left and a right trigger volume, fed by
 * PhysicsEventDispatcher enter and exit events. Dispatchers not assigned in the inspector are
 * looked up on children named Left and Right in Awake. Either may remain null, in which case its
 * list stays empty. Handlers are attached in OnEnable and detached in OnDisable, which also
 * empties both lists so no stale targets remain after the component is enabled again.
 */
using UnityEngine;
using System.Collections.Generic;

public class Vision : MonoBehaviour
{
    [SerializeField]
    private PhysicsEventDispatcher leftVision;

    [SerializeField]
    private PhysicsEventDispatcher rightVision;

    private List<Unit> leftTargets;
    private List<Unit> rightTargets;
    
    /* Property */
    public bool HasLeftTarget
    {
        get
        {
            return leftTargets.Count > 0;
        }
    }

    public bool HasRightTarget
    {
        get
        {
            return rightTargets.Count > 0;
        }
    }
    
    /* MonoBehaviour Method */
    private void Awake()
    {
        Transform thisTransform = transform;

        if (leftVision == null)
        {
            Transform leftVisionTransform = thisTransform.Find("Left");
            if (leftVisionTransform != null)
            {
                leftVision = leftVisionTransform.GetComponent<PhysicsEventDispatcher>();
            }
        }

        if (rightVision == null)
        {
            Transform rightVisionTransform = thisTransform.Find("Right");
            if (rightVisionTransform != null)
            {
                rightVision = rightVisionTransform.GetComponent<PhysicsEventDispatcher>();
            }
        }

        // Created in Awake, which runs before OnEnable, so the handlers, properties and OnDisable
        // always find both lists.
        leftTargets = new List<Unit>();
        rightTargets = new List<Unit>();
    }

    protected virtual void OnEnable()
    {
        if (leftVision != null)
        {
            leftVision.TriggerEnterHandler += HandleLeftVisionTriggerEnter;
            leftVision.TriggerExitHandler += HandleLeftVisionTriggerExit;
        }

        if (rightVision != null)
        {
            rightVision.TriggerEnterHandler += HandleRightVisionTriggerEnter;
            rightVision.TriggerExitHandler += HandleRightVisionTriggerExit;
        }
    }

    protected virtual void OnDisable()
    {
        if (leftVision != null)
        {
            leftVision.TriggerEnterHandler -= HandleLeftVisionTriggerEnter;
            leftVision.TriggerExitHandler -= HandleLeftVisionTriggerExit;
        }

        if (rightVision != null)
        {
            rightVision.TriggerEnterHandler -= HandleRightVisionTriggerEnter;
            rightVision.TriggerExitHandler -= HandleRightVisionTriggerExit;
        }

        leftTargets.Clear();
        rightTargets.Clear();
    }

    /* EventHandlers */
    private void HandleLeftVisionTriggerEnter(Collider other)
    {
        // Units are found through the collider's attached rigidbody, so colliders without one are
        // ignored. A unit is added only once, even if several of its colliders enter.
        Unit unit = other.attachedRigidbody != null ? other.attachedRigidbody.GetComponent<Unit>() : null;
        if (unit != null && !leftTargets.Contains(unit))
        {
            leftTargets.Add(unit);
        }
    }

    protected void HandleLeftVisionTriggerExit(Collider other)
    {
        // The unit is removed on any exit, so a unit with several colliders drops out as soon as
        // the first of them leaves.
        Unit unit = other.attachedRigidbody != null ? other.attachedRigidbody.GetComponent<Unit>() : null;
        if (unit != null)
        {
            leftTargets.Remove(unit);
        }
    }

    private void HandleRightVisionTriggerEnter(Collider other)
    {
        // Works the same way as the left handler, for the right volume.
        Unit unit = other.attachedRigidbody != null ? other.attachedRigidbody.GetComponent<Unit>() : null;
        if (unit != null && !rightTargets.Contains(unit))
        {
            rightTargets.Add(unit);
        }
    }

    protected void HandleRightVisionTriggerExit(Collider other)
    {
        Unit unit = other.attachedRigidbody != null ? other.attachedRigidbody.GetComponent<Unit>() : null;
        if (unit != null)
        {
            rightTargets.Remove(unit);
        }
    }
}
