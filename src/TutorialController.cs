/*
 * Runs a scripted tutorial. The camera glides toward each entry's CamPos while looking at a point
 * that follows its TargetPos. Each mouse release advances index and shows that entry's text in the
 * system language, and some indices reveal HUD fields. A two-second overclick guard limits how
 * fast the steps advance. The overlay fades out at the start and back in at the end, after which
 * the scene named loader_aml loads. The Entry and Fields arrays must match the indices used in
 * switchEntry and the Fields accessors.
 */
using UnityEngine;
using System.Collections;

public class TutorialController : MonoBehaviour
{
    
    [System.Serializable]
    public class TutEntries
    {
        public string name = "Step Name";
        public HudTexButton Dialog;
        public Transform CamPos;
        public Transform TargetPos;
        public string English, German, Russian;
    }

    public TutEntries[] Entry;

    public HudElement[] Fields;

    private Transform myTransform;
    private Transform myLookAt;
    public int index;

    public GUIText myText;
    public Font FontLd, FontHd;

    public GUITexture overlay, tutbox;
    public GUITexture spinTouchTex;

    public Transform npcStarter;

    private Rect spinTouchArea;
	
	// Use this for initialization
	void Start () 
    {
        myTransform = transform;
        // A separate look-at point is lerped apart from the camera, so the view turns smoothly
        // instead of snapping to each target.
        myLookAt = new GameObject("myCamTarget").transform;
        myLookAt.position = myTransform.position;

        // Covers the whole screen, with a 2-pixel margin on each side.
        Rect newOverlayPos = new Rect(-2, -2, Screen.width + 4, Screen.height + 4);
        overlay.pixelInset = newOverlayPos;

        myText.font = IO.Settings.IsHD ? FontHd : FontLd;
        // On HD the existing offset is scaled by 2.15, so (10, 20) becomes (21.5, 43); otherwise
        // it is unchanged.
        myText.pixelOffset = IO.Settings.IsHD ? new Vector2(myText.pixelOffset.x * 2.15f, myText.pixelOffset.y * 2.15f) : new Vector2(myText.pixelOffset.x * 1f, myText.pixelOffset.y * 1f);

        // On a 1280x720 screen this gives x 480, y 480, width 320, height 240. In GUI pixel
        // coordinates that is the top-centre third of the screen.
        spinTouchArea = new Rect(Screen.width / 2f - Screen.width / 8f, Screen.height - Screen.height / 3f, Screen.width / 4f, Screen.height / 3f);
        spinTouchTex.pixelInset = spinTouchArea;

        // Fades the overlay from alpha 0.8 to 0 over 3 s, then disables it.
        StartCoroutine(dialogOverlay(false, 3f, overlay));

        switchEntry();
	}

    private bool overclicking, finished;

	// Update is called once per frame
	void Update () 
    {
        float camLerpSpeed = Time.deltaTime * 2f;
        // A lerp factor of deltaTime * 2 closes a fraction of the remaining distance each frame.
        // The look-at point moves 1.5 times faster so the aim leads the camera.
        myTransform.position = Vector3.Lerp(myTransform.position, Entry[index].CamPos.position, camLerpSpeed);
        myLookAt.position = Vector3.Lerp(myLookAt.position, Entry[index].TargetPos.position, camLerpSpeed * 1.5f);
        myTransform.LookAt(myLookAt);

        // OVERCLICK PROTECT Section
        if (Input.GetMouseButtonUp(0) && !overclicking && !finished)
        {
            StartCoroutine(overclick());

            // NEW SECTION
            if (index < Entry.Length - 2)
            {
                index += 1;
                switchEntry();
            }
            else
            {
                finished = true;
                StartCoroutine(hasFinished());
            }

            
        }

       
	}

    private IEnumerator hasFinished()
    {
        // END SECTION
        index = Entry.Length - 1;
        myText.enabled = tutbox.enabled =false;
        StartCoroutine(callFieldStats(false));
        callFieldCam(false);
        callFieldSection(false);

        StartCoroutine(dialogOverlay(true, 3f, overlay));
        // Waits 4 s, one second longer than the 3 s fade, before loading.
        yield return new WaitForSeconds(4f);
        Application.LoadLevel("loader_aml");
    }

    private void switchEntry()
    {
        TutEntries thisEntry = Entry[index];
        // Any SysLang other than English or German falls through to the Russian text.
        myText.text = IO.Settings.SysLang == "English" ? thisEntry.English : IO.Settings.SysLang == "German" ? thisEntry.German : thisEntry.Russian;
        // The spin touch texture is hidden on every step and shown again only for index 1.
        spinTouchTex.enabled = false;

        switch (index)
        {
            case 0:
                StartCoroutine(callFieldStats(true));
                break;
            case 1:
                callFieldCam(true);
                spinTouchTex.enabled = true;
                break;
            case 5:
                callFieldSection(true);
                // Passes the current time so the countdown is measured from this step.
                StartCoroutine(countSectionTime(Time.timeSinceLevelLoad));
                break;
            case 6:
                npcStarter.position = new Vector3(30.5f, 0, 28);
                break;
        }
    }
    
        /// <summary>
        /// Shows a rounded 12 s countdown in Fields[3]; for example, 4.6 s in it shows 7. The loop
        /// stops once the rounded value reaches 0, from about 11.5 s, and then hides the field.
        /// </summary>
        private IEnumerator countSectionTime(float offset)
        {
            int sub = 12;
            while (sub > 0)
            {
                float tdif = (Time.timeSinceLevelLoad - offset);
                sub = Mathf.RoundToInt(12f - tdif);
                Fields[3].setText(sub, string.Empty, false);
                yield return new WaitForEndOfFrame();
            }
            Fields[3].blend(false);
        }


    private IEnumerator callFieldStats(bool show)
    {
        yield return new WaitForSeconds(1f);
        // Shows fixed values: speed 0, life 3, and zone 1 with the suffix "/2".
        int speed = 0, life = 3, zone = 1;

        Fields[0].setText(speed, string.Empty, false);
        Fields[1].setText(life, string.Empty, false);
        Fields[2].setText(zone, "/2", false);

        Fields[0].blend(show);
        Fields[1].blend(show);
        Fields[2].blend(show);
    }

    private void callFieldSection(bool show)
    {
        Fields[3].blend(show);
    }

    private void callFieldCam(bool show)
    {
        Fields[4].blend(show);
        Fields[5].blend(show);
        Fields[6].blend(show);
    }

    private IEnumerator overclick()
    {
        // While this flag is set, Update ignores clicks, so each step stays up for at least 2 s.
        overclicking = true;
        yield return new WaitForSeconds(2f);
        overclicking = false;
    }

    private IEnumerator dialogOverlay(bool enable, float duration, GUITexture element)
    {
        float timeOffset = Time.timeSinceLevelLoad;
        float durationTotal = duration;
        // When enabling, alpha starts at 0 and rises to 0.8; when disabling, it starts at 0.8 and
        // falls to 0, because duration / durationTotal runs from 1 down to 0.
        Color c = enable ? new Color(.5f, .5f, .5f, 0) : new Color(.5f, .5f, .5f, .8f);
        element.color = c;

        element.enabled = true;

        while (duration > 0.01f)
        {
            duration = durationTotal - (Time.timeSinceLevelLoad - timeOffset);
            c.a = enable ? Mathf.Lerp(.8f, 0, duration / durationTotal) : Mathf.Lerp(0, .8f, duration / durationTotal);
            element.color = c;
            yield return new WaitForEndOfFrame();
        }

        // The element stays visible only after fading in.
        element.enabled = enable;
    }
}
