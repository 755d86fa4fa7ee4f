using System.Collections.Generic;
using UnityEngine;
using melritec.unity.cosmo;

namespace Host
{
    // The prefabs that only the battle scenes point at, made once for the session as blank
    // placeholders: hit and explosion effects, the spawn flash, the HUD's unit view, the bullet
    // and cell icons, and blank sound clips.
    public static class BattlePrefabs
    {
        public static GameObject[] HitEffects;
        public static GameObject[] Explosions;
        // FactionManager.UnitSpawnAnim: particles and the "pickup_001" clip.
        public static GameObject SpawnAnim;
        // UIController.UnitPrefab.
        public static GameObject UnitView;
        public static GameObject Bullet;
        public static GameObject Cell;

        public static void Build()
        {
            // Assets die with the engine: a new session builds them again.
            if (SpawnAnim != null)
                return;

            HitEffects = new GameObject[5];
            string[] hitNames = { "HitScout", "HitHeavy", "HitRange", "HitFighter", "HitArt" };
            for (int i = 0; i < hitNames.Length; i++)
                HitEffects[i] = Assets.Effect(hitNames[i], 0.5f);
            Explosions = new[] { Assets.Effect("Explosion1", 1.5f), Assets.Effect("Explosion2", 1.5f) };

            SpawnAnim = Assets.Effect("SpawnAnim", 1f);
            Animation anim = SpawnAnim.AddComponent<Animation>();
            anim.AddClip(new AnimationClip("pickup_001", 1f), "pickup_001");

            UnitView = Engine.CreateAsset("UnitView");
            FillUnitView(UnitView);

            Bullet = Engine.CreateAsset("Bullet");
            Bullet.AddComponent<UISprite>().SetDimensions(12, 24);
            Cell = Engine.CreateAsset("Cell");
            Cell.AddComponent<UISprite>().SetDimensions(110, 110);
        }

        // A unit's icon in the HUD: the button with its collider, the picture (a direct child, as
        // UIController.UnitIsLocked reaches the collider through its parent), the health and
        // ammo bars and numbers, the level, the captain's star and the death mark.
        public static UnitView FillUnitView(GameObject go)
        {
            UISprite frame = go.AddComponent<UISprite>();
            frame.SetDimensions(110, 110);
            BoxCollider box = go.AddComponent<BoxCollider>();
            box.size = new Vector3(110, 110, 1);
            go.AddComponent<UIButtonClick>();
            UnitView view = go.AddComponent<UnitView>();
            view.UnitIconBG = Ui.Sprite(go, "IconBG", 0, 0, 100, 100);
            view.UnitIconBG.spriteName = "Unit View BG";
            view.UnitIcon = Ui.Texture(go, "Icon", 0, 0, 96, 96);
            view.UnitIcon.material = Mat("UnitIcon");
            view.HealthBarBG = Ui.Sprite(go, "HealthBarBG", 0, -44, 100, 8);
            view.HealtBarFG = Ui.Sprite(go, "HealthBar", 0, -44, 100, 8);
            view.AmmoBarFG = Ui.Sprite(go, "AmmoBar", 0, -54, 100, 6);
            view.HealthCountLabel = Ui.Label(go, "Health", "", -30, 40);
            view.BulletCountLabel = Ui.Label(go, "Ammo", "", 30, 40);
            view.UnitLevelLavel = Ui.Label(go, "Level", "", -40, -30);
            view.CaptainStar = Ui.Sprite(go, "CaptainStar", 40, -30, 24, 24);
            view.CaptainStar.gameObject.SetActive(false);
            view.DeathIcon = Ui.Sprite(go, "DeathIcon", 0, 0, 60, 60);
            view.DeathIcon.gameObject.SetActive(false);
            return view;
        }

        public static Material Mat(string name)
        {
            Material m = new Material(Shader.Find("Diffuse"));
            m.name = name;
            return m;
        }

        public static Mesh Box(Vector3 center, Vector3 size)
        {
            Mesh mesh = new Mesh();
            mesh.bounds = new Bounds(center, size);
            return mesh;
        }

        public static AudioClip Clip(string name, float seconds)
        {
            return AudioClip.Create(name, seconds);
        }

        public static List<AudioClip> Clips(string name, int count, float seconds)
        {
            List<AudioClip> list = new List<AudioClip>();
            for (int i = 0; i < count; i++)
                list.Add(Clip(name + (i + 1), seconds));
            return list;
        }
    }
}
