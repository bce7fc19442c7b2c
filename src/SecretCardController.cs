/*
 * Handles one collectible card in a level. Start removes the object if the card was saved before,
 * then counts saved cards and checks whether the hint was ever shown. Update waits until
 * "Player/Car" exists, then collects when the car comes within 2 units. The card is saved only
 * after a won finish. On the first card ever, a description hint stays up for 6 seconds and is
 * then marked as seen.
 */
using UnityEngine;
using System.Collections;

public class SecretCardController : MonoBehaviour {
	public int cardID;
	private int totalCards;
	private Transform player;
	private Transform myTransform;
	private bool playerConnected;
	private bool searching;
	private bool collected;
	private bool firstCard;
	private bool ended;
	private bool hintEnded;
	private GUITexture description;
	private GameObject descriptionField;
	private LevelController lcontrol;

	private void Start () {
		if (PlayerPrefs.HasKey("sys_scc_"+cardID)){
			// Destroy takes effect at the end of the frame, so the rest of Start still runs.
			Destroy(gameObject);
		}
		myTransform=transform;
		lcontrol=GameObject.Find("_logic").GetComponent<LevelController>();
		// This is a running total over all cards. Each saved card reads it again and writes it
		// plus one, so the other cards of the level count too.
		totalCards=PlayerPrefs.HasKey("sys_sct") ? PlayerPrefs.GetInt("sys_sct") : 0;
		firstCard=!PlayerPrefs.HasKey("sys_scdesc");
	}
	
	private IEnumerator searchPlayer () {
		searching=true;
		// Polls once per frame; searching keeps Update from starting a second search.
		while (!GameObject.Find("Player/Car")){
			yield return new WaitForEndOfFrame();
		}
		player=GameObject.Find("Player/Car").transform;
		playerConnected=true;
		searching=false;
	}

	private void Update () {
		if (playerConnected){
			if (!collected && Vector3.Distance(myTransform.position, player.position)<2){
				if (firstCard){
					Instantiate(Resources.Load("Prefabs/Gui/gui_card_description"),Vector3.zero,Quaternion.identity);
				}
				// When specialCondState returns true for the name of Car entry 4, the
				// all-collected message replaces the normal one.
				if (IO.State.specialCondState(IO.Car[4].Name)){
					Instantiate(Resources.Load("Prefabs/Gui/gui_card_all_collected"),Vector3.zero,Quaternion.identity);
				} else {
					Instantiate(Resources.Load("Prefabs/Gui/gui_card_collected"),Vector3.zero,Quaternion.identity);
				}
				Transform card=myTransform.FindChild("card");
				Transform cardGlow=myTransform.FindChild("card_glow");
				Destroy(card.gameObject);
				Destroy(cardGlow.gameObject);
				// Only the card visuals are removed; this object stays to watch the level's
				// outcome.
				collected=true;
			}
			if (collected && !ended){
				// Saving happens only on a won finish; a lost finish shows the failed message
				// without storing the card.
				if (lcontrol.levelHasFinished && lcontrol.FinishVictory.active){
					totalCards=PlayerPrefs.GetInt("sys_sct");
					PlayerPrefs.SetInt("sys_sct",totalCards+1);
					// Writing this key makes Start destroy the card on later loads.
					PlayerPrefs.SetInt("sys_scc_"+cardID,0);
					Instantiate(Resources.Load("Prefabs/Gui/gui_card_success"),Vector3.zero,Quaternion.identity);
					ended=true;
				} else if (lcontrol.levelHasFinished && lcontrol.FinishFailed.active){
					Instantiate(Resources.Load("Prefabs/Gui/gui_card_failed"),Vector3.zero,Quaternion.identity);
					ended=true;
				}
				if (firstCard){
					// description is null until first found, so the 6-second hintTime coroutine
					// starts only once.
					if (description==null){
						description=GameObject.Find("gui_card_description(Clone)").guiTexture;
						StartCoroutine(hintTime());
					}
					if (hintEnded){
						descriptionField=GameObject.Find("gui_card_description(Clone)");
						Destroy(descriptionField);
						// Storing this key means later cards skip the description hint.
						PlayerPrefs.SetInt("sys_scdesc",1);
						firstCard=false;
					}
				}

			}
		} else {
			if (!searching){
				StartCoroutine(searchPlayer());
			}
		}
	}

	private IEnumerator hintTime () {
		hintEnded=false;
		yield return new WaitForSeconds(6);
		hintEnded=true;
	}
}
