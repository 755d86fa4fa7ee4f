/*
 * Build is the single entry point. It makes the settings and versions objects, then calls the
 * partial builders in an order where each step's outputs exist before a later step reads them. It
 * ends with BuildLibrary, which copies the static fields into PrefabsLibrary. The small helpers
 * below make the blank named children, materials, textures, clips and particle effects that every
 * part uses. All results live in static fields, which stay null until Build has run; a second call
 * replaces them with new objects.
 */
using UnityEngine;
using melritec.unity;
using melritec.unity.cosmo;
using melritec.unity.cosmo.tutorial;
using CosmoSettings = melritec.unity.cosmo.GameSettings;
using CosmoMusic = melritec.unity.cosmo.Music;
using CosmoVersions = melritec.unity.cosmo.Versions;
using Library = global::PrefabsLibrary;

namespace Host
{
    // The assets that the scenes' inspector fields point at, made once as blank placeholders
    // that carry the project's components with plain values. Built in parts: the unit prefabs
    // (Assets.Units.cs), the windows (Assets.Windows.cs) and the achievements
    // (Assets.Achievements.cs); the small battle prefabs and the library are here.
    public static partial class Assets
    {
        // "GameSettingsGO": GameSettings.
        public static GameObject GameSettings;
        // "PrefabsLibraryGO": PrefabsLibrary with a unit prefab for each class, level and side,
        // and the battle prefabs (health bar, fire, hit text, end-turn banner, tutorial manager,
        // achievement pop-up, versions).
        public static GameObject PrefabsLibrary;
        // "MusicPrefab": Music with an AudioSource.
        public static GameObject Music;
        // "WindowsManager": WindowsManager with its window prefabs.
        public static GameObject WindowsManager;

        // The prefabs that PrefabsLibrary points at, for the scene builders.
        public static GameObject AchivePrefab;      // "AchivePrefab": Achivement with the 20 achievements
        /// <summary>
        /// This is built by BuildAchievements before AchivePrefab, which keeps a reference to it.
        /// </summary>
        public static GameObject AchiveWindow;      // the achievement pop-up (AchivementManager)
        public static GameObject Versions;          // "Versions": Versions
        public static GameObject TutorialManager;
        public static GameObject EndTurnBanner;     // EndTurnerController
        public static GameObject HealthBar;         // HealthBarController
        public static GameObject HitText;           // HitAnimationText
        public static GameObject FireEffect;
        public static GameObject FxDestination;
        /// <summary>
        /// FireEffect and both destination effects are built as looping 1 s effects.
        /// </summary>
        public static GameObject FxEnemyDestination;
        // Fonts[i] is what labels use; PrefabsLibrary.AtlasReplace points it at BaseFonts[i],
        // Chine or Korean by language.
        public static UIFont[] Fonts;
        /// <summary>
        /// BaseFonts[i] is the "_EN" partner of Fonts[i], made in the same loop.
        /// </summary>
        public static UIFont[] BaseFonts;

        /// <summary>
        /// The order of calls is needed. BuildLibrary reads what every earlier step made, and
        /// BuildTutorialManager reuses the tutorial windows from BuildWindows. BuildFonts comes
        /// before the builders that create labels.
        /// </summary>
        public static void Build()
        {
            GameSettings = Engine.CreateAsset("GameSettingsGO");
            GameSettings.AddComponent<CosmoSettings>();

            Versions = Engine.CreateAsset("Versions");
            CosmoVersions versions = Versions.AddComponent<CosmoVersions>();
            versions.TestVesrion = false;
            // These are plain values on Versions: not a test build, with 20 missions open.
            versions.MissionsOpen = 20;

            BuildFonts();
            BuildBattlePrefabs();
            BuildUnits();
            BuildAchievements();
            BuildWindows();
            BuildTutorialManager();
            BuildMusic();
            BuildLibrary();
        }

        // Helpers.

        static GameObject Child(GameObject parent, string name, float x, float y, float z)
        {
            // The child is created under the parent, and the position is local to that parent.
            GameObject go = Engine.CreateAsset(name, parent);
            go.transform.localPosition = new Vector3(x, y, z);
            return go;
        }

        static Material Mat(string name)
        {
            // Every material is a fresh Diffuse material carrying only its name. Nothing shares
            // materials, even when the names are the same.
            Material m = new Material(Shader.Find("Diffuse"));
            m.name = name;
            return m;
        }

