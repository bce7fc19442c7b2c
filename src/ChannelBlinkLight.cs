/*
 * Drives a channel lamp made of two child objects, "light" and "glow", whose blink animations are
 * set up once in Start. The LightOption and JumpIn inspector choices, together with
 * IO.Settings.Quality, decide what is destroyed and how the blink starts. Playback is immediate,
 * after ExplicitTime, or after a random delay run by a coroutine. At Quality 0 or 1 the glow child
 * is destroyed and the field is nulled. The coroutines check that field before touching the glow.
 */
using UnityEngine;
using System.Collections;

public class ChannelBlinkLight : MonoBehaviour {
	public LightOptions LightOption;
	public JumpInOptions JumpIn;
	public float PlaybackSpeed=1;
	public float ExplicitTime=0.35f;
	public enum LightOptions { Off, Permanent, Blink }
	public enum JumpInOptions { Instant, Randomized, Explicit }
	private GameObject light;
	private GameObject glow;

	private void Start () {
		light=transform.FindChild("light").gameObject;
		glow=transform.FindChild("glow").gameObject;

		// Both speeds are set before the switch, so they apply in every mode that keeps the
		// children.
		light.animation["channel_lamp_blink"].speed=
		glow.animation["channel_lamp_glow_blink"].speed=PlaybackSpeed;

		switch (LightOption) {
		case LightOptions.Off:
			// Off removes both children and this component, leaving no lamp behind.
			Destroy(glow);
			Destroy(light);
			Destroy(this);
			break;
		case LightOptions.Permanent:
			switch (IO.Settings.Quality) {
			case 0:
				Destroy(glow);
				glow=null;
				break;
			case 1:
				Destroy(glow);
				glow=null;
				break;
			}
			break;
		case LightOptions.Blink:
			switch (JumpIn) {
			case JumpInOptions.Instant:
				switch (IO.Settings.Quality) {
				case 0:
					Destroy(glow);
					glow=null;
					light.animation.Play("channel_lamp_blink");
					break;
				case 1:
					Destroy(glow);
					glow=null;
					light.animation.Play("channel_lamp_blink");
					break;
				case 2:
					// Quality 2 and 3 keep the glow and play the light's default clip instead of
					// naming one.
					light.animation.Play();
					glow.animation.Play("channel_lamp_glow_blink");
					// The glow's wsSceneGlow is flagged AnimControlled whenever its animation is
					// started here.
					glow.GetComponent<wsSceneGlow>().AnimControlled=true;
					break;
				case 3:
					light.animation.Play();
					glow.animation.Play("channel_lamp_glow_blink");
					glow.GetComponent<wsSceneGlow>().AnimControlled=true;
					break;
				}
				break;
			case JumpInOptions.Explicit:
				switch (IO.Settings.Quality) {
				case 0:
					Destroy(glow);
					glow=null;
					StartCoroutine(expliciteJumpIn());
					break;
				case 1:
					Destroy(glow);
					glow=null;
					StartCoroutine(expliciteJumpIn());
					break;
				case 2:
					StartCoroutine(expliciteJumpIn());
					break;
				case 3:
					StartCoroutine(expliciteJumpIn());
					break;
				}
				break;
			case JumpInOptions.Randomized:
				switch (IO.Settings.Quality) {
				case 0:
					Destroy(glow);
					glow=null;
					StartCoroutine(rndJumpIn());
					break;
				case 1:
					Destroy(glow);
					glow=null;
					StartCoroutine(rndJumpIn());
					break;
				case 2:
					StartCoroutine(rndJumpIn());
					break;
				case 3:
					StartCoroutine(rndJumpIn());
					break;
				}
				break;
			}
			break;
		}
	}

	private IEnumerator rndJumpIn () {
		// The delay is a float from 0.1 to 4 seconds, so Randomized lamps start out of step with
		// each other.
		float rndWait=Random.Range(0.1f,4f);
		yield return new WaitForSeconds(rndWait);
		light.animation.Play("channel_lamp_blink");
		// The glow may already be destroyed by a low-quality branch in Start.
		if (glow!=null){
			glow.animation.Play("channel_lamp_glow_blink");
			glow.GetComponent<wsSceneGlow>().AnimControlled=true;
		}
	}

	private IEnumerator expliciteJumpIn () {
		yield return new WaitForSeconds(ExplicitTime);
		light.animation.Play("channel_lamp_blink");
		if (glow!=null){
			glow.animation.Play("channel_lamp_glow_blink");
			glow.GetComponent<wsSceneGlow>().AnimControlled=true;
		}
	}
}
