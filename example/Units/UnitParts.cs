// The parts a unit prefab is made of (what the game's prefab files hold): the unit body with its Army script,
// box collider and hit circles, the muzzle and its bullets, the blast a shell leaves, the aim helpers.
// Sizes are in world units: one grid cell is 1 wide.
using System;
using System.Collections.Generic;
using Example.Scenes;
using TrueSync;
using UnityEngine;

namespace Example.Units
{
    public static class UnitParts
    {
        // A class no rule of the game tests (ArmyClass holds only the classes the code names): plain units.
        public const ArmyClass Plain = (ArmyClass)100;

        // A helper type other than BALLISTA (HelperType names only BALLISTA): it releases at once when shown.
        public const HelperType Instant = (HelperType)1;

        // An object of the prefab with a TSTransform (first, as TrueSync objects carry it) and the scripts.
        public static GameObject TsObj(string name, GameObject parent, params Type[] scripts)
        {
            GameObject go = Build.Obj(name, parent, typeof(TSTransform));
            foreach (Type t in scripts)
            {
                go.AddComponent(t);
            }
            return go;
        }

        public static GameObject Hidden(string name, GameObject parent, params Type[] scripts)
        {
            GameObject go = Build.Obj(name, parent, scripts);
            go.SetActive(false);
            return go;
        }

        // A hit circle (OnCol) named as the unit's rules read it ("body", "head").
        public static OnCol Col(string name, GameObject parent, Vector3 at, float radius, bool enabled = true)
        {
            GameObject go = TsObj(name, parent, typeof(OnCol));
            go.transform.localPosition = at;
            OnCol col = go.GetComponent<OnCol>();
            col.radius = radius;
            col.lastCol = new List<OnCol>();
            col.enabled = enabled;
            return col;
        }

        public static AudioClip[] Clips(string unit)
        {
            // Hit, heal, death.
            return new[] { new AudioClip { name = unit + "Hit" }, new AudioClip { name = unit + "Heal" }, new AudioClip { name = unit + "Dead" } };
        }

        // The unit body under the prefab root (the Snap's child 0): its Army script with the fields every unit reads.
        public static T Body<T>(GameObject root, string name, ArmyType type, ArmyClass armyClass, DragType drag, bool human) where T : Army
        {
            GameObject body = TsObj(name, root, typeof(T), typeof(BoxCollider), typeof(AudioSource), typeof(SpriteRenderer), typeof(Animator));
            body.GetComponent<BoxCollider>().size = new Vector3(0.8f, 0.9f, 1f);
            body.GetComponent<SpriteRenderer>().size = new Vector2(0.8f, 0.9f);
            T army = body.GetComponent<T>();
            Build.Set(army, "_armyType", type);
            Build.Set(army, "_armyClass", armyClass);
            Build.Set(army, "_dragType", drag);
            Build.Set(army, "_changeColorsSprite", new[] { body.GetComponent<SpriteRenderer>() });
            Build.Set(army, "levels", new Level[0]);
            Build.Set(army, "redGos", new[] { Hidden("red", body) });
            Build.Set(army, "blueGos", new[] { Build.Obj("blue", body) });
            Build.Set(army, "_animators", new[] { body.GetComponent<Animator>() });
            Build.Set(army, "sounds", Clips(name));
            Build.Set(army, "audioSource", body.GetComponent<AudioSource>());
            Build.Set(army, "onDeadGo", Hidden("dead", body));
            Build.Set(army, "deactiveOnDeadGo", Build.Obj("alive", body));
            Build.Set(army, "_slots", new List<Slot>());
            Build.Set(army, "selectedGo", Hidden("selected", body));
            army.bombPositions = new[] { Build.Obj("bombPosition1", body).transform, Build.Obj("bombPosition2", body).transform };
            army.bombPositions[0].localPosition = new Vector3(0f, 0.2f, 0f);
            army.bombPositions[1].localPosition = new Vector3(0f, -0.2f, 0f);
            army.headShootGo = Hidden("headShoot", body);
            army.bloodGo = Hidden("blood", body);
            army.teslaAnim = Hidden("tesla", body);
            army.isEfficent = true;
            army.cols = human
                ? new[] { Col("body", body, new Vector3(0f, -0.1f, 0f), 0.3f), Col("head", body, new Vector3(0f, 0.3f, 0f), 0.15f) }
                : new[] { Col("body", body, Vector3.zero, 0.4f) };
            army.bullets = new Bullet[0];
            return army;
        }

