/*
 * Runs a consent screen. Its panel elements fade in, a long legal text is shown through a 14-line
 * window scrolled by mouse drag or touch, and pressing Agree records consent and loads another
 * level. Start lays out the scroll bar, bucket and buttons relative to a GUITexture named "base",
 * joins four text blocks and splits them into lines, then starts the fade coroutines. Each frame,
 * Update maps txBias (0..1) to a first-line index, rebuilds the visible text only when that index
 * changes, and moves the scroll bucket to match. Button clicks count only while no fade coroutine
 * is running, tracked by the shared fading counter.
 */
using UnityEngine;
using System.Text;
using System.Collections;

public class PolicyController : MonoBehaviour
{
	[Header("BASE")]
	public GUITexture Headline;
	public GUITexture Header;

	[Header("SCROLL-FIELD")]
	public GUITexture ScrollBar;
	public GUITexture ScrollBucket;
	public GUITexture ScrollBackground;
	public GUIText txField;

	[Header("BUTTONS")]
	public GUITexture Agree;
	public GUITexture Info;

	[Header("MISC")]
	[Range(0f,1f)]
	public float txBias;

	/// <summary>
	/// Update lerps the camera background from bgDark to bgLight over the first second after the
	/// level loads.
	/// </summary>
	private Color // more beautiful background fade
		bgDark = new Color(0.03922f, 0.03922f, 0.03922f, 0.5f),
		bgLight = new Color(0.86275f, 0.86275f, 0.86275f, 0.5f);

	/// <summary>
	/// Start sets this to false, so the touch branch of the scroll logic is the one that runs.
	/// </summary>
	private bool desktop; // TRUE if platform isn't a screened device, so there's a mouse
	private int len; // anzahl zeilen
	private int from; // zeilennummer - von
	/// <summary>
	/// Starts at -1 so that the first Update differs from the computed line index and builds the
	/// text.
	/// </summary>
	private int curFrom = -1;
	/// <summary>
	/// Number of fade coroutines still running: each increments it on entry and decrements it on
	/// exit. It also sets how long each fade waits before starting.
	/// </summary>
	private int fading; // count

	private float fSize;
	/// <summary>
	/// Min is the bucket's y after arrangeImmediate, Max lies below the base texture;
	/// manageScrollbar passes GetRangeValue a value in 0..1.
	/// </summary>
	private Range bucketRange; // y-position of scrollbucket

	/// <summary>
	/// One element per text line of all four blocks joined; msgCurrent reads windows of it.
	/// </summary>
	private string[] msgSplitted; // text -> line groups
	private GUITexture refTex;
	private string curText;

	private void Start ()
	{
		// Read first because each heading uses a rich-text size of fSize * 1.5, e.g. fontSize 20
		// gives <size=30>.
		fSize = txField.fontSize;
		desktop = false;
		// Needs a GameObject named "base" with a GUITexture; it is both the layout reference and
		// the area that accepts scroll input.
		refTex = GameObject.Find ("base").guiTexture;
		// Must come before bucketRange below, whose Min reads the bucket y placed here. Max lies
		// 0.715 of base's pixel height below base, converted to a screen fraction: 400 px on an
		// 800 px screen gives 0.3575.
		arrangeImmediate (); // sets scrollbucket 'x,z position'

		// setup for scroll control
		/*
		  ||-||
		  ||-||
		d ||-|| min
		  ||++|| shift
		d ||++|| max
		  ||++||-||
		  ||++||-||
		*/
		bucketRange = new Range ()
		{
			Min = ScrollBucket.transform.position.y,
			Max = refTex.transform.position.y - (refTex.pixelInset.height * 0.715f / Screen.height)
		};

		// setup for text comparison
		msgSplitted = string.Format ("{0}\n\n{1}\n\n{2}\n\n{3}"
			, getNewPrivacyText
			, getWithdrawText
			, getEulaText
			, getProductText
			).Split ('\n');// works
		// The "\n\n" separators between blocks add one empty line each after splitting, and these
		// count toward len.
		len = msgSplitted.Length;

		// Fades every element in; the buttons become enabled only through these coroutines.
		blendContent (true);
	}

