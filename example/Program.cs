// Does the engine's part for one creature: builds it as a prefab would, sets the network id the
// Atavism client would set (the first argument; none leaves the creature without an AtavismNode),
// calls Start once as the engine does, and prints the look that MobCustomizer picked.
using System;
using System.Collections.Generic;
using System.Reflection;
using Atavism;
using BelneTra;
using UnityEngine;

// Every part and renderer below is made a child of root, the object the customizer is added to, as
// in a prefab.
GameObject root = new GameObject("Creature");
// Creates a named object under root. It reads root when called, so root must be assigned first.
GameObject Child(string name)
{
    GameObject child = new GameObject(name);
    child.transform.parent = root.transform;
    return child;
}
Material NewMaterial(string name) => new Material { name = name };
// Gives each slot name its own material, in order: NewRenderer("Hair", "Hair", "Skin") makes a
// Hair child whose slot 0 holds Hair and slot 1 holds Skin.
SkinnedMeshRenderer NewRenderer(string name, params string[] slots)
{
    SkinnedMeshRenderer renderer = Child(name).AddComponent<SkinnedMeshRenderer>();
    renderer.sharedMaterials = Array.ConvertAll(slots, NewMaterial);
    return renderer;
}

// The body's first slot is named "Skin (Instance)", not "Skin". The tests expect such a slot to
// take the Skin entry's tint.
SkinnedMeshRenderer[] renderers = { NewRenderer("Body", "Skin (Instance)", "Eyes"), NewRenderer("Hair", "Hair", "Skin") };
GameObject[] heads = { Child("Head A"), Child("Head B"), Child("Head C") };
GameObject head = Child("Head"), scar = Child("Scar"), horns = Child("Horns"), belt = Child("Belt");

// long.Parse throws on an argument that is not a whole number or that lies outside the long range.
if (args.Length > 0)
{
    root.AddComponent<AtavismNode>().Oid = long.Parse(args[0]);
}
MobCustomizer customizer = root.AddComponent<MobCustomizer>();
// The Eyes entry has no candidates. The tests expect an entry with an empty list to set neither a
// material nor a tint.
customizer.materialReplacements = new List<MobCustomizer.MaterialReplacement>
{
    new MobCustomizer.MaterialReplacement { currentMaterial = NewMaterial("Skin"), replacementMaterials = new List<Material> { NewMaterial("Skin Pale"), NewMaterial("Skin Dark") }, randomColor = true, trueForSkin = true },
    new MobCustomizer.MaterialReplacement { currentMaterial = NewMaterial("Hair"), replacementMaterials = new List<Material> { NewMaterial("Hair Short"), NewMaterial("Hair Long") }, randomColor = true },
    new MobCustomizer.MaterialReplacement { currentMaterial = NewMaterial("Eyes"), replacementMaterials = new List<Material>(), randomColor = true },
};
customizer.meshComponents = new List<MobCustomizer.MeshComponent>
{
    new MobCustomizer.MeshComponent { gameObject = head, swappableComponents = new List<GameObject>(heads) },
};
// Scar requires nothing, horns require Head B to be shown, and belt is flagged requiredItem.
customizer.mobComponents = new List<MobCustomizer.MobComponent>
{
    new MobCustomizer.MobComponent { gameObjects = new List<GameObject> { scar }, requiredComponents = new List<GameObject>() },
    new MobCustomizer.MobComponent { gameObjects = new List<GameObject> { horns }, requiredComponents = new List<GameObject> { heads[1] } },
    new MobCustomizer.MobComponent { gameObjects = new List<GameObject> { belt }, requiredComponents = new List<GameObject>(), requiredItem = true },
};

// Start is non-public, so it is found and called by reflection, once, after all three lists are
// set.
typeof(MobCustomizer).GetMethod("Start", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(customizer, null);

Console.WriteLine($"seed: {customizer.seed}");
Console.WriteLine($"randomizedValue: {customizer.randomizedValue}");
foreach (GameObject part in new[] { head, heads[0], heads[1], heads[2], scar, horns, belt })
{
    Console.WriteLine($"part {part.name}: {(part.activeSelf ? "shown" : "hidden")}");
}
// One block serves every slot: GetPropertyBlock replaces its contents each time, so an empty block
// means that slot was given no tint.
MaterialPropertyBlock block = new MaterialPropertyBlock();
foreach (SkinnedMeshRenderer renderer in renderers)
{
    for (int i = 0; i < renderer.sharedMaterials.Length; i++)
    {
        renderer.GetPropertyBlock(block, i);
        string tint = block.isEmpty ? "no tint" : $"_Color {block.GetColor("_Color")}";
        Console.WriteLine($"slot {renderer.gameObject.name}[{i}] {renderer.sharedMaterials[i].name}: {tint}");
    }
}