        // Where the unit's shots leave from (the bullets' parent), ahead of the unit.
        public static GameObject Muzzle(Army army)
        {
            GameObject muzzle = Build.Obj("muzzle", army.gameObject);
            muzzle.transform.localPosition = new Vector3(0.45f, 0.1f, 0f);
            return muzzle;
        }

        // A bullet of the given script (inactive until fired; its hit circle wakes 12 frames after it is fired).
        public static T Shot<T>(string name, GameObject parent, BulletDamageType damageType, BulletType type = BulletType.NORMAL) where T : Bullet
        {
            GameObject go = TsObj(name, parent, typeof(OnCol), typeof(T), typeof(SpriteRenderer), typeof(AudioSource));
            go.SetActive(false);
            go.GetComponent<SpriteRenderer>().size = new Vector2(0.2f, 0.2f);
            OnCol col = go.GetComponent<OnCol>();
            col.radius = 0.08f;
            col.lastCol = new List<OnCol>();
            col.enabled = false;
            T bullet = go.GetComponent<T>();
            Build.Set(bullet, "_bulletDamageType", damageType);
            Build.Set(bullet, "_bulletType", type);
            Build.Set(bullet, "_slots", new List<Slot>());
            Field(bullet, "trans", go.GetComponent<TSTransform>());
            return bullet;
        }

        // The blast a shell, grenade or bomb leaves where it lands ("Explore", which every unit's rules read by
        // name); it is not counted as a shot of the turn, and its clip switches it off again (or removes `remove`).
        public static Bullet Blast(GameObject parent, float radius = 0.5f, GameObject remove = null, bool clip = true)
        {
            GameObject go = TsObj("Explore", parent, typeof(OnCol), typeof(Bullet), typeof(AnimationDeactive));
            if (clip)
            {
                go.AddComponent<ExplosionClip>().destroy = remove != null;
            }
            go.SetActive(false);
            OnCol col = go.GetComponent<OnCol>();
            col.radius = radius;
            col.lastCol = new List<OnCol>();
            col.enabled = false;
            Bullet bullet = go.GetComponent<Bullet>();
            bullet.isBomb = true;
            Build.Set(bullet, "_bulletType", BulletType.IGNORE_TRENCH);
            Build.Set(bullet, "_slots", new List<Slot>());
            go.GetComponent<AnimationDeactive>().deactiveObject = remove == null ? new GameObject[0] : new[] { remove };
            return bullet;
        }

        // A drag aim helper (BALLISTA): it follows the pointer and hands its turn, and range when it has a range
        // sprite, to the unit on release. The range equals the drag distance.
        public static Helper DragHelper(Army army, string name = "helper", bool range = false)
        {
            GameObject go = Hidden(name, army.gameObject, typeof(Helper), typeof(Tube));
            Helper helper = go.GetComponent<Helper>();
            Build.Set(helper, "tube", go.GetComponent<Tube>());
            if (range)
            {
                Build.Set(helper, "rangGo", Build.Obj("range", go));
                Build.Set(helper, "rangeSpriteOffset", (FP)(30f / Screen.width));
            }
            return helper;
        }

        // A point unit's helper: shown on the target when the unit acts, it ends the shot's aiming at once.
        public static Helper PointHelper(Army army)
        {
            GameObject go = Hidden("helper", army.gameObject, typeof(Helper));
            Helper helper = go.GetComponent<Helper>();
            helper.HelperType = Instant;
            Build.Set(helper, "activeLinkObject", Build.Obj("target", go));
            return helper;
        }

        // Sets a field if the script has it (the bullet scripts name their own TSTransform field alike).
        public static void Field(Component script, string field, object value)
        {
            try
            {
                Build.Set(script, field, value);
            }
            catch (ArgumentException)
            {
            }
        }
    }
}