	private void Update ()
	{
		// With timeSinceLevelLoad as t, the colour reaches bgLight after one second and stays
		// there because Lerp clamps t to 1.
		camera.backgroundColor = Color.Lerp (bgDark, bgLight, Time.timeSinceLevelLoad);

		#region EVENT LISTENING
		// fading < 1 means every fade coroutine has finished, so clicks made while the panel is
		// still fading in are ignored.
		if (fading < 1 && Input.GetMouseButtonUp (0)) // only valid when window is opened && is clicked, no scrollbar clicks registered here
		{
			// Opens an external privacy page in the system browser.
			if (Info.enabled && Info.HitTest (Input.mousePosition))
			{
				Application.OpenURL ("http://www.studio-site.example/mobile/en/privacy/");
			}
			if (Agree.enabled && Agree.HitTest (Input.mousePosition))
			{
				// Stores ad consent, marks the policy as consented and sets the FirstStart
				// preference, all before the level change that ends this screen.
				AdConsentManager.SetNewAdConsent ("pub-0000000000000000", true, false); // write new parameters for google ads
				IO.PolicyConsented = true; // override save-file for asynchronous query in <Map.cs> (all other platforms allange to quasavio before map.cs)					
				PlayerPrefs.SetInt ("FirstStart", 1);
				Application.LoadLevel ("loader_aml"); // back to map
			}
		}
		#endregion

		#region SCROLL LOGIC
		if (desktop)
		{
			if (Input.GetMouseButton(0) && refTex.HitTest (Input.mousePosition))
			{
				// Scales the Mouse Y axis by 0.01; dragging upward raises txBias and moves toward
				// later lines.
				txBias = Mathf.Clamp01 (txBias + (Input.GetAxis ("Mouse Y") * 0.01f));
			}
		}
		else
		{
			// Every touch that has not ended and lies over base adds its vertical pixel delta
			// times 0.001, e.g. 50 px up adds 0.05; two fingers add twice.
			for (int i = 0, l = Input.touchCount; i < l; i++) // nolock for upper && performance
			{
				Touch touch = Input.GetTouch (i);
				if (touch.phase != TouchPhase.Ended && refTex.HitTest (touch.position))
				{
					txBias = Mathf.Clamp01 (txBias + (touch.deltaPosition.y * 0.001f));
				}
			}
		}

		// Example: len 120 and txBias 0.5 give 60; txBias 1 gives 120, clamped to 106 so that 14
		// lines remain below.
		from = Mathf.Clamp(Mathf.RoundToInt (len * txBias) // return 0..17, we return 0..14, 14-18
		                   , 0
		                   , (len - 14));

		if (from != curFrom) // only if value has changed, don't refresh every frame
		{
			// msgCurrent treats both ends as inclusive, so this passes the 14 lines of the window.
			curText = msgCurrent (from, Mathf.Min (from + 13, len));
			curFrom = from;
		}
		// Reassigned every frame, but the string is only rebuilt when the first-line index
		// changes.
		txField.text = curText;

		manageScrollbar ();
		#endregion
	}

	/// <summary>
	/// Bucket position is clamp01(1.15 * txBias): txBias 0.5 gives 0.575, and it reaches 1 near
	/// txBias 0.87; z 3 puts it in front of the bar at z 2.
	/// </summary>
	private void manageScrollbar ()
	{
		ScrollBucket.transform.position = new Vector3 (ScrollBucket.transform.position.x
		                                               , bucketRange.GetRangeValue (Mathf.Clamp01(txBias + 0.15f * txBias))
		                                               , 3);
	}

	private string msgCurrent (int starts, int ends) // both inclusive
	{
		StringBuilder sb = new StringBuilder ();

		for (int i = Mathf.Max (0, starts), l = Mathf.Min (ends, msgSplitted.Length - 1); i <= l; ++i)
		{
			sb.Append (msgSplitted [i]);
			if (i < l)
			{
				sb.Append ("\n");
			}
		}
		return sb.ToString ();
	}

