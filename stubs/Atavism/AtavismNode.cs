// Stand-in for the Atavism client's AtavismNode, which no registry serves: the client sets Oid, the
// network id, when a networked object spawns. It is not the client.
using UnityEngine;

namespace Atavism
{
    public class AtavismNode : MonoBehaviour
    {
        public long Oid { get; set; }
    }
}
