/*
 * Gives a character a random look at Start, reproducible from a seed. The seed comes from the
 * object's AtavismNode Oid when that component exists, otherwise from the inspector value, and as
 * a last resort from a cryptographic random source. It then seeds Unity's global Random and draws
 * from it in a fixed order: first a color for each matching material slot, then one swap per mesh
 * component, then a keep-or-hide flip per optional part. The same seed, hierarchy and inspector
 * lists therefore give the same look, but reordering those steps or adding draws in between
 * changes the outcome for every seed.
 */
using System.Collections.Generic;
using UnityEngine;
using Atavism;
using System.Linq;

namespace BelneTra
{
    public class MobCustomizer : MonoBehaviour
    {
        /// <summary>
        /// Each entry turns its base object off and turns exactly one of its swaps on; this runs
        /// before mobComponents, so their requirement checks see the chosen swap.
        /// </summary>
        public List<MeshComponent> meshComponents;
        /// <summary>
        /// Optional parts, decided after the mesh swaps in ascending order of how many requirements
        /// they have.
        /// </summary>
        public List<MobComponent> mobComponents;
        /// <summary>
        /// Rules for tinting renderer slots, matched against slot materials by name.
        /// </summary>
        public List<MaterialReplacement> materialReplacements;
        /// <summary>
        /// Palette that GetRandomColor uses for entries whose trueForSkin is false.
        /// </summary>
        public Color[] hairColors = { new Color32(255, 245, 223, 255), new Color32(255, 221, 196, 255), new Color32(255, 217, 174, 255), new Color32(255, 203, 147, 255), new Color32(246, 226, 172, 255), new Color32(255, 216, 185, 255), new Color32(238, 194, 168, 255), new Color32(220, 183, 139, 255), new Color32(243, 183, 141, 255), new Color32(231, 173, 134, 255), new Color32(228, 171, 132, 255), new Color32(205, 154, 119, 255), new Color32(202, 149, 117, 255), new Color32(214, 139, 98, 255), new Color32(204, 138, 111, 255), new Color32(196, 139, 105, 255), new Color32(198, 127, 90, 255), new Color32(180, 113, 81, 255), new Color32(164, 103, 74, 255), new Color32(147, 92, 65, 255), new Color32(134, 85, 60, 255), new Color32(165, 115, 88, 255), new Color32(152, 105, 81, 255), new Color32(142, 100, 77, 255), new Color32(134, 85, 60, 255), new Color32(137, 58, 46, 255), new Color32(136, 65, 67, 255), new Color32(145, 52, 0, 255), new Color32(109, 68, 49, 255), new Color32(88, 53, 39, 255), new Color32(76, 46, 33, 255), new Color32(65, 39, 28, 255), new Color32(255, 198, 237, 255), new Color32(150, 254, 255, 255), new Color32(180, 255, 201, 255), new Color32(214, 201, 255, 255), new Color32(255, 0, 0, 255), new Color32(21, 38, 137, 255), new Color32(0, 255, 132, 255), new Color32(204, 97, 255, 255), new Color32(225, 225, 225, 255), new Color32(179, 179, 179, 255), new Color32(132, 132, 132, 255), new Color32(0, 0, 0, 255) };
        /// <summary>
        /// Palette that GetRandomColor uses for entries whose trueForSkin is true.
        /// </summary>
        public Color[] skinColors = { new Color32(255, 245, 223, 255), new Color32(255, 221, 196, 255), new Color32(255, 217, 174, 255), new Color32(255, 203, 147, 255), new Color32(246, 226, 172, 255), new Color32(255, 216, 185, 255), new Color32(238, 194, 168, 255), new Color32(220, 183, 139, 255), new Color32(243, 183, 141, 255), new Color32(231, 173, 134, 255), new Color32(228, 171, 132, 255), new Color32(205, 154, 119, 255), new Color32(202, 149, 117, 255), new Color32(214, 139, 98, 255), new Color32(204, 138, 111, 255), new Color32(196, 139, 105, 255), new Color32(198, 127, 90, 255), new Color32(180, 113, 81, 255), new Color32(164, 103, 74, 255), new Color32(147, 92, 65, 255), new Color32(134, 85, 60, 255), new Color32(165, 115, 88, 255), new Color32(152, 105, 81, 255), new Color32(142, 100, 77, 255), new Color32(134, 85, 60, 255), new Color32(137, 58, 46, 255), new Color32(136, 65, 67, 255), new Color32(145, 52, 0, 255), new Color32(109, 68, 49, 255), new Color32(88, 53, 39, 255), new Color32(76, 46, 33, 255), new Color32(65, 39, 28, 255), new Color32(225, 225, 225, 255), new Color32(179, 179, 179, 255), new Color32(132, 132, 132, 255), new Color32(0, 0, 0, 255) };

