/*
 * Plays a heal over a time span on one block for a rewindable timeline. The constructor hooks the
 * action at startTime and, for local heals, publishes its description. The Timeline then feeds
 * times into CurrentTime. Crossing startTime or deathTime in either direction turns a particle
 * effect and sound on or off. Every call until ten seconds past deathTime has the block apply its
 * health records at the new time. Kill moves deathTime and switches the effect off if the current
 * time is already past the new value.
 */
using UnityEngine;
using System.Collections.Generic;
using NGridBlocks;
using NUtilities;
using NBlockHealth;
using NGridBuilding;
using NTimeline;

namespace NHealAction {
	public class HealAction : TimedAction
	{
		/// <summary>
		/// Number of equal chunks the heal span is split into in the constructor.
		/// </summary>
		public const int healChunks = 20;
		
		private int id = -1;
		private float currentTime = -1f;
		private float deathTime = -1f; // when it hit something or left the screen

		float startTime;
		
		private float healingPerSecond;
		private float chunksHealedSoFar;
		private float healChunkSize;
		private float secondsPerChunk;
		
		private BlockHealth blockHealth;
		private IntVector2 positionOnBlock;

		private GameObject effectPrefab;
		private GameObject effect;

		private GameObject buildingGo;
		private Vector3 center;
		
		private List<HealAction> linkedHealActions;
		
		private bool isActive;

		private bool isRemote;

		private CSSoundManager.Sounds sound;

		private int networkOrder;
		
		public HealAction(float startTime, float deathTime, BlockHealth blockHealth, IntVector2 positionOnBlock, float healingPerSecond, 
		                  GameObject effectPrefab, GameObject buildingGo, 
		                  Vector3 center,
		                  bool isRemote, CSSoundManager.Sounds sound, int networkOrder) {
			linkedHealActions = new List<HealAction>();
			
			this.startTime = startTime;
			this.deathTime = deathTime;

			this.blockHealth = blockHealth;
			this.healingPerSecond = healingPerSecond;

			this.effectPrefab = effectPrefab;
			this.buildingGo = buildingGo;
			this.center = center;
			
			this.blockHealth = blockHealth;
			this.positionOnBlock = positionOnBlock;
			
			this.isRemote = isRemote;

			this.sound = sound;

			this.networkOrder = networkOrder;
			
			// With startTime 2, deathTime 6 and 5 per second: span 4, 0.2 seconds per chunk, chunk
			// size 1; equal start and death times give zero-sized chunks.
			float time = deathTime - startTime;
			secondsPerChunk = time / healChunks;
			healChunkSize = healingPerSecond * secondsPerChunk;
			
			Timeline.Instance.AddHook(this, startTime);

			Dictionary<string, string> actionDict = ToDict();
			if (actionDict.Count > 0) {
				Timeline.AddAction(ToDict());
			}
		}
		
		private bool processingComplete;
		public bool ProcessingComplete {
			get { return processingComplete; }
		}
		
		public int Id {
			get { return id; }
			set { id = value; }
		}

		public float StartTime {
			get { return startTime; }
		}
		
		public bool IsActive {
			get { return isActive; }
		}

