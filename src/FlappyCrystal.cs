/*
 * Scrolls a crystal left at 450 units per second during live play, stopping once x falls below
 * -600.
 */
using UnityEngine;

public class FlappyCrystal : MonoBehaviour {

    private int speed = 450;

    void Update()
    {
        if(gameObject.activeInHierarchy && !FlappyControls.dead && FlappyControls.playing)
        {
            if(transform.localPosition.x >= -600)
            transform.localPosition = new Vector3(transform.localPosition.x - (speed * Time.deltaTime), transform.localPosition.y, 0);
        }
    }
}