        static Texture2D Tex(string name)
        {
            // This is a blank 128 x 128 texture that carries only its name.
            Texture2D t = new Texture2D(128, 128);
            t.name = name;
            return t;
        }

        // Animation clips of these names and lengths; clips named "*idle" and "move" loop.
        static Animation Clips(GameObject go, params object[] nameAndLength)
        {
            Animation anim = go.AddComponent<Animation>();
            // Reads the arguments in pairs. An odd count makes nameAndLength[i + 1] throw
            // IndexOutOfRangeException. A length passed as an int literal, such as 1 instead of
            // 1f, boxes as int, so the (float) unboxing throws InvalidCastException.
            for (int i = 0; i < nameAndLength.Length; i += 2)
            {
                string name = (string)nameAndLength[i];
                AnimationClip clip = new AnimationClip(name, (float)nameAndLength[i + 1]);
                // For example, "passive_idle", "active_idle", "arrow_idle" and "move" loop, while
                // "shoot", "hit" and "AchiveAnimation" keep the default wrap mode.
                if (name.EndsWith("idle") || name == "move")
                    clip.wrapMode = WrapMode.Loop;
                anim.AddClip(clip, name);
            }
            return anim;
        }

        // A blank particle effect (with a renderer) that plays once for `duration` seconds.
        public static GameObject Effect(string name, float duration, bool loop = false)
        {
            GameObject go = Engine.CreateAsset(name);
            AddParticles(go, duration, loop);
            return go;
        }

        static ParticleSystem AddParticles(GameObject go, float duration, bool loop)
        {
            // Each call makes its own additive particle material.
            go.AddComponent<MeshRenderer>().material = new Material(Shader.Find("Particles/Additive"));
            ParticleSystem ps = go.AddComponent<ParticleSystem>();
            ps.duration = duration;
            // The lifetime is fixed at 0.5 s; only the duration and the looping come from the
            // caller.
            ps.startLifetime = 0.5f;
            ps.loop = loop;
            return ps;
        }

        // Fonts (separate assets, as fonts are in Unity).

        static readonly string[] FontNames = { "MainFont", "TitleFont" };

        static void BuildFonts()
        {
            Fonts = new UIFont[FontNames.Length];
            BaseFonts = new UIFont[FontNames.Length];
            // Builds a parallel pair at each index. For example, index 0 gives "MainFont" and
            // "MainFont_EN".
            for (int i = 0; i < FontNames.Length; i++)
            {
                Fonts[i] = Font(FontNames[i]);
                BaseFonts[i] = Font(FontNames[i] + "_EN");
            }
        }

        static UIFont Font(string name)
        {
            // The font is a separate asset, not a child, and its material has the same name as the
            // font.
            UIFont font = Engine.CreateAsset(name).AddComponent<UIFont>();
            font.material = Mat(name);
            return font;
        }

        // The small battle prefabs: health bar, hit text, end-turn banner, fire.

        static void BuildBattlePrefabs()
        {
            HealthBar = Engine.CreateAsset("HealthBar");
            // At 0.015 scale, the 104-pixel background is about 1.56 world units wide.
            HealthBar.transform.localScale = Vector3.one * 0.015f;
            HealthBarController bar = HealthBar.AddComponent<HealthBarController>();
            Ui.Sprite(HealthBar, "Background", 0, 0, 104, 14);
            bar.damageSprite = Ui.Sprite(HealthBar, "Damage", 0, 0, 100, 10);
            // The damage and health sprites are the same size and sit at the same spot. Red marks
            // the damage sprite and green the health sprite.
            bar.healthSprite = Ui.Sprite(HealthBar, "Health", 0, 0, 100, 10);
            bar.damageSprite.color = Color.red;
            bar.healthSprite.color = Color.green;

            HitText = Engine.CreateAsset("HitText");
            HitText.transform.localScale = Vector3.one * 0.02f;
            HitAnimationText hit = HitText.AddComponent<HitAnimationText>();
            hit.lifeTime = 1f;
            hit.riseSpeed = 1f;
            Ui.Label(HitText, "Label", "", 0, 0);

            EndTurnBanner = Engine.CreateAsset("EndTurnBanner");
            EndTurnerController endTurn = EndTurnBanner.AddComponent<EndTurnerController>();
            // The background and text are children of ContentRoot, not of the banner itself.
            endTurn.ContentRoot = Ui.Node(EndTurnBanner, "Content", 0, 0);
            endTurn.BG = Ui.Sprite(endTurn.ContentRoot, "BG", 0, 0, 600, 120);
            endTurn.Text = Ui.Label(endTurn.ContentRoot, "Text", "", 0, 0);
            endTurn.TotalShowTime = 3f;
            // These are plain values kept as given: 3 and 2 seconds on EndTurnerController.
            endTurn.ShowTextTime = 2f;

            FireEffect = Effect("FireEffect", 1f, true);
            FxDestination = Effect("FxDestination", 1f, true);
            FxEnemyDestination = Effect("FxEnemyDestination", 1f, true);
        }

