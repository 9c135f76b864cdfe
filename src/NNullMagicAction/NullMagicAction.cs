/*
 * Nulls actions on one spot of a block while a timeline's time lies between startTime and
 * deathTime, following edge-crossing rules like the health effect action's. The constructor hooks
 * into the timeline at startTime and records local actions via ToDict. Turning on calls the
 * block's NullActions with startTime and spawns an optional pooled visual. Turning off calls
 * RemoveNull and despawns the visual.
 */
using System.Collections.Generic;
using UnityEngine;
using PathologicalGames;
using NTimeline;
using NGridBuilding;
using NGridBlocks;
using NUtilities;
using NBlockHealth;

namespace NNullMagicAction {
	public class NullMagicAction : TimedAction {
		private int id = -1;
		private float startTime, currentTime = -1, deathTime = -1;
		private BlockHealth blockHealth;
		private IntVector2 positionOnBlock;
		private GameObject effectPrefab;
		private GameObject effect;
		private GameObject buildingGo;
		private Vector3 center;
		private bool isRemote;
		private GridBlock cachedGridBlock;
		private bool processingComplete = false;

		public NullMagicAction(float startTime, float deathTime, BlockHealth blockHealth, IntVector2 positionOnBlock,
				GameObject effectPrefab, GameObject buildingGo, Vector3 center, bool isRemote) {
			this.startTime = startTime;
			this.deathTime = deathTime;
			this.blockHealth = blockHealth;
			this.positionOnBlock = positionOnBlock;
			this.effectPrefab = effectPrefab;
			this.buildingGo = buildingGo;
			this.center = center;
			this.isRemote = isRemote;
			
			Timeline.Instance.AddHook(this, startTime);

			// Remote actions give an empty dictionary and so are not added to the timeline.
			Dictionary<string, string> dict = ToDict();
			if (dict.Count > 0) {
				Timeline.AddAction(ToDict());
			}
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

		/// <summary>
		/// With startTime 5 and deathTime 8, going from 4 to 6 nulls the spot and from 6 to 9
		/// removes the null. Going from 9 back to 7 restores it, and from 7 back to 3 removes it.
		/// </summary>
		public float CurrentTime {
			set {
				if (value > currentTime) {
					if (currentTime < startTime && value >= startTime &&
							value < deathTime) {
						TurnOnNullMagicEffect(startTime);
					} else if (currentTime < deathTime && value >= deathTime) {
						TurnOffNullMagicEffect();
					}
				} else if (value < currentTime) {
					if (currentTime >= startTime && value < startTime) {
						TurnOffNullMagicEffect();
					} else if (currentTime >= deathTime && value < deathTime &&
							value >= startTime) {
						TurnOnNullMagicEffect(startTime);
					}
				}
				// Once time reaches deathTime plus ten, the action reports completion, and the
				// flag is never cleared.
				if (value >= deathTime + 10) {
					processingComplete = true;
				}
				currentTime = value;
			}
		}

		private void TurnOnNullMagicEffect(float nullTime) {
			blockHealth.GetComponent<GridBlock>().NullActions(nullTime, positionOnBlock);

			if (effectPrefab != null) {
				effect = PoolManager.Pools["FX"].Spawn(effectPrefab.name).gameObject;
				effect.transform.parent = buildingGo.transform;
				if (cachedGridBlock == null) {
					cachedGridBlock = blockHealth.GetComponent<GridBlock>();
				}
				effect.transform.localPosition = cachedGridBlock.PositionOnBlockToPosition(positionOnBlock);
				effect.transform.localScale = new Vector3(0.5f, 0.5f);
			}
		}

		private void TurnOffNullMagicEffect() {
			blockHealth.GetComponent<GridBlock>().RemoveNull(positionOnBlock);

			if (effect != null) {
				PoolManager.Pools["FX"].Despawn(effect.transform);
				effect = null;
			}
		}

		public override string ToString() {
			return string.Format("null magic", new object[0]);
		}

		/// <summary>
		/// Unlike the health effect, this mainly moves deathTime. A live effect is turned off at once
		/// if the new value is not after the current time.
		/// </summary>
		public void Kill(float deathTime) {
			// With startTime 5, deathTime 10 and current time 7, Kill(6) removes the null now.
			// Kill(8) only moves deathTime, so a later crossing of 8 removes it.
			if (currentTime >= startTime && currentTime < this.deathTime && deathTime <= currentTime) {
				TurnOffNullMagicEffect();
			}
			this.deathTime = deathTime;
		}

		public Dictionary<string, string> ToDict() {
			if (!isRemote) {
				Dictionary<string, string> dict = new Dictionary<string, string>();
				dict["type"] = "nullMagic";
				dict["startTime"] = startTime.ToString();
				dict["deathTime"] = deathTime.ToString();
				// The block is written as its grid position in the building, and the tower as
				// player or enemy depending on whether the building is the player building.
				dict["block"] = buildingGo.GetComponent<GridBuilding>().GetBlockPosition(
						blockHealth.GetComponent<GridBlock>().BlockId).ToString();
				dict["positionOnBlock"] = positionOnBlock.ToString();
				dict["tower"] = buildingGo.GetComponent<GridBuilding>() == GridBuilding.PlayerBuilding ? "player" : "enemy";
				dict["center"] = center.ToString();
				return dict;
			} else {
				return new Dictionary<string, string>();
			}
		}
	}
}
