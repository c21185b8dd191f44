// Stand-in for Unity's engine API (UnityEngine), which no registry serves: only the members that
// MobCustomizer calls and that the host's part needs to build a creature. It is not the engine.
namespace UnityEngine
{
    public class Object
    {
        public string name { get; set; }

        // Unity lets an object stand in a condition, true while it exists.
        public static implicit operator bool(Object exists) => !ReferenceEquals(exists, null);
    }
}
