/*
 * A serializable pal entry holding an id, a display name, a description and an icon.
 */
using System;
using UnityEngine;

[Serializable]
public class PalSpec
{
    public string id;
    public string name;
    public string desc;
    public Sprite icon;
}
