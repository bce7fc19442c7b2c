/*
 * Shows a notice; a click then brings up a start screen. Releasing the mouse in the right button
 * band loads _tutorial_carpark, and releasing in the left band loads loader_aml. A 1.2 s cooldown
 * at start and after the screen change stops one click from passing two screens.
 */
using UnityEngine;
using System.Collections;

public class TutorialFirstScreen : MonoBehaviour 
{
    public GUITexture notice, tutStart;
    private Rect yes, skip;

    private bool stepNotice = true, cd = true;

    void Start()
    {
        notice.enabled = true;
        tutStart.enabled = false;
        // Both bands span a quarter to half of the screen height in GUI pixel coordinates, with
        // the origin at the bottom-left. yes covers the right 49% and skip the left 49%, leaving a
        // 2% gap between them.
        yes = new Rect(Screen.width * 0.51f, Screen.height * 0.25f, Screen.width * 0.49f, Screen.height * 0.25f);
        skip = new Rect(0, Screen.height * 0.25f, Screen.width * 0.49f, Screen.height * 0.25F);

        StartCoroutine(cooldown());
    }
    
        private IEnumerator cooldown()
        {
            cd = true;
            yield return new WaitForSeconds(1.2f);
            cd = false;
        }

    // Update is called once per frame
    void Update()
    {
        if (!cd && Input.GetMouseButtonUp(0) && stepNotice)
        {
            StartCoroutine(cooldown());
            notice.enabled = stepNotice = false;
            tutStart.enabled = true;
        }

        if (!cd && tutStart.enabled)
        {
            if (!cd && Input.GetMouseButtonUp(0) && yes.Contains(Input.mousePosition))
            {
                Application.LoadLevel("_tutorial_carpark");
            }
            if (!cd && Input.GetMouseButtonUp(0) && skip.Contains(Input.mousePosition))
            {
                Application.LoadLevel("loader_aml");
            }
        }
    }
}
