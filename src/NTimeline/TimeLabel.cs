using UnityEngine;

namespace NTimeline {
	public class TimeLabel : MonoBehaviour {

		private Timeline timeline;

        private UILabel label;

		// Use this for initialization
		void Start () {
			timeline = Timeline.Instance;

			label = gameObject.GetComponent<UILabel>();
		}
		
		// Update is called once per frame
		void Update () {			
			// Hours, minutes and seconds are shown, so 3725.4 seconds reads 01:02:05; the
			// milliseconds argument is never printed.
			var time = System.TimeSpan.FromSeconds(timeline.CurrentTime);
            label.text = string.Format("{0:D2}:{1:D2}:{2:D2}", time.Hours, time.Minutes, time.Seconds, time.Milliseconds);
		}
	}
}
