/*
 * Shows a chosen frame of an NGUI sprite animation instead of letting time advance it: the Frame
 * setter checks the range and passes the index to SettableSpriteAnimation, which sets the sprite
 * name from its frame list.
 */
using UnityEngine;

namespace NManualAnimation
{
    // Wraps around an animation so you can control what frame you are on directly.
    public class ManualAnimation : MonoBehaviour
    {
        public int Frame
        {
            get
            {
                return frame;
            }

            set
            {
                // Out-of-range or unchanged values are ignored: with 5 frames, 5 or -1 leaves the
                // frame as it is.
                if (frame != value && value < anim.frames && value >= 0)
                {
                    anim.SetFrame(value);
                    frame = value;
                }
            }
        }

        public SettableSpriteAnimation Anim
        {
            get
            {
                return anim;
            }
        }

        [SerializeField]
        private SettableSpriteAnimation anim;
        [SerializeField]
        [HideInInspector]
        private int frame = 0;
    }

    public class SettableSpriteAnimation : UISpriteAnimation
    {
        // add function to change frame withtout ticking time
        public void SetFrame(int frame)
        {
            if (mSprite != null && mSpriteNames.Count > 0)
            {
                mSprite.spriteName = mSpriteNames[frame];

                if (mSnap)
                {
                    mSprite.MakePixelPerfect();
                }
            }
        }

        private void Awake()
        {
            // Fills the sprite name list on wake, so SetFrame can index it before the animation
            // first updates.
            RebuildSpriteList();
        }
    }
}
