/*
 * Picks one NPC texture and material from Resources at startup and gives one material copy to
 * every listed chassis and wheel renderer. The choice depends on a low-RAM preference and the
 * quality setting. Quality 0 and 1 use the low material with x48 textures, and 2 and 3 use the
 * high material with x24 textures, with selectColor choosing the A, B or C texture. With the
 * low-RAM flag set, or at any other quality level, the set A low texture is used whatever
 * selectColor says. If either asset fails to load, a warning is logged and no renderer is changed.
 */
using UnityEngine;

public class NpcStaticController : MonoBehaviour {

	public enum NpcColorCollection {
		SetA,
		SetB,
		SetC
	}
	public NpcColorCollection selectColor;

	Texture loadedTex;
	Material loadedMat;
	
	Material applyMat;
	
	public GameObject[] Chassies;
	public GameObject[] Wheels;

	// Use this for initialization
	void Start () {
		// PlayerPrefs.GetInt returns 0 when the key is absent, so the per-quality choice is the
		// default path; only a stored nonzero value forces the low set.
		if (PlayerPrefs.GetInt("sysLRAM") == 0) {
			switch (IO.Settings.Quality) {
				case 0:
					switch (selectColor) {
						case NpcColorCollection.SetA:
							loadedTex = (Texture)Resources.Load("Textures/npc_lo_col_a_x48");
							loadedMat = (Material)Resources.Load("Materials/NPC_low");
							break;
						case NpcColorCollection.SetB:
							loadedTex = (Texture)Resources.Load("Textures/npc_lo_col_b_x48");
							loadedMat = (Material)Resources.Load("Materials/NPC_low");
							break;
						case NpcColorCollection.SetC:
							loadedTex = (Texture)Resources.Load("Textures/npc_lo_col_c_x48");
							loadedMat = (Material)Resources.Load("Materials/NPC_low");
							break;
					}
					break;
				case 1:
					switch (selectColor) {
						case NpcColorCollection.SetA:
							loadedTex = (Texture)Resources.Load("Textures/npc_lo_col_a_x48");
							loadedMat = (Material)Resources.Load("Materials/NPC_low");
							break;
						case NpcColorCollection.SetB:
							loadedTex = (Texture)Resources.Load("Textures/npc_lo_col_b_x48");
							loadedMat = (Material)Resources.Load("Materials/NPC_low");
							break;
						case NpcColorCollection.SetC:
							loadedTex = (Texture)Resources.Load("Textures/npc_lo_col_c_x48");
							loadedMat = (Material)Resources.Load("Materials/NPC_low");
							break;
					}
					break;
				case 2:
					switch (selectColor) {
						case NpcColorCollection.SetA:
							loadedTex = (Texture)Resources.Load("Textures/npc_hi_col_a_x24");
							loadedMat = (Material)Resources.Load("Materials/NPC_high");
							break;
						case NpcColorCollection.SetB:
							loadedTex = (Texture)Resources.Load("Textures/npc_hi_col_b_x24");
							loadedMat = (Material)Resources.Load("Materials/NPC_high");
							break;
						case NpcColorCollection.SetC:
							loadedTex = (Texture)Resources.Load("Textures/npc_hi_col_c_x24");
							loadedMat = (Material)Resources.Load("Materials/NPC_high");
							break;
					}
					break;
				case 3:
					switch (selectColor) {
						case NpcColorCollection.SetA:
							loadedTex = (Texture2D)Resources.Load("Textures/npc_hi_col_a_x24");
							loadedMat = (Material)Resources.Load("Materials/NPC_high");
							break;
						case NpcColorCollection.SetB:
							loadedTex = (Texture2D)Resources.Load("Textures/npc_hi_col_b_x24");
							loadedMat = (Material)Resources.Load("Materials/NPC_high");
							break;
						case NpcColorCollection.SetC:
							loadedTex = (Texture2D)Resources.Load("Textures/npc_hi_col_c_x24");
							loadedMat = (Material)Resources.Load("Materials/NPC_high");
							break;
					}
					break;
				//fallback
				default:
					loadedTex = (Texture)Resources.Load("Textures/npc_lo_col_a_x48");
					loadedMat = (Material)Resources.Load("Materials/NPC_low");
					break;
			}
		}
		// sysLRAM 1
		else {
			loadedTex = (Texture)Resources.Load("Textures/npc_lo_col_a_x48");
			loadedMat = (Material)Resources.Load("Materials/NPC_low");
		}

		if (loadedTex != null && loadedMat != null) {
			// The loaded asset is copied before its texture is set, so the material held by
			// Resources is not altered; all renderers below then share this one copy through
			// sharedMaterial.
			applyMat = new Material(loadedMat);
			applyMat.mainTexture = null;
			applyMat.mainTexture = loadedTex;
		}
		else {
			// The message reads the parent's parent name, so the object needs at least two
			// ancestors for this line to run.
			Debug.LogWarning("[NpcStaticController]: '"+name+"' in '"+transform.parent.transform.parent.name+"/"+transform.parent.name+"' failed to load material or texture.");
			return;
		}

		// Every entry in Chassies and Wheels needs a renderer, and they all end up referencing the
		// same material instance, so changing it on one changes all.
		foreach (GameObject chassie in Chassies)
			chassie.renderer.sharedMaterial = applyMat;
		foreach (GameObject wheel in Wheels)
			wheel.renderer.sharedMaterial = applyMat;
		
	}
}