        // The tutorial manager with its arrows, drag hint and a text window for each direction.

        static void BuildTutorialManager()
        {
            TutorialManager = Engine.CreateAsset("TutorialManager");
            TutorialManager tm = TutorialManager.AddComponent<TutorialManager>();
            tm.DragDuration = 2f;

            GameObject arrow = Engine.CreateAsset("TutorialArrow");
            UISprite arrowSprite = arrow.AddComponent<UISprite>();
            arrowSprite.SetDimensions(60, 40);
            // The TutorialArrow component points at the sprite on its own GameObject.
            arrow.AddComponent<TutorialArrow>().Arrow = arrowSprite;
            tm.ArrowPrefab = arrow;

            // There are two 3D arrows, green first and red second, each with a looping
            // "arrow_idle" clip.
            tm.Arrow3DPrefabs = new GameObject[] { Arrow3D("Arrow3DGreen"), Arrow3D("Arrow3DRed") };

            tm.DragPrefab = Engine.CreateAsset("TutorialDrag");
            tm.DragPrefab.AddComponent<UISprite>().SetDimensions(60, 60);

            // Indexed by TutorialManager.Direction: Left, Right, Top, Bottom.
            tm.TextWindowPrefabs = new GameObject[] {
                s_TutorialWindows[0].gameObject, s_TutorialWindows[1].gameObject,
                TutorialWindow("TutorialWndTop").gameObject, TutorialWindow("TutorialWndBottom").gameObject };
        }

        static GameObject Arrow3D(string name)
        {
            GameObject go = Engine.CreateAsset(name);
            go.AddComponent<MeshRenderer>().sharedMaterial = Mat(name);
            Clips(go, "arrow_idle", 1f);
            return go;
        }

        // Music: a long blank track that loops.

        static void BuildMusic()
        {
            Music = Engine.CreateAsset("MusicPrefab");
            AudioSource source = Music.AddComponent<AudioSource>();
            source.clip = AudioClip.Create("MainTheme", 600f);
            // The clip loops, and nothing plays when the prefab is created.
            source.loop = true;
            source.playOnAwake = false;
            Music.AddComponent<CosmoMusic>();
        }

        // The library: every field filled.

