/*
 * Tests that build a creature from GameObjects under one root, give it a MobCustomizer with
 * material replacements, mesh components and mob components, and call its private Start by
 * reflection. Helpers make named children, renderers with named material slots and replacement
 * entries with numbered candidates. Results are read back from each part's activeSelf, the tint
 * kept on each renderer slot and the customizer's public fields. The seed tests fix the draws
 * through an AtavismNode's Oid, a preset seed or InitializeRandomWithLongSeed.
 */
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Atavism;
using BelneTra;
using UnityEngine;
using Xunit;

namespace BelneTra.Tests
{
    // Unity's Random is global, so these tests stay in one class and run one at a time.
    public class MobCustomizerTests
    {
        /// <summary>
        /// The parent is passed in, so a renderer can sit below a child of the root, as the hair
        /// does under Head.
        /// </summary>
        static GameObject Child(GameObject parent, string name)
        {
            GameObject child = new GameObject(name);
            child.transform.parent = parent.transform;
            return child;
        }

        /// <summary>
        /// Makes one material per slot name, in order, on a child named "Renderer".
        /// </summary>
        static SkinnedMeshRenderer NewRenderer(GameObject parent, params string[] slots)
        {
            SkinnedMeshRenderer renderer = Child(parent, "Renderer").AddComponent<SkinnedMeshRenderer>();
            renderer.sharedMaterials = slots.Select(slot => new Material { name = slot }).ToArray();
            return renderer;
        }

        /// <summary>
        /// Candidates are named after the current material plus an index: Entry("Skin", 3, true)
        /// gives Skin0, Skin1 and Skin2, and 0 candidates gives an empty list. randomColor starts
        /// on and a test can turn it off afterwards.
        /// </summary>
        static MobCustomizer.MaterialReplacement Entry(string current, int candidates, bool trueForSkin) =>
            new MobCustomizer.MaterialReplacement
            {
                currentMaterial = new Material { name = current },
                replacementMaterials = Enumerable.Range(0, candidates).Select(i => new Material { name = current + i }).ToList(),
                randomColor = true,
                trueForSkin = trueForSkin,
            };

        /// <summary>
        /// A list left null becomes an empty list, so Start always gets all three lists even when a
        /// test sets only one.
        /// </summary>
        static MobCustomizer NewCustomizer(GameObject root,
            List<MobCustomizer.MaterialReplacement> materialReplacements = null,
            List<MobCustomizer.MeshComponent> meshComponents = null,
            List<MobCustomizer.MobComponent> mobComponents = null)
        {
            MobCustomizer customizer = root.AddComponent<MobCustomizer>();
            customizer.materialReplacements = materialReplacements ?? new List<MobCustomizer.MaterialReplacement>();
            customizer.meshComponents = meshComponents ?? new List<MobCustomizer.MeshComponent>();
            customizer.mobComponents = mobComponents ?? new List<MobCustomizer.MobComponent>();
            return customizer;
        }