	#region CONTENT
	private string getNewPrivacyText
	{
		get
		{
			// Line breaks are written into the string by hand; after the split in Start each one
			// becomes a separate scroll line, and <b> and <size> are rich-text markup.
			return string.Format ("<b><size={0}>Information about privacy:</size></b>\n" +
								  "To keep this app free for you, we utilize Google services. Identifiers from your de-\n" +
								  "vice are used to personalise content and ads, to provide social media features and/\n" +
								  "or to analyse traffic.\n" +
								  "These identifiers and other information from your device might also be shared with \n" +
								  "social media, advertising and analytics partners. Learn more about how data is used\n" +
								  "by our partners by clicking the <b>More Information</b> button below."
			                      , Mathf.RoundToInt (fSize * 1.5f));
		}
	}

	private string getWithdrawText
	{
		get { return "You can <b>REVOKE YOUR CONSENT AT ANY TIME</b> by uninstalling this app."; }
	}

	private string getEulaText
	{
		get
		{
			return string.Format ("<b><size={0}>End User License Agreement (\"EULA\")</size></b>\n" +
								  "of Quasavio Studios GbR (\"we\" / \"us\") for any of our software products.\n" +
								  "\n" +
								  "<i>By installing the software you acknowlege that you have understood and agreed to </i>\n" +
								  "<i>these terms. You are legally bound to them as long as you are in the possession of a </i>\n" +
								  "<i>copy of the software.</i>\n" +
								  "\n" +
								  "1. License: We grant to you a non-exclusive license to use a single copy of the sof\n" +
								  "   tware for your personal, non-commercial home entertainment on your device, bound\n" +
								  "   to your device account you used to download it. You cannot sell or transfer the \n" +
								  "   license.\n" +
								  "\n" +
								  "2. Restrictions: You are prohibited from decompiling, disassembling or reverse engi\n" +
								  "   neering (or otherwise attempting to gain access to source code), editing, modify\n" +
								  "   ing, publishing, offering, renting or broadcasting any part of the software.\n" +
								  "\n" +
								  "3. Ownership: The software is property of Quasavio Studios (who retain all right,\n" +
								  "   title and interest in it and reserve all rights not explicitly expressed in here)\n" +
								  "   and is subject to German and international copyright as well as intellectual \n" +
								  "   property laws and treaties.\n" +
								  "\n" +
								  "4. Limited Warranty: ALL WARRANTIES, EXPRESSED OR IMPLIED, INCLUDING, BUT NOT LIMIT\n" +
								  "   ED TO, WARRANTIES OF MERCHANTABILITY, FITNESS FOR A PARTICULAR PURPOSE, TITLE, A\n" +
								  "   ND NON-INFRINGEMENT, OR WARRANTIES THAT THE SOFTWARE WILL BE ERROR-FREE, SECURE \n" +
								  "   OR VIRUS-FREE, ARE HEREBY EXPRESSLY DISCLAIMED, TO THE MAXIMUM EXTENT PERMITTED \n" +
								  "   BY APPLICABLE LAW.\n" +
								  "\n" +
								  "5. Limited Liability: IN NO EVENT SHALL WE BE LIABILITY TO YOU FOR ANY DIRECT DAMAG\n" +
								  "   ES, LOSSES, OR CAUSES OF ACTION ARISING OUT OF OR RELATING TO THIS EULA AND/OR Y\n" +
								  "   OUR USE OF THE SOFTWARE EXCEEDING THE AMOUNT PAID BY YOU FOR THE SOFTWARE. IN NO\n" +
								  "   EVENT WILL WE BE LIABLE FOR ANY INDIRECT, SPECIAL, INCIDENTAL, CONSEQUENTIAL, OR\n" +
								  "   ANY OTHER TYPE OF DAMAGES (INCLUDING WITHOUT LIMITATION DAMAGES RELATING TO LOST\n" +
								  "   PROFITS, LOSS OF DATA, PRIVACY, NEGLIGENCE OR OTHER DUTY OF CARE), EVEN IF WE HA\n" +
								  "   VE BEEN ADVISED OF THE POSSIBILITY OF SUCH DAMAGES. You understand and agree tha\n" +
								  "   t it would not be economically or reasonably possible for us to provide the soft\n" +
								  "   ware to you without these limitations.\n" +
								  "\n" +
								  "6. Governing Law & Venue: This EULA will be governed by and construed in accordance\n" +
								  "   with the laws of Germany. Venue for any action hereunder shall lie exclusively i\n" +
								  "   n the state and courts of Germany and you hereby consent and submit to the perso\n" +
								  "   nal jurisdiction of such courts.\n" +
								  "\n" +
								  "7. INDEMNIFICATION: You agree to indemnify, defend and hold us harmless, including \n" +
								  "   our respective employees, officers, directors and personnel from any claims, los\n" +
								  "   ses, damages, liabilities, including attorneys' fees, arising out of your violat\n" +
								  "   ion of this EULA and/or your use or misuse of the software.\n" +
								  "\n" +
								  "8. Privacy Statement: We may use means to verify the validity of your license while\n" +
								  "   you use the software. No personal or identifying information will be collected o\n" +
								  "   r stored by us.\n" +
								  "   We may collect anonymous usage statistics for purposes of improving the product.\n" +
								  "   This data is not shared with third parties and can't be used for identification.\n" +
								  "\n" +
								  "<i>Severability Clause:</i> Should any of the above statements be declared void or unenfor\n" +
								  "ceable under the laws of your jurisdiction, the other statements shall still apply \n" +
								  "and the statements in question shall be interpreted, construed or reformed to the e\n" +
								  "xtent reasonably required to render it valid, enforceable and consistent with the o\n" +
								  "riginal intent underlying such provision, and such invalidity or unenforceability w\n" +
								  "ill not affect any other provision of this EULA. The German language version of thi\n" +
								  "s EULA will control its interpretation."
			                      , Mathf.RoundToInt (fSize * 1.5f));
		}
	}

