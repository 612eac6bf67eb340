/*
 * Attaches pooled outline objects to particles and colors them as selected or done. Each particle
 * transform maps to at most one outline renderer. AddTo spawns one from the pool prefab named
 * after the particle type only when the particle has none yet; otherwise it just switches the
 * material. RemoveFrom and RemoveAll move outlines back under the pool and despawn them. The pool
 * and materials are static and set in Awake, and AddTo and RemoveFrom do nothing before that.
 */
using System.Collections.Generic;
using UnityEngine;
using PathologicalGames;


namespace torderex.cybevan.Blocks
{
    [RequireComponent(typeof(PathologicalGames.SpawnPool))]
    public class BlocksOutline : MonoBehaviour
    {
        /// <summary>
        /// Static and cleared in Awake. Entries whose keys have been destroyed remain until
        /// RemoveFrom or RemoveAll is called.
        /// </summary>
        public static Dictionary<Transform, Renderer> OutlineObjs = new Dictionary<Transform, Renderer>();
        private static SpawnPool spawnPool;

        public enum ColorType
        {
            Selected,
            Done,
        }
        public Material selectedMal;
        public Material doneMal;

        private static Material SelectedMal;
        private static Material DoneMal;

        void Awake()
        {
            BlocksOutline blocksOutline = FindObjectOfType<BlocksOutline>();
            spawnPool = blocksOutline.GetComponent<PathologicalGames.SpawnPool>();
            SelectedMal = blocksOutline.selectedMal;
            DoneMal = blocksOutline.doneMal;
            OutlineObjs.Clear();
        }

        public static void AddTo(Transform particle, string particleType, ColorType colorType = ColorType.Selected)
        {
            if (spawnPool == null)
            {
                return;
            }

            Renderer outline = null;
            // Repeated calls for the same particle reuse its outline, so only the color changes.
            if (!OutlineObjs.TryGetValue(particle, out outline))
            {
                PrefabPool pool = spawnPool._perPrefabPoolOptions.Find((PrefabPool s) =>
                {
                    return s.prefab.name == particleType;
                });
                GameObject obj = spawnPool.Spawn(pool.prefab).gameObject;
                outline = obj.GetComponent<Renderer>();
                OutlineObjs.Add(particle, outline);
            }

            outline.material = GetMaterial(colorType);
            outline.transform.parent = particle;
            outline.transform.localEulerAngles = Vector3.zero;
            outline.transform.localPosition = Vector3.zero;
            // A scale of 1.001 makes the outline 0.1% larger than the particle it covers.
            outline.transform.localScale = Vector3.one * 1.001f;
        }

        public static void RemoveFrom(Transform particle)
        {
            if (spawnPool == null)
            {
                return;
            }
            Renderer outline = null;
            if (OutlineObjs.TryGetValue(particle, out outline) && outline != null)
            {
                // Outlines are children of their particle, so each is moved back under the pool
                // before Despawn.
                if (outline.transform.parent != spawnPool.transform)
                {
                    outline.transform.parent = spawnPool.transform;
                }
                spawnPool.Despawn(outline.transform);
                OutlineObjs.Remove(particle);
            }
        }

        public static void RemoveAll()
        {
            foreach (var item in OutlineObjs.Values)
            {
                if (item != null)
                {
                    if (item.transform.parent != spawnPool.transform)
                    {
                        item.transform.parent = spawnPool.transform;
                    }
                    spawnPool.Despawn(item.transform);
                }
            }
            // Cleared after the loop rather than inside it, since the dictionary can't change
            // while it is being enumerated.
            OutlineObjs.Clear();
        }

        static Material GetMaterial(ColorType colorType)
        {
            switch (colorType)
            {
                case ColorType.Selected: return SelectedMal;
                // Any value other than Selected maps to the done material.
                default: return DoneMal;
            }
        }
    }
}