		public float CurrentTime {
			set {
				if (value > currentTime) {
					// Forward moves turn the effect on only when landing inside [startTime,
					// deathTime); a jump over the whole span just calls TurnOffHealEffect, which
					// finds no effect.
					if (currentTime < startTime && value >= startTime && value < deathTime) {
						TurnOnHealEffect();
					}
					else if (currentTime < deathTime && value >= deathTime) {
						TurnOffHealEffect();
					}
				}
				else if (value < currentTime) {
					// Backward moves mirror this: rewinding before startTime removes the effect,
					// and rewinding from past deathTime back into the span restores it.
					if (currentTime >= startTime && value < startTime) {
						TurnOffHealEffect();
					}
					else if (currentTime >= deathTime && value < deathTime) {
						TurnOnHealEffect();
					}
				}
				
				// Ten seconds after deathTime the action reports completion and stops applying
				// health records.
				if (value >= deathTime + 10f) {
					processingComplete = true;
				}
				
				bool linkedHealActionBefore = false;
				if (linkedHealActions != null) {
					for (int a = 0; a < linkedHealActions.Count; ++a) {
						if (linkedHealActions[a].currentTime == value && linkedHealActions[a].IsActive) {
							linkedHealActionBefore = true;
							break;
						}
					}
				}
				
				isActive = false;
				
				if (!processingComplete) {
					// At or after deathTime the records are applied with true, before it with
					// false.
					if (value >= deathTime) {
						if (blockHealth.ApplyHealthRecordsAtTime(value, true)) {
							blockHealth.CheckIfBlockIsDead();
						}
					}
					else {
						if (blockHealth.ApplyHealthRecordsAtTime(value, false)) {
							blockHealth.CheckIfBlockIsDead();
						}
					}
				}

				currentTime = value;
			}
		}
		
		public BlockHealth HealthBlock {
			get { return blockHealth; }
		}

		private void TurnOnHealEffect() {
			if (effectPrefab != null) {
				effect = (GameObject)Object.Instantiate(effectPrefab);
				effect.transform.parent = buildingGo.transform;

                if (cachedGridBlock == null)
                {
                    cachedGridBlock = blockHealth.GetComponent<GridBlock>();
                }

				// Position comes from the block's mapping of positionOnBlock, under the building
				// transform; the GridBlock is looked up once and cached.
				effect.transform.localPosition = cachedGridBlock.PositionOnBlockToPosition(positionOnBlock);
				effect.transform.localScale = new Vector3(.5f, .5f);

				ParticleSystem particleSystem = effect.GetComponentInChildren<ParticleSystem>();
				if (particleSystem) {
					particleSystem.renderer.sortingLayerName = "foreground";
					particleSystem.renderer.sortingOrder = 2;
					particleSystem.Stop();
					particleSystem.Play();
				}
			}

			// The sound plays on every turn-on, including those caused by rewinding back into the
			// span.
			if (sound != CSSoundManager.Sounds.NONE) {
				CSSoundManager.Instance.playSound(sound, 0f, false);
			}
		}
		
		private void TurnOffHealEffect() {
			if (effect != null) {
				Object.Destroy(effect);
				effect = null;
			}
		}
		
		public override string ToString ()
		{
			return string.Format("heal effect");
		}
		
		public void AddLinkedHealAction(HealAction healAction) {
			linkedHealActions.Add(healAction);
		}
		
		public void Kill(float deathTime) {
			// With deathTime 5 and currentTime 3, Kill(2) finds the heal not yet dead and now past
			// 2, so the effect is removed.
			bool wasDead = currentTime >= this.deathTime;

			this.deathTime = deathTime;

			if (!wasDead && currentTime >= deathTime) {
				TurnOffHealEffect();
			}
		}
		
		/*
		 * Returns the remote version of this HealAction
		 */
		public Dictionary<string, string> ToDict() {
			// Only local heals produce entries, with timing, block grid position, position on the
			// block, rate, which tower and center as strings; remote heals give an empty
			// dictionary.
			if (!isRemote) {
				Dictionary<string, string> dict = new Dictionary<string, string>();
				dict["type"] = "heal";
				dict["startTime"] = startTime.ToString();
				dict["deathTime"] = deathTime.ToString();
				dict["block"] = buildingGo.GetComponent<GridBuilding>().GetBlockPosition(blockHealth.GetComponent<GridBlock>().BlockId).ToString();
				dict["positionOnBlock"] = positionOnBlock.ToString();
				dict["healingPerSecond"] = healingPerSecond.ToString();
				dict["tower"] = (buildingGo.GetComponent<GridBuilding>() == GridBuilding.PlayerBuilding) ? "player" : "enemy";
				dict["center"] = center.ToString();
				return dict;
			}
			return new Dictionary<string, string>();
		}

        GridBlock cachedGridBlock;
	}
}
