/*
 * Drives one menu button's score display: a number, a glow, and five overlaid GUITextures for the
 * bronze, silver and gold medals, a difficulty badge and a perfect mark. Start binds the rank
 * elements by position and chooses HD or LD clips, textures, pixel offsets and font from
 * IO.Settings, then hides every part. call either shows the button at once for a rank and
 * difficulty, choosing lit or dimmed art for each medal, or starts fadeOut. fadeOut lowers the
 * alpha over several frames and then disables all parts. Start must run before call, since call
 * uses the fields Start fills.
 */
using UnityEngine;
using System.Collections;

public class ComplexButton : MonoBehaviour
{

    public int callRank;

    [HideInInspector]
    public bool selectState;

    /// <summary>
    /// Start reads its element, caption, FontName, colorEnabled, glowSizeInPx and glowRecolor.
    /// </summary>
    public Count count;

    /// <summary>
    /// Medal art plus the five GUITextures, which Start binds in a fixed order.
    /// </summary>
    public Ranking rank;


    /// <summary>
    /// Read once in Start; every HD/LD choice in this class follows it.
    /// </summary>
    private bool hd;

    //count
    private GUITexture glow;

    //rank
    private GUITexture rGold;
    private GUITexture rSilver;
    private GUITexture rBronze;
    /// <summary>
    /// rDifficulty is the badge for difficultyState 0 to 2; rPerfect is the mark that call shows
    /// only at rank 4.
    /// </summary>
    private GUITexture rDifficulty;
    private GUITexture rPerfect;

    private GUIText num;

    private Rect diffRectLD;
    private Rect diffRectHD;
    private Rect perfectRectLD;
    private Rect perfectRectHD;

    void Start()
    {

        hd = IO.Settings.IsHD;

        //count
        this.glow = count.glow;

        this.num = count.element;

        //rank
        if (rank.elements.Length == 5)
        {
            // Element order is fixed: 0 bronze, 1 silver, 2 gold, 3 difficulty badge, 4 perfect
            // mark.
            rBronze = rank.elements[0];
            rSilver = rank.elements[1];
            rGold = rank.elements[2];

            rDifficulty = rank.elements[3];
            rPerfect = rank.elements[4];

            // Each medal holds both hd_ and ld_ clips by name; the chosen one becomes the default
            // clip that call later starts with animation.Play().
            rBronze.animation.clip = hd ? rBronze.animation["hd_rank_bronze"].clip : rBronze.animation["ld_rank_bronze"].clip;
            rSilver.animation.clip = hd ? rSilver.animation["hd_rank_silver"].clip : rSilver.animation["ld_rank_silver"].clip;
            rGold.animation.clip = hd ? rGold.animation["hd_rank_gold"].clip : rGold.animation["ld_rank_gold"].clip;

            // The easy art here only sizes the inset; call swaps in the texture for the actual
            // difficulty. The inset centres the badge and moves it down 56 px in HD or 28 px in
            // LD.
            rDifficulty.texture = hd ? rank.difficultyGraphic.easyHD : rank.difficultyGraphic.easyLD;
            float diffY = hd ? 56 : 28;
            rDifficulty.pixelInset = new Rect(-(rDifficulty.texture.width / 2f), -(rDifficulty.texture.height / 2f) - diffY, rDifficulty.texture.width, rDifficulty.texture.height);
            // Raising z by 5 draws it in front of GUI elements with lower z.
            rDifficulty.transform.position += Vector3.forward*5;

            rPerfect.texture = hd ? rank.superGraphics.easyHD : rank.superGraphics.easyLD;
            float perfX = hd ? 37 : 17;
            float perfY = hd ? 78 : 36;
            // Centred, then moved 37 px left and 78 px up in HD (17 and 36 in LD); a 40 x 40 LD
            // mark gets the inset (-37, 16, 40, 40).
            rPerfect.pixelInset = new Rect(-(rPerfect.texture.width / 2f)-perfX, -(rPerfect.texture.height / 2f)+perfY, rPerfect.texture.width, rPerfect.texture.height);
            rPerfect.transform.position += Vector3.forward * 5;

            rPerfect.enabled = rDifficulty.enabled = rGold.enabled = rSilver.enabled = rBronze.enabled = false;
        }
        else
        {
            Debug.LogError(name + ": Invalid elements (" + rank.elements.Length + "/5)");
            // Returning here also skips the font, number and glow setup below.
            return;
        }

        //Fonts
        Font font;
        // Only the "hd" size mode loads the _HD font; "ld", "md" and any other value load _LD.
        switch (IO.Settings.SizeMode())
        {
            case "ld":
                font = (Font)Resources.Load("Fonts/" + count.FontName + "_LD");
                break;
            case "md":
                font = (Font)Resources.Load("Fonts/" + count.FontName + "_LD");
                break;
            case "hd":
                font = (Font)Resources.Load("Fonts/" + count.FontName + "_HD");
                break;
            default:
                font = (Font)Resources.Load("Fonts/" + count.FontName + "_LD");
                break;
        }

        num.font = font;
        num.text = count.caption;
        num.material.color = count.colorEnabled;
        num.alignment = TextAlignment.Center;
        num.anchor = TextAnchor.MiddleCenter;
        // Centred on the button at local z 2, and hidden until call shows it.
        num.transform.localPosition = new Vector3(0, 0, 2);

        num.enabled = false;

        //glow
        float glowW = hd ? count.glowSizeInPx.x : count.glowSizeInPx.x / 2.15f;
        // The LD size is the HD pixel size divided by 2.15; for example, 215 x 86 becomes 100 x
        // 40.
        float glowH = hd ? count.glowSizeInPx.y : count.glowSizeInPx.y / 2.15f;

        // Horizontally centred, but only 37% of the height lies below the pivot, so the glow sits
        // high; for 100 x 40 the inset is (-50, -14.8, 100, 40).
        glow.pixelInset = new Rect(-(glowW * 0.5f), -(glowH * 0.37f), glowW, glowH);
        glow.color = count.glowRecolor;
        glow.transform.localPosition = Vector3.zero;
        glow.enabled = false;

    }

