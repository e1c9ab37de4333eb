using UnityEngine;

/// <summary>
/// None is the default value (0) for unset fields.
/// </summary>
public enum ItemKind
{
    None,
    Cheese,
    GratedCheese,
    Potato,
    PeeledPotato,
    Can,
    OpenCan,
    Pizza,
    CutPizza,
    Flashlight,
}

/// <summary>
/// Pairs an item kind with the prefab that represents it.
/// </summary>
[System.Serializable]
public struct ItemMapping
{
    public ItemKind kind;
    public GameObject prefab;
}
