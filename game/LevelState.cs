/*
 * Lists level phases, with transitions before and after the map phase.
 */
using Unity.Netcode;
using UnityEngine;


public enum LevelState
{
    GameStart,
    Lobby,
    MapEnterTransition,
    Map,
    MapExitTransition
}
