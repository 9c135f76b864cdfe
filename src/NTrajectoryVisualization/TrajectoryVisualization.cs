/*
 * Draws a dotted aiming line as a pool of dot objects parented to this GameObject. Set samples the
 * projectile path every deltaTime seconds up to lifetime, starting just ahead of the shooter's
 * fire origin. It reuses existing dots, creates more when needed and fades each dot's alpha by
 * fadeAmount. Dots stay inactive until Show, which AIMING_START triggers; AIMING_STOP triggers
 * Hide.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

using NListeningComponent;
using NEventSystem;
using NProjectileShooter;

//
// This script draws and updates the trajectory dotted line to guide user to fire the shot
//

namespace NTrajectoryVisualization {

	internal class TrajectoryVisualization : ListeningComponent {

		[SerializeField]
		GameObject trailPrefab;
		
		[SerializeField]
		float endTime;
		[SerializeField]
		float deltaTime;
		
		List<GameObject> dots;
		
		int dotCount;

	    private IEnumerator SetPosition(GameObject dot, Vector3 pos) {
            yield return null;

            dot.transform.localPosition = pos;
            dot.transform.localScale = Vector3.one; //Compensate resizing since it will take the scale
        }
		
		void OnAimStart(object sender, EventMessage message) {
			Show();
		}
			
		void OnAimStop(object sender, EventMessage message) {
			Hide();
		}
		
		protected override void Listen() {
			EventSystem eventSystem = GetComponent<EventSystem>();
            if(eventSystem) {
                // AIMING_START starts aiming and AIMING_STOP stops it; both are listened for on this
                // object's own EventSystem.
                eventSystem.Listen(EEventType.AIMING_START, OnAimStart, false);
                eventSystem.Listen(EEventType.AIMING_STOP, OnAimStop, false);
            }
		}

		protected override void StopListening() {
			EventSystem eventSystem = GetComponent<EventSystem>();
            if(eventSystem) {
                eventSystem.StopListening(EEventType.AIMING_START, OnAimStart);
                eventSystem.StopListening(EEventType.AIMING_STOP, OnAimStop);
            }
		}
		
		public void Set(Vector3 initialVelocity, Vector3 acceleration, float lifetime, float fadeAmount) {
			endTime = lifetime;
			
			if(dots == null)
				dots = new List<GameObject>();
			
			// set dot count
			ProjectileShooter shooter = GetComponent<ProjectileShooter>();
			
			dotCount = 0;

            // Offsets the first sample by FireClearance along the launch direction.
            Vector3 origin = shooter.FireOrigin+ (initialVelocity.normalized * shooter.FireClearance);
			float currAlpha = 1.0f;
			
			// Samples at 0, deltaTime, twice deltaTime and so on up to lifetime; lifetime 1 and
			// deltaTime 0.25 give five dots, though float rounding can drop the last one.
			// deltaTime must be above zero or the loop never ends.
			for(float ctr = 0; ctr <= endTime; ctr += deltaTime) {

				Vector3 pos = NUtilities.Util.GetTrajectoryPosition(origin, initialVelocity, acceleration, ctr);

                // New dots start inactive, so they appear only when Show runs; reused dots keep
                // their current active state.
                if(dots.Count <= dotCount) {
					GameObject dot = (GameObject) Instantiate(trailPrefab,
					NUtilities.Util.GetTrajectoryPosition(origin, initialVelocity, acceleration, ctr), Quaternion.identity);
					
					dot.transform.parent = gameObject.transform;
					
                    dot.transform.localPosition = pos;
                    dot.transform.localScale = Vector3.one; //Compensate resizing since it will take the scale

                    dot.SetActive(false);
                    dots.Add(dot);
                } else {
                    dots[dotCount].transform.localPosition = pos;
                }
				
				UISprite sp = dots[dotCount].GetComponent<UISprite>();
				sp.alpha = currAlpha;
				// Alpha falls geometrically: with fadeAmount 0.8 the dots get 1, 0.8, 0.64 and so
				// on.
				currAlpha *= fadeAmount;
				
				dotCount++;
			}
			
			// hide rest
			for(int ctr = dotCount; ctr < dots.Count; ctr++)
				dots[ctr].SetActive(false);
		}
		
		public void Show() {
			if(dots == null)
				return;
			// Only the first dotCount dots belong to the current path; leftovers from a longer
			// earlier path stay hidden.
			for(int ctr = 0; ctr < dotCount; ctr++)
				if(!dots[ctr].activeSelf)
					dots[ctr].SetActive(true);
		}
		
		public void Hide() {
			if(dots == null)
				return;
			for(int ctr = 0; ctr < dots.Count; ctr++)
					dots[ctr].SetActive(false);
		}
	}
}