        /// <summary>
        /// -1 means no seed has been chosen yet; an AtavismNode Oid replaces any value set here.
        /// </summary>
        public long seed = -1;
        /// <summary>
        /// Holds the int that was actually passed to Random.InitState, so the hashed seed can be
        /// inspected.
        /// </summary>
        public int randomizedValue;
        [System.Serializable]
        public class MobComponent
        {
            /// <summary>
            /// Each object here gets its own activation decision, not one decision for the group.
            /// </summary>
            public List<GameObject> gameObjects;
            /// <summary>
            /// Every object listed must have activeSelf true, checking only its own flag and not
            /// its parents, or the whole entry is skipped and stays disabled.
            /// </summary>
            public List<GameObject> requiredComponents;
            /// <summary>
            /// When true, the coin flip is skipped and every object in the entry is enabled once
            /// its requirements pass.
            /// </summary>
            public bool requiredItem;
        }
        [System.Serializable]
        public class MeshComponent
        {
            /// <summary>
            /// Base object that is always deactivated, even when there are no swaps to replace it.
            /// </summary>
            public GameObject gameObject;
            public List<GameObject> swappableComponents;
        }
        private AtavismNode node;

        [System.Serializable]
        public class MaterialReplacement
        {
            /// <summary>
            /// Pool drawn from for every slot visited; an empty pool makes the entry do nothing at
            /// all.
            /// </summary>
            public List<Material> replacementMaterials;
            /// <summary>
            /// Compared by name only, so a different asset with the same name also matches.
            /// </summary>
            public Material currentMaterial;
            /// <summary>
            /// Holds the last pick from the pool for a matching slot; RandomizeMaterials records it
            /// but does not put it on the renderer.
            /// </summary>
            public Material replacementMaterial;
            /// <summary>
            /// When false, a matching slot still gets a property block, but no color is set in it.
            /// </summary>
            public bool randomColor;
            public bool trueForSkin;
            /// <summary>
            /// Holds the last color applied; with several matching slots, the last one wins.
            /// </summary>
            public Color currentColor;
        }
        void Start()
        {
            // Resolve the seed before any draw, because InitState resets the shared generator that
            // every later step depends on.
            node = GetComponent<AtavismNode>();
            if (node)
            { 
                seed = node.Oid;
            }
            if (seed == -1)
            {
                // Only reached when there is no node and no seed in the inspector, so the look is
                // then not reproducible.
                seed = GenerateCryptographicallySecureRandomNumber();
            }
            InitializeRandomWithLongSeed(seed);
            RandomizeMaterials();
            ActivateComponents();
        }

