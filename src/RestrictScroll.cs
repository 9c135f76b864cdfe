/*
 * Clamps the object's local y to restrictValue every frame, holding it at or above the value when
 * lessThan is set and at or below it otherwise; x and z stay unchanged.
 */
using UnityEngine;

public class RestrictScroll : MonoBehaviour {

    public float restrictValue;
    public bool lessThan = true;

    void Update()
    {
        if (lessThan)
        {
            if (transform.localPosition.y <= restrictValue)
            {
                transform.localPosition = new Vector3(transform.localPosition.x, restrictValue, transform.localPosition.z);
            }
        }
        else
        {
            if (transform.localPosition.y >= restrictValue)
            {
                transform.localPosition = new Vector3(transform.localPosition.x, restrictValue, transform.localPosition.z);
            }
        }
    }
}
