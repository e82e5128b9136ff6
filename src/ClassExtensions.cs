using System.Collections.Generic;
using UnityEngine;
using DG.Tweening;

/// <summary>
/// The project's extension methods, kept in the global namespace so files call them without a
/// using.
/// </summary>
public static class ClassExtensions {

	public static T PickRandom<T>(this T[] array) {
		return array[Random.Range(0, array.Length)];
	}

	/// <summary>
	/// Shuffles in place.
	/// </summary>
	public static void Shuffle<T>(this List<T> list) {
		for (int i = list.Count - 1; i > 0; i--) {
			int j = Random.Range(0, i + 1);
			T swap = list[i];
			list[i] = list[j];
			list[j] = swap;
		}
	}

	public static T Last<T>(this List<T> list) {
		return list[list.Count - 1];
	}

	/// <summary>
	/// Moves the first element to the end.
	/// </summary>
	public static void Rotate<T>(this List<T> list) {
		T first = list[0];
		list.RemoveAt(0);
		list.Add(first);
	}

	/// <summary>
	/// Instantiates the prefab as a child of parent, so the new object's Awake already sees it.
	/// </summary>
	public static T AddChildPrefab<T>(this Component parent, T prefab) where T : Object {
		return Object.Instantiate(prefab, parent.transform);
	}

	public static bool IsInLayerMask(this LayerMask mask, int layer) {
		return (mask.value & (1 << layer)) != 0;
	}

	/// <summary>
	/// A random point on the rect's edge, every stretch of the edge equally likely.
	/// </summary>
	public static Vector2 RandomPerimeterPoint(this Rect rect) {
		float d = Random.Range(0f, 2f * (rect.width + rect.height));
		if (d < rect.width) {
			return new Vector2(rect.xMin + d, rect.yMin);
		}
		d -= rect.width;
		if (d < rect.height) {
			return new Vector2(rect.xMax, rect.yMin + d);
		}
		d -= rect.height;
		if (d < rect.width) {
			return new Vector2(rect.xMax - d, rect.yMax);
		}
		d -= rect.width;
		return new Vector2(rect.xMin, rect.yMax - d);
	}

	public static Vector3 SwapYZ(this Vector3 v) {
		return new Vector3(v.x, v.z, v.y);
	}

	/// <summary>
	/// Tweens the alpha of the entity's spColor.
	/// </summary>
	public static Tweener DOFade(this Entity entity, float endValue, float duration) {
		return DOTween.To(() => entity.spColor.a, a => {
			Color c = entity.spColor;
			c.a = a;
			entity.spColor = c;
		}, endValue, duration);
	}

	public static Tweener DOColor(this Entity entity, Color endValue, float duration) {
		return DOTween.To(() => entity.spColor, c => entity.spColor = c, endValue, duration);
	}
}