        static void BuildLibrary()
        {
            PrefabsLibrary = Engine.CreateAsset("PrefabsLibraryGO");
            Library lib = PrefabsLibrary.AddComponent<Library>();
            lib.TutorialManager = TutorialManager;
            lib.endTurnPrefab = EndTurnBanner;
            lib.healthBarPrefab = HealthBar;
            lib.HitAnimationPrefab = HitText;
            lib.fxDestination = FxDestination;
            lib.fxEnemyDestination = FxEnemyDestination;
            lib.AchivePrefab = AchivePrefab;
            lib.Versions = Versions;
            lib.FireEffect = FireEffect;
            lib.Fonts = Fonts;
            lib.BaseFonts = BaseFonts;
            // The Chinese and Korean fonts are made only here, so they are not part of Fonts or
            // BaseFonts.
            lib.Chine = Font("ChineFont");
            lib.Korean = Font("KoreanFont");

            // Each slot is a LevelCount-long chain from UnitLevels. Indexing by UnitClassType only
            // works once BuildUnits has filled PlayerUnits.
            lib.scoutPrefabs = PlayerUnits[(int)UnitClassType.Scout];
            lib.heavyPrefabs = PlayerUnits[(int)UnitClassType.MeleeTank];
            lib.rangePrefabs = PlayerUnits[(int)UnitClassType.RangeTank];
            lib.shturmPrefabs = PlayerUnits[(int)UnitClassType.Fighter];
            lib.artileryPrefabs = PlayerUnits[(int)UnitClassType.Arta];
            lib.supportPrefabs = PlayerUnits[(int)UnitClassType.Support];

            lib.scoutEnemyPrefabs = EnemyUnits[(int)UnitClassType.Scout];
            lib.heavyEnemyPrefabs = EnemyUnits[(int)UnitClassType.MeleeTank];
            lib.rangeEnemyPrefabs = EnemyUnits[(int)UnitClassType.RangeTank];
            lib.shturmEnemyPrefabs = EnemyUnits[(int)UnitClassType.Fighter];
            lib.artileryEnemyPrefabs = EnemyUnits[(int)UnitClassType.Arta];
            lib.supportEnemyPrefabs = EnemyUnits[(int)UnitClassType.Support];
            // The turrets and the transport exist only in EnemyUnits, so they have AI prefabs
            // only.
            lib.laserTuretEnemyPrefabs = EnemyUnits[(int)UnitClassType.LaserTuret];
            lib.gunTuretEnemyPrefabs = EnemyUnits[(int)UnitClassType.GunTuret];
            lib.transportEnemyPrefabs = EnemyUnits[(int)UnitClassType.Transport];

            // These use the enum names, not the spec names. For example, "MeleeTank" gives
            // "MeleeTankBG1" to "MeleeTankBG3".
            lib.scoutBG = BGs("Scout");
            lib.heavyBG = BGs("MeleeTank");
            lib.rangeBG = BGs("RangeTank");
            lib.shturmBG = BGs("Fighter");
            lib.artileryBG = BGs("Arta");
            lib.supportBG = BGs("Support");

            // MaterialManager is made with new, not added as a component. Every material is a
            // fresh named Diffuse material.
            MaterialManager mm = new MaterialManager();
            mm.OptionWindowMaterial = Mat("OptionWindow");
            mm.UnitViewBGMaterial = Mat("UnitViewBG");
            mm.UnitViewBlueHealthBarM = Mat("UnitViewBlueHealthBar");
            mm.UnitViewRedHealthBarMat = Mat("UnitViewRedHealthBar");
            mm.UnitViewiconBGMaterial = Mat("UnitViewIconBG");
            mm.UIControllerActiveMaterial = Mat("UIControllerActive");
            mm.UIControllerBulletMateral = Mat("UIControllerBullet");
            mm.ChooseUnitUnitNamesMaterial = Mat("ChooseUnitUnitNames");
            mm.InGameBackgroundMaterial = Mat("InGameBackground");
            mm.TutorialInfoMaterial = Mat("TutorialInfo");
            mm.GameOverBodyMaterial = Mat("GameOverBody");
            mm.GameOverStarIconMaterial = Mat("GameOverStarIcon");
            mm.GameOverIconDoneMaterial = Mat("GameOverIconDone");
            mm.GameOverIconNotDoneMaterial = Mat("GameOverIconNotDone");
            mm.EndTurnMaterial = Mat("EndTurn");
            mm.PauseBodyMaterial = Mat("PauseBody");
            mm.ToolTipBodyMaterial = Mat("ToolTipBody");
            mm.ToolTipBorderMaterial = Mat("ToolTipBorder");
            mm.ToolTipNextMaterial = Mat("ToolTipNext");
            mm.InfoBodyMaterial = Mat("InfoBody");
            mm.InfoBonusMaterial = Mat("InfoBonus");
            mm.InfoBonusMaterials = new Material[BonusCellTypes.Length];
            // This follows BonusCellTypes order, so index i matches cell i of the unit info
            // window. For example, index 0 is "InfoBonusHeal".
            for (int i = 0; i < BonusCellTypes.Length; i++)
                mm.InfoBonusMaterials[i] = Mat("InfoBonus" + BonusCellTypes[i]);
            lib.materialManager = mm;
        }

        // One background picture for each level of a class.
        static Texture[] BGs(string className)
        {
            // There is one texture per level, numbered from 1.
            Texture[] bgs = new Texture[LevelCount];
            for (int i = 0; i < LevelCount; i++)
                bgs[i] = Tex(className + "BG" + (i + 1));
            return bgs;
        }
    }
}
