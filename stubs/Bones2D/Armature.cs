// Stands in for Bones2D's Armature component (the Bones2D skeletal 2D animation package).
// Only what the game's scripts use: the Animator that plays the armature's clips.
using UnityEngine;

namespace Bones2D
{
    /// <summary>
    /// The root of a 2D skeleton. Its clips are played through the Animator on the same
    /// GameObject.
    /// </summary>
    public class Armature : MonoBehaviour
    {
        /// <summary>
        /// The Animator on this armature's GameObject, or null when it has none.
        /// </summary>
        public Animator animator
        {
            get
            {
                return GetComponent<Animator>();
            }
        }
    }
}
