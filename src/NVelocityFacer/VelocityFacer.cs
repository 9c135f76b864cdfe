using UnityEngine;

namespace NVelocityFacer
{
    public class VelocityFacer : MonoBehaviour
    {
        // rotates the object to face the direction of the velocity it is given
        private void SetVelocity(Vector3 vel)
        {
            // Atan gives radians in -90..90, and 57.29578 converts them to degrees. vel and -vel
            // get the same rotation. x = 0 gives ±90.
            float angle = Mathf.Atan(vel.y/vel.x);
            gameObject.transform.localRotation = Quaternion.AngleAxis(angle * 57.29578f, Vector3.forward);
        }
    }
}
