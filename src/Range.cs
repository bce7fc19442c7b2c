/*
 * A serializable float interval that maps values to and from normalized ratios, clamped at both
 * ends.
 */
using UnityEngine;


[System.Serializable]
public struct Range {
	public float Min;
	public float Max;
	
	public float GetRangeValue(float ratio)	{
		if (ratio <= 0.0f) { return Min; }
		if (ratio >= 1.0f) { return Max; }

		return Min + (Max - Min) * Mathf.Max(0.0f, Mathf.Min(1.0f, ratio));
	}

	public float Convert01(float value) {
		if (value <= Min) { return 0; }
		if (value >= Max) { return 1; }
		return (value - Min) / Size;
	}
	/// <summary>
	/// Worked example with Min 2 and Max 6: Center is 4 and SizeHalf is 2, so 5 maps to 0.5.
	/// </summary>
	public float ConvertMinus1(float value) {
		if (value <= Min) { return -1; }
		if (value >= Max) { return 1; }
		return (value - Center) / SizeHalf;
	}
	/// <summary>
	/// Worked example with Min -4 and Max 4: the value 2 gives 2*2/8 = 0.5.
	/// </summary>
	public float ConvertSymMinus1(float value) {
		if (value <= Min) { return -1; }
		if (value >= Max) { return 1; }
		return value * 2 / Size;
	}

	public bool InsideIncl(float value) { return Min <= value && Max >= value; }

	public bool InsideExcl(float value) { return Min < value && Max > value; }

	public float Size { get { return Max - Min; } }
	public float SizeHalf { get { return Size * 0.5f; } }
	public float Center { get { return SizeHalf + Min; } }
}
