/*
 * Spawns a list of units at the caster's position and tracks whether the caster has touched a
 * marker with a chosen id. Markers come from the tracker's trigger-enter events while the
 * component is enabled and are never removed, so ReachedMarker stays true once set. Summon needs
 * the UnitManager found on the GameCore object in Awake; without it nothing spawns.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class SummoningSpell : Action
{
    [SerializeField]
    private PhysicsEventDispatcher markerTracker;
    
    [SerializeField]
    private int markerId;
    
    [SerializeField]
    private List<string> summonKeys = null;
    
    private UnitManager unitManager;
    
    private UnitOwner unitOwner;
    
    private List<Marker> markers;

    /* Public Properties */
    public int MarkerId
    {
        get
        {
            return markerId;
        }
        set
        {
            markerId = value;
        }
    }

    public bool ReachedMarker
    {
        get
        {
            return markers.Count > 0;
        }
    }

    public void AddSummonKey(string summonKey)
    {
        summonKeys.Add(summonKey);
    }

    /* MonoBehaviour Methods */
    private void Awake()
    {
        GameObject gameCoreObj = GameObject.Find("GameCore");
        if (gameCoreObj != null)
        {
            unitManager = gameCoreObj.GetComponent<UnitManager>();
        }

        markers = new List<Marker>();

        // Summoned units take the owner of the Unit on this same object.
        unitOwner = GetComponent<Unit>().UnitOwner;
    }

    private void OnEnable()
    {
        markerTracker.TriggerEnterHandler += HandleMarkerTrackerEnter;
    }

    private void OnDisable()
    {
        markerTracker.TriggerEnterHandler -= HandleMarkerTrackerEnter;
    }

    /* EventHandlers */
    private void HandleMarkerTrackerEnter(Collider other)
    {
        Marker marker = other.attachedRigidbody != null ? other.attachedRigidbody.GetComponent<Marker>() : null;
        // Only markers with a matching id count, and each is stored once.
        if (marker != null && marker.Id == markerId && !markers.Contains(marker))
        {
            markers.Add(marker);
        }
    }

    /* Private Methods */
    private IEnumerator Summon()
    {
        // The position is captured before the first wait, so later spawns appear where the caster
        // stood when Summon began.
        Vector3 summonPosition = transform.parent.position;

        if (unitManager != null)
        {
            foreach (string summonKey in summonKeys)
            {
                // The wait comes before each spawn, so three keys finish after 0.9 seconds.
                yield return new WaitForSeconds(0.3f);
                unitManager.UnitSpawn(summonKey, summonPosition, unitOwner);
                // Each spawned unit adds one to the stage enemy count.
                unitManager.ProgressBar.AddStageEnemies(1);
            }
        }
    }
}
