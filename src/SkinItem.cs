using System;
using UnityEngine;

/// <summary>
/// One part of a skin: whether the hero's matching part is shown, where, and its sprite name under
/// Skins/Skin_id.
/// </summary>
[Serializable]
public class SkinItem
{
    public bool active;
    public Vector3 position;
    public string sprite;
}
