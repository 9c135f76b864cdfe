/*
 * Sets the particle system's material to green when Switch gets true, otherwise (the default) to
 * blue.
 */
using UnityEngine;

public class DudeFlyingScript : MonoBehaviour
{
    public Material green;
    public Material blue;
    public ParticleSystem thisPart;

    public void Switch(bool gr = false)
    {
        if (gr)
        {
            thisPart.renderer.material = green;
        }
        else
        {
            thisPart.renderer.material = blue;
        }
    }
}
