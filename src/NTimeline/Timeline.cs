/*
 * Drives a shared game clock that plays TimedAction objects in StartTime order, forward while
 * running and backward when CurrentTime is set lower. Instance finds or creates a single
 * GameObject named "Timeline" holding this component. While running, Update advances CurrentTime
 * by deltaTime times playRate each frame. The setter steps through each action whose StartTime
 * lies between the old and new time, pushing every start to all actions before landing on the
 * target. AddHook inserts actions sorted by StartTime, rewinding and restoring the clock around
 * the insert. ActionList is a separate static list of string dictionaries.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

namespace NTimeline {
	
	public class Timeline : MonoBehaviour {
		
		static Timeline instance;
		
		[SerializeField]
		[HideInInspector]
		private float currentTime;
		
		[SerializeField]
		private bool running;
		
		[SerializeField]
		private float playRate = 1.0f;
		
        // stores the list of all timeline actions
		private List<TimedAction> actions;
		
		/// <summary>
		/// Next id handed out by AddHook to actions whose Id is -1; each call moves it up by one.
		/// </summary>
		private int nextId;
		
		/// <summary>
		/// Highest value the clock has been moved to.
		/// </summary>
		private float maxTime;
		
		/// <summary>
		/// Set true when the clock moves backwards and cleared by Update before each running step,
		/// so InPast reports whether the latest move was a rewind.
		/// </summary>
		private bool inPast;

        /// <summary>
        /// Static, so it is shared by every Timeline and outlives scene objects; this class only
        /// adds to it.
        /// </summary>
        private static List<Dictionary<string, string>> actionList = new List<Dictionary<string, string>>();

        public static void AddAction(Dictionary<string, string> action) {
            actionList.Add(action);
        }

        public static List<Dictionary<string, string>> ActionList {
            get { return actionList; }
        }

		public static Timeline Instance {
			get {
				// Cached after the first lookup; if no object named Timeline exists, one is
				// created with this component.
				if(instance == null) {
					// if no instance
					GameObject go = GameObject.Find("Timeline");
					if(go == null) {
						go = new GameObject();
						go.AddComponent<Timeline>();
						go.name = "Timeline";
					}
					instance = go.GetComponent<Timeline>();
				}
				return instance;
			}
		}
		
		public float CurrentTime {
			get { return currentTime; }
			set {
				// Negative targets clamp to 0, so the clock never goes below zero.
				if(value < 0) {
					value = 0;
				}
				
                // Setting the current value only logs and returns.
                if(currentTime == value) {
                    Debug.LogError("End CurrentTime = Value: " + System.DateTime.UtcNow.ToLongTimeString() );
                    return;
                }

				// Before Awake creates the list, the time is stored without notifying any action.
				if(actions == null) {
					currentTime = value;
					Debug.LogError("End Actions are Null: " + System.DateTime.UtcNow.ToLongTimeString() );
					return;
				}
				
				// Forward example, from 2 to 5 with actions starting at 1, 3, 4 and 6: the scan
				// begins at the first start after 2 (3), visits 3 and 4, stops at 6, then updates
				// to 5. Each action therefore sees every intermediate start time in order.
				if(value > currentTime) { // future
					
					int startIndex = FindNextIndexByTime(currentTime);
					for(int ctr = startIndex; ctr < actions.Count; ctr++) {
						TimedAction action = actions[ctr];
						if(action.StartTime > value) {
							break;
						}
						currentTime = action.StartTime;
						
						UpdateActionsToTime(currentTime);
						action = null;
					}
					
					if(value > currentTime) {
						currentTime = value;
						UpdateActionsToTime(value);
					}
				} else { // past
					
					inPast = true;
					
					// Backward example, from 5 to 2 with the same starts: the scan begins at the
					// last start below 5 (4), visits 4 and 3, stops at 1, then lands on 2.
					int startIndex = FindNextIndexByTimeReversed(currentTime);
					for(int ctr = startIndex; ctr >= 0; ctr--) {
						TimedAction action = actions[ctr];
						if(action.StartTime < value) {
							break;
						}
                        currentTime = action.StartTime;
						UpdateActionsToTime(currentTime);
					}	
					
					if(value < currentTime) {
						currentTime = value;
						UpdateActionsToTime(value);
					}
				}
					
				if(value > maxTime) {
					maxTime = value;
				}
			}
		}
		
		public float PlayRate {
			get { return playRate; }
			set { playRate = value; }
		}

        public bool Running {
            get { return running; }
            set { running = value; }
        }

		public bool InPast {
			get { return inPast; }
			set { inPast = value; }
		}
		
		void Awake() {
			actions = new List<TimedAction>();
			string u = "-";
			GameObject userGo = GameObject.Find("User");
			if(userGo) {
				NNetworkAccount.NetworkAccount net = userGo.GetComponent<NNetworkAccount.NetworkAccount>();
				if(net)
				u = net.Username;
			}
        }
		
		private int FindIndexByTime(float time) {
			for(int ctr = 0; ctr < actions.Count; ctr++) {
				if(actions[ctr].StartTime >= time) {
					return ctr;
				}
			}
			return actions.Count;
		}
		
		/// <summary>
		/// Index of the first action starting strictly after time, or Count if none; relies on the
		/// StartTime order that AddHook keeps.
		/// </summary>
		private int FindNextIndexByTime(float time) {
			if(actions == null)
				return 0;
			
			for(int ctr = 0; ctr < actions.Count; ctr++) {
				if(actions[ctr].StartTime > time) {
					return ctr;
				}
			}
			return actions.Count;
		}
		
		/// <summary>
		/// Index of the last action starting strictly before time, or -1 if none, which makes the
		/// backward loop run zero times.
		/// </summary>
		private int FindNextIndexByTimeReversed(float time) {
			if(actions == null)
				return -1;
			
			for(int ctr = actions.Count-1; ctr >= 0; ctr--) {
				if(actions[ctr].StartTime < time) {
					return ctr;
				}
			}
			return -1;
		}

        /// <summary>
        /// Steps like the CurrentTime setter, except that reaching an action beyond the target ends
        /// the call at the last visited start, without moving to value or raising maxTime.
        /// </summary>
        public void SetCurrentTimeDebug(float value) {
            if(value < 0) {
                value = 0;                                
            }
			
            if(currentTime == value) {
                Debug.LogError("End CurrentTime = Value: " + System.DateTime.UtcNow.ToLongTimeString() );
                return;
            }
			
			if(actions == null) {
				currentTime = value;
				Debug.LogError("End Actions are Null: " + System.DateTime.UtcNow.ToLongTimeString() );
				return;
			}

            if(value > currentTime) { // future
				
				int startIndex = FindNextIndexByTime(currentTime);
				for(int ctr = startIndex; ctr < actions.Count; ctr++) {
					TimedAction action = actions[ctr];
					if(action.StartTime > value) {
                        return;
					}
					currentTime = action.StartTime;
					
					UpdateActionsToTime(currentTime);
					action = null;
				}
				
				if(value > currentTime) {
					currentTime = value;
					UpdateActionsToTime(value);
				}
			} else { // past
				
				inPast = true;
                
				int startIndex = FindNextIndexByTimeReversed(currentTime);
				for(int ctr = startIndex; ctr >= 0; ctr--) {
					TimedAction action = actions[ctr];
					if(action.StartTime < value) {
                        return;
					}
                    currentTime = action.StartTime;
                    UpdateActionsToTime(currentTime);
				}	
				
				if(value < currentTime) {
					currentTime = value;
					UpdateActionsToTime(value);
				}
			}
				
			if(value > maxTime) {
				maxTime = value;
			}
		}
		
		/// <summary>
		/// Coroutine form that waits one frame, then steps with the same early exits as
		/// SetCurrentTimeDebug.
		/// </summary>
		IEnumerator CurrentTimeSetting(float value) {
			yield return null;
			
            if(value < 0) {
                value = 0;
            }
			
            if(currentTime == value) {
                Debug.LogError("End CurrentTime = Value: " + System.DateTime.UtcNow.ToLongTimeString() );
                yield break;
            }
			
			if(actions == null) {
				currentTime = value;
				Debug.LogError("End Actions are Null: " + System.DateTime.UtcNow.ToLongTimeString() );
				yield break;
			}

            if(value > currentTime) { // future
				
				int startIndex = FindNextIndexByTime(currentTime);
				for(int ctr = startIndex; ctr < actions.Count; ctr++) {
					TimedAction action = actions[ctr];
					if(action.StartTime > value) {
						yield break;
					}
					currentTime = action.StartTime;
					
					UpdateActionsToTime(currentTime);
					action = null;
				}
				
				if(value > currentTime) {
					currentTime = value;
					UpdateActionsToTime(value);
				}
			} else { // past
				
				inPast = true;
                
				int startIndex = FindNextIndexByTimeReversed(currentTime);
				for(int ctr = startIndex; ctr >= 0; ctr--) {
					TimedAction action = actions[ctr];
					if(action.StartTime < value) {
						yield break;
					}
                    currentTime = action.StartTime;
                    UpdateActionsToTime(currentTime);
				}	
				
				if(value < currentTime) {
					currentTime = value;
					UpdateActionsToTime(value);
				}
			}
				
			if(value > maxTime) {
				maxTime = value;
			}
		}
		
		/// <summary>
		/// Every action gets the same time, whether or not it has started yet.
		/// </summary>
		private void UpdateActionsToTime(float time) {
			if(actions == null)
				return;
			
			foreach(TimedAction action in actions) {
				action.CurrentTime = time;
			}
		}
		
		private void CleanUpActions(List<TimedAction> actionsToClear) {
			foreach(TimedAction action in actionsToClear) {
				actions.Remove(action);
			}
			actionsToClear = null;
		}

		private void UpdateActionsToTimeReversed(float time) {
			if(actions == null)
				return;
			
			for(int ctr = actions.Count-1; ctr >= 0; ctr--)
				actions[ctr].CurrentTime = time;
		}
		/// <summary>
		/// Running playback clears inPast first; a negative playRate still sets it again through
		/// the setter's backward branch.
		/// </summary>
		private void Update() {
            if(running) {
                inPast = false;
				CurrentTime = CurrentTime + (Time.deltaTime * playRate);
            }
		}
		
		/// <summary>
		/// If hookTime is earlier than now, the clock rewinds to hookTime, the action is inserted,
		/// and the clock replays forward to the original time so the new action sees each
		/// intermediate step. When hookTime equals the current time, all actions are updated at
		/// once so the new one catches up.
		/// </summary>
		public void AddHook(TimedAction action, float hookTime) {
			if(actions == null)
				return;
			
			float origCurrentTime = currentTime;
			
			// check if we need to rewind to get TimedAction
			if(hookTime < currentTime) {
				CurrentTime = hookTime;
			}
			
			// assign id
			if(action.Id == -1)
				action.Id = nextId++;
			
			// insert
			int ctr = 0;
			for(; ctr < actions.Count; ctr++) {
				if(actions[ctr].StartTime > action.StartTime) {
                    actions.Insert(ctr, action);
					break;
				}
			}
			// ctr reaches Count only when no later-starting action was found, so the action is
			// appended; with equal StartTimes the new action goes after the existing ones.
			if(ctr == actions.Count)
				actions.Add(action);

			// restore position
			if(hookTime < origCurrentTime) {
				CurrentTime = origCurrentTime;
			}
			
			if(hookTime == currentTime)
                UpdateActionsToTime(currentTime);
		}
	}
	
}
