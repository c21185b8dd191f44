// Stand-in for Unity's UnityEngine.UI namespace: MobCustomizer imports it and takes nothing from it.
namespace UnityEngine.UI
{
}