	private string getProductText
	{
		get {
			return string.Format ("<b><size={0}>Product-Specific Agreement & Information: </size></b>\n" +
								  "The cars in this game are artistic interpretations which may have similarities to t\n" +
								  "heir original models, but do in no way resemble or represent them (power, behavior,\n" +
								  "sound etc. are freely modelled for purposes of dramatic effect).\n" +
								  "\n" +
								  "We reserve the right to make any changes on any car or mission within upcoming rele\n" +
								  "ases, irrespective of whether the car or mission was purchased via in-app purchasem\n" +
								  "ent or was part of a free or paid mission package. Items purchased in the game cann\n" +
								  "ot be returned, but can be refunded on a per-case basis.\n" +
								  "\n" +
								  "After purchasing the 'ad free' package via in-app purchasements, ads can, for verif\n" +
								  "ication purposes, only be deactivated when there is an active connection to your Go\n" +
								  "ogle account or the Google Play store at the time you start the game.\n" +
								  "\n" +
								  "We cannot guarantee the in-app billing service to be available at all times.\n" +
								  "This app is ad-supported. We are not affiliated with any of the advertisers, who ar\n" +
								  "e solely liable for their content."
			                      , Mathf.RoundToInt (fSize * 1.5f));
		}
	}
	#endregion

	#region ENUMERATORS
	/// <summary>
	/// Starts eight coroutines at once; each raises fading on entry, so clicks stay blocked until
	/// the last one finishes.
	/// </summary>
	private void blendContent (bool visible)
	{
		StartCoroutine (fade (Headline, visible, true));
		StartCoroutine (fade (Header, visible, true));
		StartCoroutine (fade (ScrollBackground, visible, false));
		StartCoroutine (fade (ScrollBar, visible, false));
		StartCoroutine (fade (ScrollBucket, visible, false));
		StartCoroutine (fade (txField, visible));
		StartCoroutine (fade (Info, visible, false));
		StartCoroutine (fade (Agree, visible, false));
	}

