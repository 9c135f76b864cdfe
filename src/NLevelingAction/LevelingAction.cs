/*
 * Fires LevelingMessage events on a game object as a timeline's time passes, or moves back over, a
 * list of leveling times. The list must be ascending for the loops' early exits to work. Nothing
 * fires if the object had no EventSystem when the action was built, though the time is still
 * tracked.
 */
using System.Collections.Generic;
using UnityEngine;
using NTimeline;
using NGridBuilding;
using NGridBlocks;
using NUtilities;
using NBlockHealth;

namespace NLevelingAction {
	public class LevelingAction : TimedAction {
		private int id = -1;
		private float startTime, currentTime = -1;
		private GameObject levelingObject;
		private List<float> levelingTimes;
		private NEventSystem.EventSystem levelingObjectEvents;
		private bool processingComplete = false;
		
		public LevelingAction(float startTime, GameObject levelingObject, List<float> levelingTimes) {
			this.startTime = startTime;
			this.levelingObject = levelingObject;
			this.levelingTimes = levelingTimes;
			this.levelingObjectEvents = levelingObject.GetComponent<NEventSystem.EventSystem>();

			Timeline.Instance.AddHook(this, startTime);
		}

		public bool ProcessingComplete {
			get {
				return processingComplete;
			}
		}

		public int Id {
			get {
				return id;
			}
			set {
				id = value;
			}
		}

		public float StartTime {
			get {
				return startTime;
			}
		}

		public float CurrentTime {
			set {
				if (levelingObjectEvents != null) {
					int levelChange = -1;
					if (value > currentTime) {
						// Going forward, the highest time crossed gives level i + 1. With times 2,
						// 5 and 9 and time going from 1 to 6, times 2 and 5 are crossed and level
						// 2 fires once.
						for (int i = 0; i < levelingTimes.Count; i++) {
							float checkTime = levelingTimes[i];
							if (value < checkTime) {
								break;
							}

							if (currentTime < checkTime) {
								levelChange = i + 1;
								if (i == levelingTimes.Count - 1) {
									processingComplete = true;
								}
							}
						}
					} else if (value < currentTime) {
						// Going backward, the lowest time crossed gives level i, so moving from 6
						// back to 3 crosses only 5 and fires level 1.
						for (int i = levelingTimes.Count - 1; i >= 0; i--) {
							float checkTime = levelingTimes[i];
							if (value >= checkTime) {
								break;
							}

							if (currentTime >= checkTime) {
								levelChange = i;
							}
						}
					}
					if (levelChange > -1) {
						levelingObjectEvents.Fire(levelingObject, new LevelingMessage(levelChange));
					}
				}
				
				currentTime = value;
			}
		}

		public override string ToString() {
			return string.Format("leveling", new object[0]);
		}

		public void Kill(float deathTime) {
		}
	}

	class LevelingMessage : NEventSystem.EventMessage {
		int level;

		public LevelingMessage(int level)
			: base(NEventSystem.EEventType.LEVELING) {
			this.level = level;
		}

		public int Level {
			get {
				return level;
			}
		}
	}
}
