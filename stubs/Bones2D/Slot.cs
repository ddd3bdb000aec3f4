// Stands in for Bones2D's Slot component (the Bones2D skeletal 2D animation package).
// The game only finds slots and walks their child transforms, so it carries no members.
using UnityEngine;

namespace Bones2D
{
    /// <summary>
    /// A slot of an armature; the sprites it shows are its children.
    /// </summary>
    public class Slot : MonoBehaviour
    {
    }
}