        // The engine calls the private Start once.
        static void Start(MobCustomizer customizer) =>
            typeof(MobCustomizer).GetMethod("Start", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(customizer, null);

        /// <summary>
        /// Null means the slot has no kept property block. A block holding other keys but no _Color
        /// would read as the default colour.
        /// </summary>
        static Color? Tint(Renderer renderer, int slot)
        {
            MaterialPropertyBlock block = new MaterialPropertyBlock();
            renderer.GetPropertyBlock(block, slot);
            return block.isEmpty ? (Color?)null : block.GetColor("_Color");
        }

        /// <summary>
        /// The requirement array and parts are copied into new lists.
        /// </summary>
        static MobCustomizer.MobComponent Mob(bool requiredItem, GameObject[] requires, params GameObject[] parts) =>
            new MobCustomizer.MobComponent { gameObjects = parts.ToList(), requiredComponents = requires.ToList(), requiredItem = requiredItem };

        // Builds the same creature each time and returns what Start made of it.
        static string Look(long oid)
        {
            GameObject root = new GameObject("Creature");
            root.AddComponent<AtavismNode>().Oid = oid;
            SkinnedMeshRenderer body = NewRenderer(root, "Skin", "Hair");
            GameObject head = Child(root, "Head");
            GameObject[] heads = { Child(root, "Head A"), Child(root, "Head B"), Child(root, "Head C") };
            GameObject[] parts = Enumerable.Range(0, 8).Select(i => Child(root, "Part" + i)).ToArray();
            Start(NewCustomizer(root,
                new List<MobCustomizer.MaterialReplacement> { Entry("Skin", 2, true), Entry("Hair", 2, false) },
                new List<MobCustomizer.MeshComponent> { new MobCustomizer.MeshComponent { gameObject = head, swappableComponents = heads.ToList() } },
                new List<MobCustomizer.MobComponent> { Mob(false, new GameObject[0], parts) }));
            // The eight part flags follow the three head flags, then both slot tints. A null tint
            // interpolates as an empty string, so an untinted slot shows as nothing between the
            // semicolons.
            return string.Join(",", heads.Concat(parts).Select(part => part.activeSelf)) + $";{Tint(body, 0)};{Tint(body, 1)}";
        }

        [Fact]
        public void SameOidGivesTheSameLookAndAnotherOidAnother()
        {
            // NotEqual holds only if seeds 42 and 43 differ somewhere in the eleven flags or the
            // two tints.
            Assert.Equal(Look(42), Look(42));
            Assert.NotEqual(Look(42), Look(43));
        }

        [Fact]
        public void WithoutANodeTheSeedIsDrawnUnlessOneIsSet()
        {
            // No AtavismNode and no preset seed, so the seed is drawn and is expected to be
            // non-negative.
            MobCustomizer drawn = NewCustomizer(new GameObject("Creature"));
            Start(drawn);
            Assert.True(drawn.seed >= 0);

            MobCustomizer kept = NewCustomizer(new GameObject("Creature"));
            // A seed set before Start is expected to survive and to become randomizedValue as
            // well.
            kept.seed = 7;
            Start(kept);
            Assert.Equal(7, kept.seed);
            Assert.Equal(7, kept.randomizedValue);
        }

        [Fact]
        public void MatchingSlotsAreTintedFromTheirPalette()
        {
            GameObject root = new GameObject("Creature");
            // Slot 0 is "Skin (Instance)" and must still take the Skin entry. Eyes meets an entry
            // with no candidates, Cloth meets no entry, and Leather meets an entry with
            // randomColor off.
            SkinnedMeshRenderer body = NewRenderer(root, "Skin (Instance)", "Eyes", "Cloth", "Leather");
            SkinnedMeshRenderer hair = NewRenderer(Child(root, "Head"), "Hair");
            MobCustomizer.MaterialReplacement skin = Entry("Skin", 3, true), hairEntry = Entry("Hair", 3, false), eyes = Entry("Eyes", 0, false), leather = Entry("Leather", 1, false);
            leather.randomColor = false;
            MobCustomizer customizer = NewCustomizer(root, new List<MobCustomizer.MaterialReplacement> { skin, hairEntry, eyes, leather });
            // Each palette holds one colour, so the expected tint is the same whatever index is
            // drawn. Color32(255, 0, 0, 255) converts to RGBA(1, 0, 0, 1).
            customizer.skinColors = new Color[] { new Color32(255, 0, 0, 255) };
            customizer.hairColors = new Color[] { new Color32(0, 0, 255, 255) };
            Start(customizer);

            Assert.Equal(customizer.skinColors[0], Tint(body, 0));
            Assert.Equal(customizer.skinColors[0], skin.currentColor);
            // The chosen material must be one of the entry's own candidates.
            Assert.Contains(skin.replacementMaterial, skin.replacementMaterials);
            Assert.Equal(customizer.hairColors[0], Tint(hair, 0));
            Assert.Contains(hairEntry.replacementMaterial, hairEntry.replacementMaterials);
            // An empty list skips the entry, colour included; a slot that matches no entry gets no block.
            Assert.Null(Tint(body, 1));
            Assert.Null(eyes.replacementMaterial);
            Assert.Null(Tint(body, 2));
            // A matching slot without a random colour keeps none of the tint set on an earlier slot.
            Assert.Null(Tint(body, 3));
        }

        [Fact]
        public void EachMeshComponentShowsExactlyOneSwap()
        {
            GameObject root = new GameObject("Creature");
            GameObject head = Child(root, "Head"), bare = Child(root, "Bare");
            GameObject[] heads = { Child(root, "Head A"), Child(root, "Head B"), Child(root, "Head C") };
            // The second component has no candidates at all.
            Start(NewCustomizer(root, meshComponents: new List<MobCustomizer.MeshComponent>
            {
                new MobCustomizer.MeshComponent { gameObject = head, swappableComponents = heads.ToList() },
                new MobCustomizer.MeshComponent { gameObject = bare, swappableComponents = new List<GameObject>() },
            }));

            // The base object is hidden and exactly one of the three heads is shown. An empty
            // candidate list still hides its base, so nothing is shown for bare.
            Assert.False(head.activeSelf);
            Assert.Single(heads, part => part.activeSelf);
            Assert.False(bare.activeSelf);
        }

        [Fact]
        public void MobPartsAreGatedByTheirRequirements()
        {
            GameObject root = new GameObject("Creature");
            GameObject hidden = Child(root, "Hidden"), belt = Child(root, "Belt"), horns = Child(root, "Horns"), scar = Child(root, "Scar");
            // Both Contains checks need at least one shown and one hidden part among these
            // sixteen.
            GameObject[] random = Enumerable.Range(0, 16).Select(i => Child(root, "Random" + i)).ToArray();
            // Hidden is deactivated before Start, so scar, which requires it, must stay hidden.
            hidden.SetActive(false);
            Start(NewCustomizer(root, mobComponents: new List<MobCustomizer.MobComponent>
            {
                // Listed before the belt it requires: entries run from the fewest requirements up.
                Mob(true, new[] { belt }, horns),
                Mob(true, new[] { belt, hidden }, scar),
                Mob(true, new GameObject[0], belt),
                Mob(false, new GameObject[0], random),
            }));

            // Belt is shown with no requirements, and horns are then shown because belt is active.
            // Scar stays hidden because one of its requirements is not active.
            Assert.True(belt.activeSelf);
            Assert.True(horns.activeSelf);
            Assert.False(scar.activeSelf);
            Assert.Contains(random, part => part.activeSelf);
            Assert.Contains(random, part => !part.activeSelf);
        }

        [Fact]
        public void ALongSeedReproducesTheSameDraws()
        {
            MobCustomizer customizer = NewCustomizer(new GameObject("Creature"));
            // The seed does not fit in an int. long.GetHashCode xors the low and high 32 bits: 5 ^
            // 256 gives 261, the value expected as randomizedValue.
            long seed = (1L << 40) | 5;
            customizer.InitializeRandomWithLongSeed(seed);
            // Reseeding with the same long must restart the sequence, so these five draws must
            // come back the same.
            int[] first = Enumerable.Range(0, 5).Select(i => Random.Range(0, 1000)).ToArray();
            customizer.InitializeRandomWithLongSeed(seed);

            Assert.Equal(seed.GetHashCode(), customizer.randomizedValue);
            Assert.Equal(first, Enumerable.Range(0, 5).Select(i => Random.Range(0, 1000)).ToArray());
        }
    }
}
