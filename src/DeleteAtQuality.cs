/*
 * Destroys its object in Awake when IO.Settings.Quality is below the level mapped from
 * MinQualityLevel.
 */
using UnityEngine;

public class DeleteAtQuality : MonoBehaviour {
	public enum QualityLevelCollection { Default, High, Best }
	public QualityLevelCollection MinQualityLevel;

	private void Awake () {
		int _min;
		switch (MinQualityLevel) {
		case QualityLevelCollection.Default:
			_min=1;
			break;
		case QualityLevelCollection.High:
			_min=2;
			break;
		case QualityLevelCollection.Best:
			_min=3;
			break;
		default:
			_min=3;
			break;
		}
		// Default maps to 1, so its object survives except at Quality 0; Best at Quality 2 is
		// destroyed.
		if (_min>IO.Settings.Quality){
			Destroy(gameObject);
		}
	}
}
