using UnityEngine;

/// <summary>
/// Something Steven's bubble can wrap and a later tap near BubblePos can pop.
/// </summary>
public interface IBubbleTarget {
	Vector3 BubblePos { get; }
	void Bubble();
	void BubbleTap();
}
