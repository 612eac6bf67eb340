/*
 * Builds a sculpt as a tree of GameObjects from BlocksModelData: a root, then one object per part,
 * per step and per particle. Particles are spawned from the pool prefab whose name equals the
 * particle type. Each gets two materials: a per-color copy of the standard material, cached by
 * RGB, and the outline material with the same name as the type. DestroySculpt and DestroyAll
 * return particles to the shared SpawnPool. The pool and materials are static and are looked up
 * from the scene's BlocksLibrary on the first particle spawn, so both destroy methods depend on a
 * sculpt having been created first.
 */
using System.Collections.Generic;
using UnityEngine;
using PathologicalGames;

namespace torderex.cybevan.Blocks
{
    [RequireComponent(typeof(PathologicalGames.SpawnPool))]
    public class BlocksLibrary : MonoBehaviour
    {
        private static bool inited = false;
        /// <summary>
        /// Keyed by a 0–255 RGB vector, so each color gets one material instance shared by every
        /// particle of that color.
        /// </summary>
        private static Dictionary<Vector3, Material> StandardMaterials = new Dictionary<Vector3, Material>();

        public  Material standardMaterial;
        public  List<Material> outlines;
        private static List<Material> Outlines;
        private static Material StandardMaterial;

        private static SpawnPool spawnPool;

        public static GameObject CreateSculpt(BlocksModelData data)
        {
            GameObject sculpt = new GameObject(data.name);
            // Parts, steps and particles all use local poses, so moving this root moves the whole
            // sculpt.
            sculpt.transform.position = Vector3.zero;
            sculpt.transform.eulerAngles = Vector3.zero;
            sculpt.transform.localScale = Vector3.one;


            for (int i = 0; i < data.parts.Count; i++)
            {
                BlocksModelData.Part partValue = data.parts[i];
                #region part

                GameObject partGO = new GameObject(partValue.partName);
                partGO.transform.parent = sculpt.transform;
                partGO.transform.localPosition = partValue.defaultPos;
                partGO.transform.localEulerAngles = Vector3.zero;
                partGO.transform.localScale = Vector3.one;
                foreach (var stepValue in partValue.steps)
                {
                    #region step
                    // Named by the step's position in the list, such as "Step0" or "Step1".
                    GameObject stepGO = new GameObject("Step" + partValue.steps.IndexOf(stepValue));
                    stepGO.transform.parent = partGO.transform;
                    stepGO.transform.localPosition = stepValue.defaultPos;
                    stepGO.transform.localEulerAngles = Vector3.zero;
                    stepGO.transform.localScale = Vector3.one;

                    foreach (var particleValue in stepValue.particles)
                    {
                        #region particle
                        GameObject particle = InstantiateParticle(particleValue.type, particleValue.color);
                        particle.transform.parent = stepGO.transform;
                        particle.transform.localPosition = particleValue.defaultPos;
                        particle.transform.localEulerAngles = particleValue.defaultRot;
                        particle.transform.localScale = Vector3.one;


                        #endregion
                    }
                    #endregion
                }
                #endregion
            }

            return sculpt;
        }

        public static void DestroySculpt(GameObject sculpt)
        {

            if (sculpt != null)
            {
                // Takes inactive children too. Each particle is moved under the pool before it is
                // despawned, so destroying the sculpt root afterwards doesn't destroy pooled
                // objects.
                MeshRenderer[] renders = sculpt.GetComponentsInChildren<MeshRenderer>(true);
                for (int i = 0; i < renders.Length; i++)
                {
                    renders[i].transform.parent = spawnPool.transform;
                    DestroyParticle(renders[i].gameObject);
                }
                Destroy(sculpt);
            }
        }

        public static void DestroyAll()
        {
            if (spawnPool != null)
            {
                // Walks backward so that indices stay valid if Despawn removes entries from the
                // list. Reparenting first keeps despawned items out of trees that may be destroyed
                // later.
                for (int i = spawnPool._spawned.Count - 1; i >= 0; i--)
                {
                    if (spawnPool._spawned[i] != null)
                    {
                        spawnPool._spawned[i].parent = spawnPool.transform;
                        spawnPool.Despawn(spawnPool._spawned[i]);
                    }
                }
            }

        }
        static Material GetBlocksMaterial(Vector3 rgb)
        {

            Material material = null;
            if (!StandardMaterials.TryGetValue(rgb, out material))
            {
                material = Instantiate(StandardMaterial);
                // Scales 0–255 channels to 0–1; for example, (255, 128, 0) becomes (1, about
                // 0.502, 0).
                material.color = new Color(rgb.x / 255, rgb.y / 255, rgb.z / 255);
                // Each new color takes the next queue slot: the first gets 2001 and the second
                // 2002, so draw order follows creation order.
                material.renderQueue = 2001 + StandardMaterials.Count;
                StandardMaterials.Add(rgb, material);
            }

            return material;
        }

        static Material GetOutlineMaterial(string type)
        {
            // Returns null when no outline material has the type's name.
            return Outlines.Find((Material s) =>
            {
                return s.name == type;
            });
        }

        static GameObject InstantiateParticle(string particleType, Vector3 color)
        {
            if (!inited)
            {
                Init();
            }
            PrefabPool pool = spawnPool._perPrefabPoolOptions.Find((PrefabPool s) =>
            {
                return s.prefab.name == particleType;
            });

            GameObject particle = spawnPool.Spawn(pool.prefab).gameObject;
            MeshRenderer render = particle.GetComponent<MeshRenderer>();

            // Slot 0 holds the colored fill and slot 1 the matching outline.
            Material[] materials = new Material[2];
            materials[0] = GetBlocksMaterial(color);
            materials[1] = GetOutlineMaterial(particleType);
            render.materials = materials;
            return particle;
        }

        static void DestroyParticle(GameObject particle)
        {
            if (particle != null)
            {
                spawnPool.Despawn( particle.transform);
            }
        }

        static void Init()
        {
            // Skipped once spawnPool is set, so the statics are filled from the first
            // BlocksLibrary found.
            if (spawnPool == null)
            {
                BlocksLibrary blockLib = GameObject.FindObjectOfType<BlocksLibrary>();
                spawnPool = blockLib.GetComponent<SpawnPool>();
                StandardMaterial = blockLib.standardMaterial;
                Outlines = blockLib.outlines;
            }
        }
    }
}
