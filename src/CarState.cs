/*
 * Plain data records: a car lists themes, and each theme lists mission conditions with lives and
 * time thresholds.
 */
using UnityEngine;

public class Condition {
	public string Prefix;
	public int Lifes;
	public float TimePerfect;
	public float TimeGold;
	public float TimeLimit;
}

public class Themes {
	public string Name;
	public bool NameRequirePrefix;
	public int requiredStars;
	public Condition[] Mission;
}

public class CarState {
	public string Name;
	public bool requireSpecialCondition;
	public int requiredStars;
	public Themes[] Theme;
}
