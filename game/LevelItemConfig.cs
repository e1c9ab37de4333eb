/*
 * Serializable pair of a level's starting prefab and target item kind.
 */
using System;
using UnityEngine;

[Serializable]
public struct LevelItemConfig
{
    public GameObject StartItemPrefab;
    public ItemKind TargetItemKind;
}