    /// <summary>
    /// rankState 0 to 4 sets how many medals are lit, and difficultyState 0 to 2 picks the badge
    /// and perfect art. For example, call(2, 1, 7, true) shows "7", lit bronze and silver, dimmed
    /// gold, no perfect mark and the normal badge.
    /// </summary>
    public void call(int rankState, int difficultyState, int numCaption, bool visible)
    {

        if (visible)
        {
            // A fade still running from an earlier hide is stopped, and the medal tint it dimmed
            // goes back to Color.gray.
            StopAllCoroutines();
            rBronze.color = rSilver.color = rGold.color = rDifficulty.color = rPerfect.color = Color.gray;

            num.text = numCaption.ToString();
            // Medals and number are shown for any rankState; a value outside 0 to 4 keeps whatever
            // textures the last call set.
            rGold.enabled = rSilver.enabled = rBronze.enabled = num.enabled = true;

            // A negative rankState is the only way to show the button without its glow.
            glow.enabled = rankState >= 0;

            switch (rankState)
            {
                // Rank 0: every medal uses its disabled art. Only cases 0 to 4 reset the number to
                // colorEnabled, which restores the alpha that fadeOut lowered.
                case 0:
                    num.material.color = count.colorEnabled;
                    rBronze.texture = hd ? rank.baseGraphics.disabledHD : rank.baseGraphics.disabledLD;
                    rSilver.texture = hd ? rank.baseGraphics.disabledHD : rank.baseGraphics.disabledLD;
                    rGold.texture = hd ? rank.goldGraphics.disabledHD : rank.goldGraphics.disabledLD;
                    rBronze.enabled = glow.enabled = rGold.enabled = rSilver.enabled = true;

                    rPerfect.enabled = rDifficulty.enabled = false;

                    // Each medal replays the default clip that Start chose.
                    rBronze.animation.Play();
                    rSilver.animation.Play();
                    rGold.animation.Play();
                    break;
                case 1:
                    num.material.color = count.colorEnabled;
                    rBronze.texture = hd ? rank.baseGraphics.graphicHD : rank.baseGraphics.graphicLD;
                    rSilver.texture = hd ? rank.baseGraphics.disabledHD : rank.baseGraphics.disabledLD;
                    rGold.texture = hd ? rank.goldGraphics.disabledHD : rank.goldGraphics.disabledLD;
                    rBronze.enabled = glow.enabled = rGold.enabled = rSilver.enabled = true;

                    // The badge hidden here is turned back on by the rankState > 0 block below
                    // when difficultyState is 0 to 2.
                    rPerfect.enabled = rDifficulty.enabled = false;

                    rBronze.animation.Play();
                    rSilver.animation.Play();
                    rGold.animation.Play();
                    break;
                // Rank 2 also lights silver; rank 3 lights all three.
                case 2:
                    num.material.color = count.colorEnabled;
                    rBronze.texture = hd ? rank.baseGraphics.graphicHD : rank.baseGraphics.graphicLD;
                    rSilver.texture = hd ? rank.baseGraphics.graphicHD : rank.baseGraphics.graphicLD;
                    rGold.texture = hd ? rank.goldGraphics.disabledHD : rank.goldGraphics.disabledLD;
                    rBronze.enabled = glow.enabled = rGold.enabled = rSilver.enabled = true;

                    rPerfect.enabled = rDifficulty.enabled = false;

                    rBronze.animation.Play();
                    rSilver.animation.Play();
                    rGold.animation.Play();
                    break;
                case 3:
                    num.material.color = count.colorEnabled;
                    rBronze.texture = hd ? rank.baseGraphics.graphicHD : rank.baseGraphics.graphicLD;
                    rSilver.texture = hd ? rank.baseGraphics.graphicHD : rank.baseGraphics.graphicLD;
                    rGold.texture = hd ? rank.goldGraphics.graphicHD : rank.goldGraphics.graphicLD;
                    rBronze.enabled = glow.enabled = rGold.enabled = rSilver.enabled = true;

                    rPerfect.enabled = rDifficulty.enabled = false;

                    rBronze.animation.Play();
                    rSilver.animation.Play();
                    rGold.animation.Play();
                    break;
                // Rank 4 is rank 3 plus the perfect mark, whose art follows difficultyState; any
                // other difficulty hides the mark.
                case 4:
                    num.material.color = count.colorEnabled;
                    rBronze.texture = hd ? rank.baseGraphics.graphicHD : rank.baseGraphics.graphicLD;
                    rSilver.texture = hd ? rank.baseGraphics.graphicHD : rank.baseGraphics.graphicLD;
                    rGold.texture = hd ? rank.goldGraphics.graphicHD : rank.goldGraphics.graphicLD;

                    switch (difficultyState)
                    {
                        case 0:
                            rPerfect.texture = hd ? rank.superGraphics.easyHD : rank.superGraphics.easyLD;
                            rPerfect.enabled = true;
                            break;
                        case 1:
                            rPerfect.texture = hd ? rank.superGraphics.normalHD : rank.superGraphics.normalLD;
                            rPerfect.enabled = true;
                            break;
                        case 2:
                            rPerfect.texture = hd ? rank.superGraphics.hardHD : rank.superGraphics.hardLD;
                            rPerfect.enabled = true;
                            break;
                        default:
                            rPerfect.enabled = false;
                            break;
                    }

                    rBronze.enabled = glow.enabled = rGold.enabled = rSilver.enabled = true;

                    rDifficulty.enabled = false;
                    rBronze.animation.Play();
                    rSilver.animation.Play();
                    rGold.animation.Play();
                    break;
                default:
                    break;
            }
            // Only ranks above 0 get a badge. A negative rank leaves the badge and the perfect
            // mark as the previous call left them.
            if (rankState > 0)
            {
                switch (difficultyState)
                {
                    case 0:
                        rDifficulty.texture = hd ? rank.difficultyGraphic.easyHD : rank.difficultyGraphic.easyLD;
                        rDifficulty.enabled = true;
                        break;
                    case 1:
                        rDifficulty.texture = hd ? rank.difficultyGraphic.normalHD : rank.difficultyGraphic.normalLD;
                        rDifficulty.enabled = true;
                        break;
                    case 2:
                        rDifficulty.texture = hd ? rank.difficultyGraphic.hardHD : rank.difficultyGraphic.hardLD;
                        rDifficulty.enabled = true;
                        break;
                    default:
                        rDifficulty.enabled = false;
                        break;
                }
            }

        }
        else
        {
            // Each call with visible false starts a new fade; a fade already running is not
            // stopped, only a call with visible true stops it.
            StartCoroutine(fadeOut());
        }

    }

