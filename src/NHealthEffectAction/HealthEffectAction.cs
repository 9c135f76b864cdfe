/*
 * Keeps a health effect applied to one spot of a block exactly while a timeline's time lies in the
 * window from startTime up to deathTime, whether time runs forward or back. The constructor hooks
 * the action into the timeline at startTime and records local actions through ToDict. Each
 * CurrentTime set then adds or removes the effect, a pooled visual and a sound.
 */
using System.Collections.Generic;
using UnityEngine;
using PathologicalGames;
using NTimeline;
using NGridBuilding;
using NGridBlocks;
using NUtilities;
using NBlockHealth;

namespace NHealthEffectAction {
	public class HealthEffectAction : TimedAction {
		private int id = -1;
		private float startTime, currentTime = -1, deathTime = -1;
		private BlockHealth blockHealth;
		private IntVector2 positionOnBlock;
		private HealthEffect healthEffect;
		private GameObject effectPrefab;
		private GameObject effect;
		private GameObject buildingGo;
		private Vector3 center;
		private bool isRemote;
		private CSSoundManager.Sounds sound;
		private GridBlock cachedGridBlock;
		private bool processingComplete = false;

		public HealthEffectAction(float startTime, float deathTime, BlockHealth blockHealth, IntVector2 positionOnBlock,
				HealthEffect healthEffect, GameObject effectPrefab, GameObject buildingGo, Vector3 center,
				bool isRemote, CSSoundManager.Sounds sound) {
			this.startTime = startTime;
			this.deathTime = deathTime;
			this.blockHealth = blockHealth;
			this.positionOnBlock = positionOnBlock;
			this.healthEffect = healthEffect;
			this.effectPrefab = effectPrefab;
			this.buildingGo = buildingGo;
			this.center = center;
			this.isRemote = isRemote;
			this.sound = sound;
			
			Timeline.Instance.AddHook(this, startTime);

			// ToDict returns an empty dictionary for remote actions, so only local actions are
			// added to the timeline.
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
		/// Acts only when time crosses a window edge. With startTime 5 and deathTime 8, going from
		/// 4 to 6 turns the effect on and from 6 to 9 turns it off. Going from 9 back to 7 turns it
		/// on again, and from 7 back to 3 turns it off.
		/// </summary>
		public float CurrentTime {
			set {
				if (value > currentTime) {
					if (currentTime < startTime && value >= startTime &&
							value < deathTime) {
						TurnOnHealthEffect();
					} else if (currentTime < deathTime && value >= deathTime) {
						TurnOffHealthEffect();
					}
				} else if (value < currentTime) {
					if (currentTime >= startTime && value < startTime) {
						TurnOffHealthEffect();
					} else if (currentTime >= deathTime && value < deathTime &&
							value >= startTime) {
						TurnOnHealthEffect();
					}
				}
				// Completion comes ten time units past deathTime and is never cleared afterwards.
				if (value >= deathTime + 10) {
					processingComplete = true;
				}
				currentTime = value;
			}
		}

		private void TurnOnHealthEffect() {
			blockHealth.AddHealthEffect(healthEffect, positionOnBlock);
			
			if (effectPrefab != null) {
				// The visual comes from the FX pool, is parented to the building and is placed at
				// the spot's local position at half scale.
				effect = PoolManager.Pools["FX"].Spawn(effectPrefab.name).gameObject;
				effect.transform.parent = buildingGo.transform;
				if (cachedGridBlock == null) {
					cachedGridBlock = blockHealth.GetComponent<GridBlock>();
				}
				effect.transform.localPosition = cachedGridBlock.PositionOnBlockToPosition(positionOnBlock);
				effect.transform.localScale = new Vector3(0.5f, 0.5f);
			}

			if (sound != CSSoundManager.Sounds.NONE) {
				CSSoundManager.Instance.playSound(sound);
			}
		}

		private void TurnOffHealthEffect() {
			blockHealth.RemoveHealthEffect(healthEffect.Id);
			
			if (effect != null) {
				PoolManager.Pools["FX"].Despawn(effect.transform);
				effect = null;
			}
		}

		public override string ToString() {
			return string.Format("health effect", new object[0]);
		}

		public void Kill(float deathTime) {
			bool afterDeath = currentTime >= this.deathTime;
			this.deathTime = deathTime;

			// The effect is removed now only when the current time was before the old deathTime
			// and is already at or past the new one. Otherwise a later CurrentTime crossing meets
			// the new deathTime.
			if (!afterDeath && currentTime >= deathTime) {
				TurnOffHealthEffect();
			}
		}

		public Dictionary<string, string> ToDict() {
			if (!isRemote) {
				Dictionary<string, string> dict = new Dictionary<string, string>();
				dict["type"] = "healthEffect";
				dict["startTime"] = startTime.ToString();
				dict["deathTime"] = deathTime.ToString();
				dict["block"] = buildingGo.GetComponent<GridBuilding>().GetBlockPosition(
						blockHealth.GetComponent<GridBlock>().BlockId).ToString();
				dict["positionOnBlock"] = positionOnBlock.ToString();
				dict["healthEffect"] = healthEffect.ToString();
				dict["tower"] = buildingGo.GetComponent<GridBuilding>() == GridBuilding.PlayerBuilding ? "player" : "enemy";
				dict["center"] = center.ToString();
				return dict;
			} else {
				return new Dictionary<string, string>();
			}
		}
	}
}
