// Stand-in for DOTween's (DG.Tweening) 2D Toolkit module: fade and colour tweens on tk2d sprites.
using UnityEngine;

namespace DG.Tweening
{
    public static class ShortcutExtensionsTk2d
    {
        public static Tweener DOFade(this tk2dBaseSprite target, float endValue, float duration)
        { return ShortcutExtensions.Fade(target, () => target.color, c => target.color = c, endValue, duration); }

        public static Tweener DOColor(this tk2dBaseSprite target, Color endValue, float duration)
        { return ShortcutExtensions.Col(target, () => target.color, c => target.color = c, endValue, duration); }
    }
}
