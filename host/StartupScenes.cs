// The start-up scenes, built in their plainest working form: teaser (logo with its music),
// loader_policy (privacy panel) and the three loading screens.
using UnityEngine;
using static Host.Kit;

namespace Host
{
	static class StartupScenes
	{
		public static void Register()
		{
			Engine.RegisterScene("teaser", Teaser);
			Engine.RegisterScene("loader_policy", Policy);
			// The three loading screens differ only in these flags: loader_aml loads the menu only
			// and keeps what is loaded, loader_mm also unloads everything, and loader loads fully,
			// unloads and sets CnAic.
			Engine.RegisterScene("loader_aml", () => Loader(true, false, false));
			Engine.RegisterScene("loader_mm", () => Loader(true, true, false));
			Engine.RegisterScene("loader", () => Loader(false, true, true));
		}

		static void Teaser()
		{
			Obj("Main Camera").AddComponent<Camera>();
			var logo = Obj("logo");
			// Icon, glow and both effect textures share one anchor point (0.5, 0.55); the two type
			// lines sit lower, at 0.25 and 0.18.
			var wl = logo.AddComponent<WsLogoController>();
			wl.Icon = Tex("Icon", 0.5f, 0.55f, 256, 256);
			wl.Glow = Tex("Glow", 0.5f, 0.55f, 320, 320);
			wl.FxA = Tex("FxA", 0.5f, 0.55f, 512, 64);
			wl.FxB = Tex("FxB", 0.5f, 0.55f, 512, 128);
			wl.TypeA = Tex("TypeA", 0.5f, 0.25f, 400, 48);
			wl.TypeB = Tex("TypeB", 0.5f, 0.18f, 300, 32);
			// The two glow colours differ only in alpha, 0 against 0.5.
			wl.GlowColA = new Color(0.5f, 0.5f, 0.5f, 0f);
			wl.GlowColB = new Color(0.5f, 0.5f, 0.5f, 0.5f);
			var music = Obj("music");
			wl.Audio = Sound(music, "logo_music", 3f, playOnAwake: true);
			music.AddComponent<GetAudioData>();
			logo.AddComponent<TeaserController>();
		}

		static void Policy()
		{
			var cam = Obj("Main Camera");
			cam.AddComponent<Camera>();
			var pc = cam.AddComponent<PolicyController>();
			Tex("base", 0.5f, 0.5f, 900, 460);
			// Panel parts start disabled and, in the loop below, fully transparent, so Session's
			// Shown test lists none of them until something enables them and raises their alpha.
			pc.Headline = Tex("Headline", 0.5f, 0.92f, 600, 48, enabled: false);
			pc.Header = Tex("Header", 0.5f, 0.85f, 900, 32, enabled: false);
			pc.ScrollBackground = Tex("ScrollBackground", 0.5f, 0.5f, 880, 440, enabled: false);
			pc.ScrollBar = Tex("ScrollBar", 0.5f, 0.5f, 16, 420, enabled: false);
			pc.ScrollBucket = Tex("ScrollBucket", 0.5f, 0.5f, 24, 48, enabled: false);
			pc.Agree = Tex("Agree", 0.5f, 0.15f, 200, 56, enabled: false);
			pc.Info = Tex("Info", 0.5f, 0.15f, 200, 56, enabled: false);
			foreach (var t in new[] { pc.Headline, pc.Header, pc.ScrollBackground, pc.ScrollBar, pc.ScrollBucket, pc.Agree, pc.Info }) t.color = new Color(0.5f, 0.5f, 0.5f, 0f);
			pc.txField = Text("txField", "", 0.16f, 0.8f, 20, anchor: TextAnchor.UpperLeft);
			// Clear, disabled and empty, txField fails all three of Shown's checks.
			pc.txField.color = new Color(0, 0, 0, 0);
			pc.txField.enabled = false;
			// Parented under the buttons, so Target finds each caption by its own name or by its
			// path, such as Agree/AgreeCaption.
			Text("AgreeCaption", "Agree", 0.5f, 0.15f, 20).transform.parent = pc.Agree.transform;
			Text("InfoCaption", "More Information", 0.5f, 0.15f, 20).transform.parent = pc.Info.transform;
		}

		static void Loader(bool menuOnly, bool unloadAll, bool countAic)
		{
			Obj("Main Camera").AddComponent<Camera>();
			var lc = Obj("loader").AddComponent<LoadingController>();
			lc.LoadMenuOnly = menuOnly;
			lc.UnloadAll = unloadAll;
			lc.applyQualityLevel = true;
			lc.CnAic = countAic;
			lc.FontName = "Default";
			// Loading text in four languages.
			lc.caption = new LoadingController.Caption { English = "Loading", German = "Lädt", French = "Chargement", Russian = "Загрузка" };
			Tex("background", 0.5f, 0.5f, 1280, 720);
		}
	}
}
