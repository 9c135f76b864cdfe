using UnityEngine;

namespace NVelocityFacer
{
    public class VelocityFacer : MonoBehaviour
    {
        // rotates the object to face the direction of the velocity it is given
        private void SetVelocity(Vector3 vel)
        {
            // Atan2 gives radians in -180..180, and Rad2Deg converts them to degrees. vel and -vel
            // face opposite ways. A zero vel gives 0.
            float angle = Mathf.Atan2(vel.y, vel.x);
            gameObject.transform.localRotation = Quaternion.AngleAxis(angle * Mathf.Rad2Deg, Vector3.forward);
        }
    }
}
