using UnityEngine;

namespace NUtilities
{
/// <summary>
/// Changes the scale of the GameObject it is attached to preserving the size on all devices.
/// </summary>
    public class Scaling : MonoBehaviour
    {
        [SerializeField]
        private bool keepAspectRatio;//setting this to true will prevent objects from becoming distorted 
        private float screenWidth;
        private float screenHeight;

        private static float defaultWidth = 2048;
        private static float defaultHeight = 1536;

        /// <summary>
        /// Each scale factor is the reference size divided by the current screen size. A 1024x768
        /// screen gives 2 on both axes, and a 4096x3072 screen gives 0.5. With keepAspectRatio set,
        /// the x factor is also used for y.
        /// </summary>
        void Scale() //scales the object to keep the same size on all devices
        {
            float aspectRatio = (defaultWidth * Screen.height) / defaultHeight;
            float scaleX = defaultWidth / Screen.width;
            float scaleY = defaultHeight / Screen.height;
            if(keepAspectRatio)
            {
                scaleY = scaleX;
            }

            Vector3 scale = gameObject.transform.localScale;
            scale.x = scaleX;
            scale.y = scaleY;
            gameObject.transform.localScale = scale;

            //store screen extents to check for device rotation in Update
            screenWidth = Screen.width;
            screenHeight = Screen.height;

        }
	
	    void Awake () //scales the object on start (after Load Level)
        {
            Scale();
	    }

        void Update()  //rescales the object if the device's screen has rotated
        {
            // Comparing the stored extents with the current ones means Scale runs again only when
            // the screen size changes, as on rotation, not every frame.
            if (screenWidth != Screen.width || screenHeight != Screen.height )
            {
                Scale();
            }
        }
    }
}
