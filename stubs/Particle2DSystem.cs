// Stands in for Particle2DSystem, the third-party 2D particle emitter component.
// It keeps state only (playing or not, colour, settings); no particle is made or drawn.
using UnityEngine;

/// <summary>
/// A 2D particle emitter that records what it was told to do.
/// </summary>
public class Particle2DSystem : MonoBehaviour
{
    /// <summary>
    /// Emitter settings; changes take effect through UpdateParticles. A struct, so that a clone
    /// made by Instantiate has its own copy.
    /// </summary>
    [System.Serializable]
    public struct ConfigValues
    {
        public float gravityX;
        public int maxParticles;
    }

    /// <summary>Tint of the particles.</summary>
    public Color color = Color.white;

    public ConfigValues configValues;

    /// <summary>True after Play until Stop.</summary>
    public bool isPlaying { get; private set; }

    public void Play()
    {
        isPlaying = true;
    }

    /// <summary>
    /// Stops emitting. With clear true the particles already out would vanish at once; with
    /// false they would die out. Nothing is drawn here, so both only stop.
    /// </summary>
    public void Stop(bool clear)
    {
        isPlaying = false;
    }

    /// <summary>
    /// Applies configValues to the emitter. With nothing emitted there is nothing to update.
    /// </summary>
    public void UpdateParticles()
    {
    }
}
