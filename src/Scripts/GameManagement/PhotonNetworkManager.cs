using System;
using UnityEngine;
using ExitGames.Client.Photon.LoadBalancing;

/// <summary> Custom Enum for client event code </summary>
public enum CustomRequest
{
    SendReady = 100,
    SendStartSetup = 101,
    SendStartGame = 102,
    DataSync = 103,
    HeroMove = 104,
    SummonUnit = 105,
    SpecialAttack = 106,
    UseItem = 107,
    UpgradeMP = 108,
    PVPProfile = 109,
    StartGameReady = 110,
    GameEnd = 111,
    Retry = 112,
    SendRejectPVP = 113
}