	/// <summary>
	/// With overblend the start colour is fixed (transparent or half alpha) instead of the current
	/// tint, and the first wait is 0.25 s instead of 0.5 s; grey 0.5 is the untinted GUITexture
	/// colour.
	/// </summary>
	IEnumerator fade (GUITexture tex, bool visible, bool overblend)
	{
		++fading;
		yield return new WaitForSeconds (!overblend ? 0.5f : 0.25f);

		float t =  0f, tOff = 0f;
		Color ccur = overblend ? (visible ? new Color (.5f, .5f, .5f, 0f) : new Color (.5f, .5f, .5f, .5f)) : tex.color;
		Color cto = visible ? new Color (.5f, .5f, .5f, .5f) : new Color (.5f, .5f, .5f, 0f);

		tex.enabled = true;
		if (ccur != cto)
		{
			// The extra delay grows with the number of running fades, e.g. eight running gives 0.4
			// s, which staggers the elements.
			if (fading > 0)
				yield return new WaitForSeconds (fading * 0.05f);
			tOff = Time.time;
			// t grows 2.5 per second, so the blend takes 0.4 s; looping until t reaches 1.1 makes
			// the last frame land on cto because Lerp clamps t.
			while (t < 1.1f)
			{
				t = (Time.time - tOff) * 2.5f;
				tex.color = Color.Lerp (ccur, cto, t);

				yield return new WaitForEndOfFrame ();
			}
		}

		// A fade-in leaves the element enabled; a fade-out disables it once it is transparent.
		tex.enabled = visible; // deactivate now (only when hidden, invisible!)
		--fading;
	}
	/// <summary>
	/// Text variant: it blends black text alpha at twice per second (0.5 s) and staggers by 0.1 s
	/// per running fade.
	/// </summary>
	IEnumerator fade (GUIText tex, bool visible)
	{
		++fading;
		yield return new WaitForSeconds (0.5f);

		float t =  0f, tOff = 0f;
		Color ccur = tex.color;
		Color cto = visible ? new Color (0f, 0f, 0f, 1f) : new Color (0f, 0f, 0f, 0f);

		tex.enabled = true;
		if (ccur != cto)
		{
			if (fading > 0)
				yield return new WaitForSeconds (fading * 0.1f);
			tOff = Time.time;
			while (t < 1.1f)
			{
				t = (Time.time - tOff) * 2f;
				tex.color = Color.Lerp(ccur, cto, t);

				yield return new WaitForEndOfFrame ();
			}
		}

		tex.enabled = visible; // deactivate now (only when hidden, invisible!)
		--fading;
	}
	#endregion

	/// <summary>
	/// Text no longer than maxLineLength is returned unchanged. Otherwise a newline is inserted at
	/// index 82, then at 164 and so on, because times grows after each insert.
	/// </summary>
	private string formatFloatingText (string text, int maxLineLength)
	{
		string res = text;

		if (text.Length > maxLineLength)
		{
			int times = 1;
			res = text;
			for (int i = 0, l = res.Length; i < l; ++i)
			{
				if (i / (82 * times) == 1) // 82 -> insert line break after, return times++ -> condition fail
				{
					res = res.Insert (i, "\n");
					++times;
				}
			}
		}
		
		return res;
	}

	/// <summary>
	/// Pixel sizes divided by screen size become viewport fractions for GUI element positions.
	/// Example: inset width 600, offset 26 and screen width 1200 put the scroll bar (600 - 52) *
	/// 0.5 / 1200 = 0.228 right of base's centre.
	/// </summary>
	private void arrangeImmediate ()
	{
		float width = Screen.width;
		float height = Screen.height;

		// The offset depends on the size mode: 16 for "ld", 26 for "md", 34 for any other mode.
		float sphereOffset = IO.Settings.SizeMode () == "ld" ?
			16f : IO.Settings.SizeMode () == "md"
			? 26f : 34f;

		ScrollBar.transform.position = new Vector3 (
			refTex.transform.position.x + (((refTex.pixelInset.width - (sphereOffset * 2)) * 0.5f) / width),
			refTex.transform.position.y, 
			2);
		ScrollBucket.transform.position = new Vector3 (
			refTex.transform.position.x + (((refTex.pixelInset.width - (sphereOffset * 2)) * 0.5f) / width),
			refTex.transform.position.y, 
			3);

		// Agree sits at base's right edge and Info at its left edge, both half of base's height
		// plus the offset below its centre.
		Agree.transform.position = new Vector3 (
			refTex.transform.position.x + ((refTex.pixelInset.width * 0.5f) / width),
			refTex.transform.position.y - ((refTex.pixelInset.height + sphereOffset) * 0.5f / height),
			2);
		Info.transform.position = new Vector3 (
			refTex.transform.position.x - ((refTex.pixelInset.width * 0.5f) / width),
			refTex.transform.position.y - ((refTex.pixelInset.height + sphereOffset) * 0.5f / height),
			2);//(Headline and Header were set via editor before being used as references)
	}
}