        long GenerateCryptographicallySecureRandomNumber()
        {
            using (var rng = new System.Security.Cryptography.RNGCryptoServiceProvider())
            {
                // Fill one long's worth of random bytes and read them back as a long.
                byte[] buffer = new byte[8]; // 8 bytes for a long value
                rng.GetBytes(buffer);
                // Taking the absolute value means the result can never equal the -1 sentinel.
                return System.Math.Abs(System.BitConverter.ToInt64(buffer, 0));
            }
        }
        public void InitializeRandomWithLongSeed(long longSeed)
        {
            // Convert long to int through its hash code
            int intSeed = longSeed.GetHashCode();
            randomizedValue = intSeed;
            // Now use the int seed to initialize your random number generator
            Random.InitState(intSeed);
        }
        private void RandomizeMaterials()
        {
            // GetComponentsInChildren also includes renderers on this object itself and, with the
            // default arguments, only active children.
            List<SkinnedMeshRenderer> smrs = new List<SkinnedMeshRenderer>();
            smrs.AddRange(this.gameObject.GetComponentsInChildren<SkinnedMeshRenderer>());
            foreach (SkinnedMeshRenderer smr in smrs)
            {
                if (smr)
                {
                    Material[] smrMaterials = smr.sharedMaterials;
                    for (int i = 0; i < smrMaterials.Length; i++)
                    {
                        // Each slot gets its own block, applied per index, so no tint carries over
                        // from an earlier slot. This tints the slot without writing to the shared
                        // material asset that other creatures use.
                        MaterialPropertyBlock block = new MaterialPropertyBlock();
                        Material material = smrMaterials[i];
                        foreach (MaterialReplacement materialReplacement in materialReplacements)
                        {
                            if (materialReplacement.replacementMaterials.Count > 0)
                            {
                                // The pick is drawn before the name test, so every slot and entry
                                // uses up a random number even without a match, which keeps the
                                // draw count fixed for a given hierarchy.
                                Material replacementMaterial = materialReplacement.replacementMaterials[Random.Range(0, materialReplacement.replacementMaterials.Count)];

                                // Unity adds " (Instance)" to the names of instanced materials;
                                // removing it lets "Hair (Instance)" match an asset named "Hair".
                                string materialName = material.name.Replace(" (Instance)", "");
                                if (materialReplacement.currentMaterial != null && materialReplacement.currentMaterial.name == materialName)
                                {
                                    if (materialReplacement.randomColor)
                                    {
                                        // If two entries match the same slot, both colors go into
                                        // the same block and the later entry's _Color wins.
                                        Color c = GetRandomColor(materialReplacement);
                                        block.SetColor("_Color", c);
                                        materialReplacement.currentColor = c;
                                    }
                                    // The block is set by slot index, so each submesh of the
                                    // renderer keeps its own tint.
                                    smr.SetPropertyBlock(block, i);
                                    materialReplacement.replacementMaterial = replacementMaterial;

                                }
                            }
                        }
                    }
                }
            }
        }
        /// <summary>
        /// Unlike RandomizeMaterials, this variant writes the color onto the picked replacement
        /// material itself instead of using a per-slot property block.
        /// </summary>
        private void RandomizeMaterials2()
        {
            List<SkinnedMeshRenderer> smrs = new List<SkinnedMeshRenderer>();
            smrs.AddRange(this.gameObject.GetComponentsInChildren<SkinnedMeshRenderer>());
            foreach (SkinnedMeshRenderer smr in smrs)
            {
                if (smr)
                {
                    Renderer renderer = smr.GetComponent<Renderer>();
                    Material[] smrMaterials = renderer.sharedMaterials;

                    
                    for (int i = 0; i < smrMaterials.Length; i++)
                    {
                        Material material = smrMaterials[i];
                        foreach (MaterialReplacement materialReplacement in materialReplacements)
                        {
                            if (materialReplacement.replacementMaterials.Count > 0)
                            {
                                Material replacementMaterial = materialReplacement.replacementMaterials[Random.Range(0, materialReplacement.replacementMaterials.Count)];
                                string materialName = material.name.Replace(" (Instance)", "");
                                // The repeated Count test always passes here, because the
                                // enclosing check already requires a non-empty pool.
                                if (materialReplacement.currentMaterial != null && materialReplacement.currentMaterial.name == materialName && materialReplacement.replacementMaterials.Count > 0)
                                {
                                    if (materialReplacement.randomColor)
                                    {
                                        Color c = GetRandomColor(materialReplacement);
                                        // This sets the color on the replacement asset, so every
                                        // renderer that shares that asset shows the last color
                                        // set.
                                        replacementMaterial.color = c;
                                        materialReplacement.currentColor = c;
                                    }
                                    renderer.sharedMaterials[i] = replacementMaterial;
                                    materialReplacement.replacementMaterial = replacementMaterial;
                                }
                            }
                        }
                    }
                }
            }
        }
        /// <summary>
        /// Random.Range with int arguments excludes the upper bound, so the index runs from 0 to
        /// Length-1; the chosen palette must not be empty.
        /// </summary>
        Color GetRandomColor(MaterialReplacement materialReplacement)
        {
            if (materialReplacement.trueForSkin)
            {
                return skinColors[Random.Range(0, skinColors.Length)];
            }
            else
            {
                return hairColors[Random.Range(0, hairColors.Length)];
            }
        }
        /// <summary>
        /// The generic renderer takes precedence; the skinned renderer is used only when renderer
        /// is null.
        /// </summary>
        private void ApplyMaterial(Renderer renderer, SkinnedMeshRenderer skinnedMeshRenderer, Material material)
        {
            if (renderer != null)
            {
                renderer.sharedMaterial = material;
            }
            else if (skinnedMeshRenderer != null)
            {
                skinnedMeshRenderer.sharedMaterial = material;
            }
        }
        private void ProcessSwappableComponents(MeshComponent meshComponent)
        {
            // Disable the original game object and its swappable components.
            meshComponent.gameObject.SetActive(false);
            // Every swap is cleared first so that any earlier selection cannot stay on next to the
            // new one.
            foreach (GameObject comp in meshComponent.swappableComponents)
            {
                comp.SetActive(false);
            }

            // Randomly select a swappable component to enable.
            if (meshComponent.swappableComponents.Count > 0)
            {
                // With three swaps, the index is 0, 1 or 2, each equally likely; with none, the
                // base and all swaps stay off.
                int randomIndex = Random.Range(0, meshComponent.swappableComponents.Count);
                meshComponent.swappableComponents[randomIndex].SetActive(true);
            }
        }
        private void ActivateComponents()
        {
            // Every optional part starts off, so an entry whose requirements fail ends up hidden
            // rather than left in its scene state.
            DisableComponents();
            foreach (MeshComponent meshComponent in meshComponents)
            {
                ProcessSwappableComponents(meshComponent);
            }

            // Sort the components based on the number of RequiredComponent entries (ascending)
            List<MobComponent> sortedComponents = mobComponents.OrderBy(component => component.requiredComponents.Count).ToList();
            foreach (MobComponent mobComponent in sortedComponents)
            {
                // First, check if all of the specified RequiredComponent entries are active
                bool requiredComponentActive = true;
                foreach (GameObject requiredComponentObject in mobComponent.requiredComponents)
                {
                    // activeSelf reflects the flags set earlier in this method, including mesh
                    // swaps and parts enabled by entries handled before this one.
                    if (!requiredComponentObject.activeSelf)
                    {
                        requiredComponentActive = false;
                        break;
                    }
                }

                // If any required component is inactive, skip this component
                if (requiredComponentActive)
                {
                    foreach (GameObject component in mobComponent.gameObjects)
                    {
                        // Randomly determine whether to activate or deactivate the component
                        bool shouldActivate = false;
                        if(mobComponent.requiredItem)
                        {
                            shouldActivate = true;
                        }
                        else
                        {
                            // An int range of (0, 2) gives 0 or 1, so each object in the entry is
                            // kept with a chance of one half, drawn separately for each object.
                            shouldActivate = Random.Range(0, 2) == 0; // 0 or 1
                        }

                        component.SetActive(shouldActivate);
                    }
                }
            }
        }

        private void DisableComponents()
        {
            // This loops over the unsorted list, and only the gameObjects are turned off;
            // requiredComponents are left as they are.
            foreach (MobComponent mobComponent in mobComponents)
            {
                foreach (GameObject component in mobComponent.gameObjects)
                {
                    component.SetActive(false);
                }
            }
        }
    }
}