    /// <summary>
    /// With the number at alpha 1, the loop runs about 0.5 s. Afterwards every part is disabled and
    /// the medal tint is reset, so the next visible call starts from gray.
    /// </summary>
    IEnumerator fadeOut()
    {
        // The number's alpha and the medals' alpha fade at 2 per second from their own start
        // points, so the medals (from 0.5) reach zero before the loop ends.
        float numberAlpha = num.material.color.a;
        // The medals fade from 0.5 whatever their current tint is.
        float medalAlpha = 0.5f;
        while (numberAlpha > 0f)
        {
            numberAlpha -= Time.deltaTime * 2;
            medalAlpha -= Time.deltaTime * 2;

            rBronze.color = rSilver.color = rGold.color = rDifficulty.color = rPerfect.color = new Color(0.5f, 0.5f, 0.5f, medalAlpha);
            // Only the number's alpha changes; its rgb is kept.
            num.material.color = new Color(num.material.color.r, num.material.color.g, num.material.color.b, numberAlpha);
            yield return new WaitForEndOfFrame();
        }
        // The number material keeps its near-zero alpha; only cases 0 to 4 of call set it back.
        num.enabled = glow.enabled = rDifficulty.enabled = rPerfect.enabled = rGold.enabled = rSilver.enabled = rBronze.enabled = false;
        rBronze.color = rSilver.color = rGold.color = rDifficulty.color = rPerfect.color = Color.gray;
    }

