/*
 * Starts Amazon GameCircle when the current store is Amazon, and otherwise destroys its own
 * GameObject in Start. Service readiness events are only logged, except that not-ready reasons
 * about authorization, binding, authentication or opt-in also destroy the object. OnDestroy
 * detaches both handlers.
 */
using UnityEngine;
using System;
using System.Collections.Generic;


public class GameCircleController : MonoBehaviour
{
    static Dictionary<string, int> ach;

    void Start()
    {
        if (Manager.CurrentStore == Enum.GetName(typeof(Manager.Store), Manager.Store.Amazon))
        {
            GameCircleManager.serviceReadyEvent += ServiceReadyHandler;
            GameCircleManager.serviceNotReadyEvent += ServiceNotReadyHandler;

            Debug.Log("Initializing GameCircle");
            GameCircle.init(false, false, true, false);
        }
        else
        {
            Destroy(this.gameObject);
        }
    }

    void OnDestroy()
    {
        // Removing a handler that was never added is a no-op, so this also runs harmlessly on
        // other stores.
        GameCircleManager.serviceReadyEvent -= ServiceReadyHandler;
        GameCircleManager.serviceNotReadyEvent -= ServiceNotReadyHandler;
    }

    private void ServiceReadyHandler()
    {
        Debug.Log("ServiceReadyHandler receive");
    }

    private void ServiceNotReadyHandler(string param)
    {
        Debug.Log("GameCircleController ServiceNotReadyHandler receive " + param);
        
        // Any other reason leaves the object in place.
        switch (param)
        {
            case "CANNOT_AUTHORIZE":
            case "CANNOT_BIND":
            case "NOT_AUTHENTICATED":
            case "NOT_AUTHORIZED":
            case "SERVICE_NOT_OPTED_IN":
                Destroy(this.gameObject);
                break;

        }
    }

    private void SyncFailHandler(string err)
    {
        Debug.Log("SyncFailHandler receive " + err);
    }


    private void NewGameDataHandler()
    {
        Debug.Log("NewGameDataHandler receive");
    }

    void OnGUI2()
    {
        float x = 5, y = 5;
        float width = 320, height = 50, verticalSpacer = height + 10;

        x = Screen.width - width - 5;
        y = 5;

        if (GUI.Button(new Rect(x, y += verticalSpacer, width, height), "Show Achievements Overlay"))
            GameCircle.showAchievementsOverlay();
    }
}
