/*
 * A book target that switches an object between shown and hidden. Start applies the initial hidden
 * flag without sound. IllusionManip flips the flag with a sound, updates the pathfinding bounds,
 * destroys the object if destroyOnHide is set and it is now hidden, then clears the gesture target
 * and disables this component.
 */
using UnityEngine;

public class BookIllusionTarget : BookTarget 
{
    public bool hidden;
    public bool destroyOnHide;

    ZoneObject zo;

    public override void Awake()
    {
        base.Awake();
        zo = GetComponent<ZoneObject>();
        zo.bookTarget = GestureShape.Illusion;
    }

    public virtual void Start()
    {
        UpdateState(true);
    }

    void UpdateState(bool restore)
    {
        if (!restore) 
            GM.S.PlayEffectOnce(GM.S.Lib.bookSolved, 1);
        
        entity.spColor = hidden ? Color.clear : Color.white;
        entity.enabled = !hidden;
    }

    public virtual void IllusionManip() 
    {
        hidden = !hidden;
        UpdateState(false);
        Entity.UpdateAstarBounds(entity.col, !hidden);
        if (destroyOnHide && hidden)
            Destroy(entity.gameObject); 
        zo.bookTarget = GestureShape.None;
        GM.B.BookShakeCheck();
        enabled = false;
    }
}
