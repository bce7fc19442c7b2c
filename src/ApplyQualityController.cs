/*
 * Runs once when the scene starts. It reads the saved quality level and destroys the Meshes
 * objects if that level is below the deleteMeshesAt threshold. It then gives the chosen renderers
 * the one material that matches the level and removes itself. Levels 0 to 3 map to QualityLow,
 * QualityNormal, QualityHigh and QualityBest, and any other value is handled the same as level 0.
 */
using UnityEngine;

#pragma warning disable 0649

public class ApplyQualityController : MonoBehaviour
{
	/// <summary>
	/// Sets the highest quality level at which Meshes are still destroyed. Fast removes them only
	/// at level 0, Normal at levels 0 and 1, High at levels 0, 1 and 2, and Never keeps them at
	/// every level.
	/// </summary>
	public enum DeleteAtQuality
	{
		Never,
		Fast,
		Normal,
		High
	}

	public Material QualityLow;
	public Material QualityNormal;
	public Material QualityHigh;
	public Material QualityBest;
	/// <summary>
	/// If this array is empty, the material goes to this object's own renderer instead.
	/// </summary>
	public Renderer[] ApplyMaterialTo;
	public DeleteAtQuality deleteMeshesAt;
	public GameObject[] Meshes;

	void Start()
	{
		switch(IO.Settings.Quality) {
			case 0:

				if(deleteMeshesAt == DeleteAtQuality.Fast ||
				   deleteMeshesAt == DeleteAtQuality.Normal ||
				   deleteMeshesAt == DeleteAtQuality.High) {
					foreach(GameObject m in Meshes) {
						Destroy(m);
					}
				}

				if(ApplyMaterialTo.Length > 0) {
					foreach(Renderer r in ApplyMaterialTo) {
						r.material = QualityLow;
					}
				} else {
					renderer.material = QualityLow;
				}
				break;

			case 1:

				if(deleteMeshesAt == DeleteAtQuality.Normal ||
				   deleteMeshesAt == DeleteAtQuality.High) {
					foreach(GameObject m in Meshes) {
						Destroy(m);
					}
				}

				if(ApplyMaterialTo.Length > 0) {
					foreach(Renderer r in ApplyMaterialTo) {
						r.material = QualityNormal;
					}
				} else {
					renderer.material = QualityNormal;
				}
				break;

			case 2:

				if(deleteMeshesAt == DeleteAtQuality.High) {
					foreach(GameObject m in Meshes) {
						Destroy(m);
					}
				}

				if(ApplyMaterialTo.Length > 0) {
					foreach(Renderer r in ApplyMaterialTo) {
						r.material = QualityHigh;
					}
				} else {
					renderer.material = QualityHigh;
				}
				break;

			case 3:

				if(ApplyMaterialTo.Length > 0) {
					foreach(Renderer r in ApplyMaterialTo) {
						r.material = QualityBest;
					}
				} else {
					renderer.material = QualityBest;
				}
				break;

			default:

				if(deleteMeshesAt == DeleteAtQuality.Fast ||
				   deleteMeshesAt == DeleteAtQuality.Normal ||
				   deleteMeshesAt == DeleteAtQuality.High) {
					foreach(GameObject m in Meshes) {
						Destroy(m);
					}
				}

				if(ApplyMaterialTo.Length > 0) {
					foreach(Renderer r in ApplyMaterialTo) {
						r.material = QualityLow;
					}
				} else {
					renderer.material = QualityLow;
				}
				break;
		}

		// Only this component is removed, not the game object, so the setup runs once per load.
		Destroy (this);
	}
}
