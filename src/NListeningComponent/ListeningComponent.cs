/*
 * Base for components that subscribe in Listen and unsubscribe in StopListening: Start subscribes
 * once, and later disable and enable calls pair the two.
 */
using UnityEngine; 

namespace NListeningComponent
{
    public abstract class ListeningComponent : MonoBehaviour
    {
        protected virtual void OnEnable()
        {
            // Unity calls OnEnable before Start, so skipping it then avoids a second Listen.
            if (isStarted)
            {
                Listen();
            }
        }

        protected virtual void OnDisable()
        {
            if (isStarted)
            {
                StopListening();
            }
        }

        protected virtual void Start()
        {
            Listen();
            isStarted = true;
        }

        protected abstract void Listen();

        protected abstract void StopListening();

        private bool isStarted;
    }

}
