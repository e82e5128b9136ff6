/*
 * A serializable item entry holding an id, an icon sprite and an integer max.
 */
using System;
using UnityEngine;

[Serializable]
public class ItemSpec
{
    public string id;
    public Sprite icon;
    public int max;
}