    //menu count templates 
    [System.Serializable]
    public class Count
    {
        /// <summary>
        /// The GUIText that shows the number; Start sets its font, caption and placement.
        /// </summary>
        public GUIText element;
        public string caption;
        /// <summary>
        /// Base name of a font under Resources/Fonts, loaded with an _LD or _HD suffix.
        /// </summary>
        public string FontName;
        public Color colorEnabled;
        public Color colorDisabled;

        public GUITexture glow;
        /// <summary>
        /// Glow size in HD pixels; LD divides it by 2.15.
        /// </summary>
        public Vector2 glowSizeInPx;
        public Color glowRecolor;

        public GUITexture Locked;
        public Vector2 lockSizeInPx;
    }


    //menu rank templates
    [System.Serializable]
    public class Ranking
    {
        /// <summary>
        /// Must hold exactly five: bronze, silver, gold, difficulty badge, perfect mark, in that
        /// order.
        /// </summary>
        public GUITexture[] elements;

        [System.Serializable]
        public class BaseGraphic
        {
            public Texture2D graphicHD;
            public Texture2D disabledHD;
            public Texture2D graphicLD;
            public Texture2D disabledLD;
        }
        /// <summary>
        /// Used by both bronze and silver: graphic is the lit art and disabled the unearned look.
        /// </summary>
        public BaseGraphic baseGraphics;

        [System.Serializable]
        public class GoldGraphic
        {
            public Texture2D graphicHD;
            public Texture2D disabledHD;
            public Texture2D graphicLD;
            public Texture2D disabledLD;
        }
        public GoldGraphic goldGraphics;

        [System.Serializable]
        public class DifficultyGraphic
        {
            public Texture2D easyHD;
            public Texture2D easyLD;
            public Texture2D normalHD;
            public Texture2D normalLD;
            public Texture2D hardHD;
            public Texture2D hardLD;
        }
        /// <summary>
        /// Badge art, one pair for each difficultyState 0, 1 and 2.
        /// </summary>
        public DifficultyGraphic difficultyGraphic;

        [System.Serializable]
        public class SuperGraphic
        {
            public Texture2D easyHD;
            public Texture2D easyLD;
            public Texture2D normalHD;
            public Texture2D normalLD;
            public Texture2D hardHD;
            public Texture2D hardLD;
        }
        /// <summary>
        /// Perfect-mark art shown at rank 4, one pair for each difficulty.
        /// </summary>
        public SuperGraphic superGraphics;

    }

}
