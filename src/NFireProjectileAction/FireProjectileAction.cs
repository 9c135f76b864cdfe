/*
 * Simulates one projectile on a rewindable timeline. The Timeline pushes times into the
 * CurrentTime setter, which spawns a pooled projectile when time crosses startTime and moves it
 * along a closed-form trajectory built from initialPosition, initialVelocity and acceleration. It
 * then asks HandleCollision whether the path between the previous and new time hit a rectangle. A
 * hit sets deathTime, records damage for the blocks in the area of effect as a health record, and
 * returns the projectile to the pool. Moving time back before deathTime recreates the projectile
 * and re-evaluates the damaged blocks' health records. The constructor hooks the action at
 * startTime and publishes ToDict's description through Timeline.AddAction for shots from the
 * player building.
 */
using UnityEngine;
using System.Collections.Generic;
using NGridBlocks;
using NTimeline;
using NUtilities;
using NProjectile;
using NGameObjectPool;
using NGridBuilding;

namespace NFireProjectileAction
{
	public class FireProjectileAction : TimedAction
	{
		private int id = -1;
		/// <summary>
		/// Last time pushed through CurrentTime; -1 before the first call, so any first time of 0
		/// or more counts as moving forwards.
		/// </summary>
		private float currentTime = -1f;
		private float deathTime = -1f; // when it hit something or left the screen

		private float startTime;
		private float fireClearance; // how close we are to the firing building when we fire

		private bool isRemote;
		private int networkOrder;

		private Vector3 fireOffset; // offset from the top of the fire bar
		
		private Vector3 initialPosition; // where we were fired from
		private Vector3 initialVelocity; // where we fired too
		private Vector3 acceleration;
        
		private GameObject projectileParent; // our parent
		private GameObject leftBuilding;
		private GameObject rightBuilding;
		private GameObject projectile; // the projectile we created

		/// <summary>
		/// Blocks damaged by the last block hit, in area-of-effect order with null slots kept; the
		/// undo-death branch of CurrentTime walks them and then clears the list.
		/// </summary>
		private List<GameObject> targets;

		private ParticleSystem destroyEffectPrefab;

		private CSSoundManager.Sounds fireSound;

        /// <summary>
        /// Contact point in the space of the block being damaged, recomputed for each block and
        /// passed to CalculateDamage.
        /// </summary>
        private Vector3 hitPos;
        private NProjectileShooter.EAoe aoe;

        private GameObjectPool projectilePool;

        /// <summary>
        /// Set true when the projectile goes back to the pool and false when one is created.
        /// </summary>
        private bool isDead;

		public FireProjectileAction(float startTime, Vector3 initialVelocity,
		              Vector3 acceleration, GameObject projectileParent, 
		              GameObject leftBuilding, GameObject rightBuilding, ParticleSystem destroyEffectPrefab,
		              CSSoundManager.Sounds fireSound, NProjectileShooter.EAoe aoe, GameObjectPool projectilePool, 
		              Vector3 fireOffset, float fireClearance, bool isRemote, int networkOrder) {
			this.startTime = startTime;
			
			this.initialVelocity = initialVelocity;
			this.acceleration = acceleration;
			
			this.projectileParent = projectileParent;
			this.leftBuilding = leftBuilding;
			this.rightBuilding = rightBuilding;

			this.destroyEffectPrefab = destroyEffectPrefab;

			this.fireSound = fireSound;

            this.aoe = aoe;

            this.projectilePool = projectilePool;

			this.fireOffset = fireOffset;
			this.fireClearance = fireClearance;

			this.isRemote = isRemote;

			this.networkOrder = networkOrder;

			// From here the Timeline drives this action through the CurrentTime setter.
			Timeline.Instance.AddHook(this, startTime);

			// ToDict is empty unless the shot comes from the player building, so only those shots
			// are published as actions.
			Dictionary<string, string> actionDict = ToDict();
			if (actionDict.Count > 0) {
				Timeline.AddAction(ToDict());
			}
		}
		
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

		public float DeathTime {
			get { return deathTime; }
		}
		
		private static int collisionCount = 0;

        /// <summary>
        /// Limits the building-hit effect to one showing for the life of this action, even if the
        /// hit is reached again after a rewind.
        /// </summary>
        private bool hasDisplayedDestoryFX;
		
		private bool processingComplete;
		/// <summary>
		/// Each new time is compared with currentTime: moving forwards handles firing, collisions
		/// and expiry; moving back either removes a projectile before its firing time or, from past
		/// deathTime, undoes the death; the final step places any live projectile at its trajectory
		/// point for the new time.
		/// </summary>
		public float CurrentTime {
			set {
                // only check for collisions once when time is moving forwards
                if (value > currentTime)
                {
					// handle possible firing action
					if (currentTime < startTime && value >= startTime) {
						CreateProjectile(value);
						// Clamping to startTime makes the collision search below start at the
						// firing moment rather than the earlier time the timeline jumped from;
						// going from 9.8 to 10.3 with startTime 10 searches 10 to 10.3.
						currentTime = startTime;
					}

                    // handle collisions
                    if (projectile != null && HandleCollision(value))
                    {
                        // Once released, projectile is null, so the positioning step at the end is
                        // skipped for this time.
                        DestroyProjectile();
                        processingComplete = true;
                    }

                    if (projectile)
                    {
                        if (cachedProjectile == null)
                        {
                            cachedProjectile = projectile.GetComponent<Projectile>();
                        }

                        Projectile projectileComponent = cachedProjectile;
                        // Expiry is a lifetime measured from startTime: with startTime 10 and
                        // Expiry 3, the first time at or past 13 destroys the projectile and sets
                        // deathTime to 13, not to that time.
                        if (projectileComponent && projectileComponent.Expiry <= value - startTime)
                        {
                            Util.Log("Expiry: {0}  time: {1}", projectileComponent.Expiry, value - startTime);
                            SetDeathTime(startTime + projectileComponent.Expiry);
                            DestroyProjectile();
                        }
                    }
				}
				else if (projectile)
                {
					// Going back before the firing time with a live projectile removes it;
					// deathTime is left as it is.
					if (currentTime >= startTime && value < startTime) {
						DestroyProjectile();
					}
				}
                // we are undoing a death
                else if (currentTime >= deathTime && value < deathTime && deathTime != -1f)
                {
					// The projectile is rebuilt when the new time is at or after startTime, or
					// when currentTime was still before it; CreateProjectile places it on the
					// trajectory at the new time.
					if (currentTime < startTime || value >= startTime) {
						CreateProjectile(value);
					}

					// Clearing deathTime back to -1 lets the projectile collide again as time
					// moves forward.
					deathTime = -1f;

                    if (targets != null)
                    {
                        for (int a = 0; a < targets.Count; ++a)
                        {
                            GameObject target = targets[a];
                            if (target == null)
                            {
                                continue;
                            }

                            NBlockHealth.BlockHealth blockHealth = target.GetComponent<NBlockHealth.BlockHealth>();
                            bool wasDestroyed = false;
                            bool willBeDestroyed = false;

                            // A block already destroyed at the old time is left alone; any other
                            // block has its health records applied at the new time and its death
                            // checked when that call returns true.
                            if (blockHealth)
                            {
                                if (blockHealth.IsDestroyedAtTime(currentTime))
                                {
                                    wasDestroyed = true;
                                }

                                if (!wasDestroyed)
                                {
                                    if (blockHealth.ApplyHealthRecordsAtTime(value, false))
                                    {
                                        blockHealth.CheckIfBlockIsDead();
                                    }
                                }

                                if (blockHealth.IsDestroyedAtTime(value))
                                {
                                    willBeDestroyed = true;
                                }
                            }
                        }

                        // Clearing targets means a later rewind does not revisit these blocks
                        // unless a new hit fills the list again.
                        targets = null;
                    }
                    
				}

				if (projectile) {
					// Position is derived from the time elapsed since startTime rather than
					// stepped, so any jump forwards or backwards lands on the same point; z is
					// forced to -1 whatever the trajectory gives.
					Vector3 pos = Util.GetTrajectoryPosition(initialPosition, initialVelocity, acceleration, value - startTime);
					pos.z = -1f;
					projectile.transform.localPosition = pos;
					projectile.SendMessage("SetVelocity", Util.GetTrajectoryVelocity(initialVelocity, 
					                                                                 acceleration, 
					                                                                 value - startTime), 
					                                                                 SendMessageOptions.DontRequireReceiver);
				}
				
				currentTime = value;
			}
		}

        private void DestroyProjectile()
        {
            if (projectile)
            {
                // isDone is reset to false before the object goes back to the pool.
                projectile.GetComponent<Projectile>().isDone = false;
                projectilePool.Release(projectile);
                projectile = null;
                isDead = true;
            }
        }

		private void SetDeathTime(float time) {
			deathTime = time;
		}

		private Vector3 GetFireOrigin() {
			// The origin is in the local space of projectileParent's parent, the same space
			// CreateProjectile parents the projectile into.
			return projectileParent.transform.localPosition + fireOffset;
		}

		/// <summary>
		/// Does nothing if the firing block no longer exists; otherwise builds the projectile at
		/// its trajectory point for the given time, so it can appear mid-flight after a jump or
		/// rewind.
		/// </summary>
		private void CreateProjectile(float time) {
			if (!projectileParent) {
				return;
			}

			// The fire sound plays only when Timeline.Instance.InPast is false.
			if (!Timeline.Instance.InPast) {
				CSSoundManager.Instance.playSound(fireSound, 0.0f, true);
			}

			projectile = projectilePool.Create();
			projectile.transform.parent = projectileParent.transform.parent;

			// The start is pushed out along the firing direction by fireClearance: origin (0,0),
			// velocity (3,4) and clearance 10 give (6,8).
			initialPosition = GetFireOrigin() + initialVelocity.normalized * fireClearance;
			projectile.transform.localPosition = Util.GetTrajectoryPosition(initialPosition, 
			                                                                initialVelocity, 
			                                                                acceleration, 
			                                                                time - startTime);
			projectile.transform.localScale = Vector3.one;

			projectile.SetActive(true);

			isDead = false;

			// Stop then Play restarts each child particle system from its beginning.
			foreach (ParticleSystem particle in projectile.GetComponentsInChildren<ParticleSystem>()) {
				particle.renderer.sortingLayerName = "foreground";
				particle.renderer.sortingOrder = 2;
				particle.Stop();
				particle.Play();
			}
		}

        /// <summary>
        /// Height of the left building's UIWidget, read on the first collision check; -1 means not
        /// read yet.
        /// </summary>
        private int leftBuildHeight = -1;
		
		/// <summary>
		/// Returns true when the path from currentTime, still the previous time when called, to
		/// endTime hits a rectangle, applying damage or effects as it does; the caller ensures
		/// projectile is non-null.
		/// </summary>
		private bool HandleCollision(float endTime) {
			if (leftBuildHeight == -1) {
				leftBuildHeight = leftBuilding.GetComponent<UIWidget>().height;
			}

			// This position at the previous time is used only for the below-the-building test.
			Vector3 pos = Util.GetTrajectoryPosition(initialPosition, 
			                                         initialVelocity, 
			                                         acceleration, 
			                                         currentTime - startTime);
            // If the projectile's own area check finds nothing at its world position, the exact
            // rectangle test is skipped for this step and only the physics components are
            // adjusted; until cachedProjectile is set the full test always runs.
            if (cachedProjectile != null && !cachedProjectile.CheckAreaForCollisions(projectile.transform.position))
            {
                // leftBuildHeight/2 is integer division: a height of 301 with the building at y
                // 100 puts the bottom at -50.
                float bottom = leftBuilding.transform.localPosition.y - leftBuildHeight/2;
                float yPos = pos.y;

                // At or below the bottom the projectile gets a BoxCollider2D and Rigidbody2D;
                // above it any such components are destroyed.
                if (yPos <= bottom)
                {
                    if (projectile.collider2D == null)
                    {
                        projectile.AddComponent<BoxCollider2D>();
                    }
                    if (projectile.rigidbody2D == null)
                    {
                        projectile.AddComponent<Rigidbody2D>();
                    }
                }
                else
                {
                    if (projectile.collider2D != null)
                    {
                        Object.Destroy(projectile.collider2D);
                    }
                    if (projectile.rigidbody2D != null)
                    {
                        Object.Destroy(projectile.rigidbody2D);
                    }
                }
                return false;
            }

            if (cachedLeftGridBuilding == null)
            {
                cachedLeftGridBuilding = leftBuilding.GetComponent<GridBuilding>();
                cachedRightGridBuilding = rightBuilding.GetComponent<GridBuilding>();
            }

            // Candidates come from both buildings, in the space of projectileParent's parent, the
            // same space as the trajectory.
            List<RectangleEntity> collisionProspects = cachedLeftGridBuilding.GetCollisionRectangles(projectileParent.transform.parent);
			collisionProspects.AddRange(cachedRightGridBuilding.GetCollisionRectangles(projectileParent.transform.parent));

            float bottom2 = leftBuilding.transform.localPosition.y - leftBuildHeight / 2;
            float yPos2 = pos.y;

            if (yPos2 <= bottom2)
            {
                if (projectile.collider2D == null)
                {
                    projectile.AddComponent<BoxCollider2D>();
                }
                if (projectile.rigidbody2D == null)
                {
                    projectile.AddComponent<Rigidbody2D>();
                }
            }
            else
            {
                if (projectile.collider2D != null)
                {
                    Object.Destroy(projectile.collider2D);
                }
                if (projectile.rigidbody2D != null)
                {
                    Object.Destroy(projectile.rigidbody2D);
                }
            }

			RectangleEntity targetEntity = null;
			float time = -1;
		    Vector3 lastCheckedPosition = Vector3.zero;

			// check for collisions
			for (int index = 0; index < collisionProspects.Count; ++index) {
				RectangleEntity entity = collisionProspects[index];

				float thisTime = Util.TrajectoryRectangleCollision(initialPosition, 
				                                                   initialVelocity, 
				                                                   acceleration, 
				                                                   entity.Top, entity.Left, entity.Bottom, entity.Right, 
				                                                   currentTime - startTime);
				if (thisTime == -1) {
					continue;
				}
				else {
					thisTime = thisTime + startTime;
				}
				
				if (thisTime >= currentTime && thisTime <= endTime) {
					if (time == -1 || thisTime < time) {
						targetEntity = entity;
						time = thisTime;

						// Taken .001 seconds past contact, slightly further along the path, for
						// the area-of-effect and damage lookups.
						lastCheckedPosition = Util.GetTrajectoryPosition(initialPosition, 
						                                       initialVelocity, 
						                                       acceleration, 
						                                       thisTime - startTime + .001f);
					}
					else if (thisTime == time) {
						Util.Log("SIMULTANEOUS COLLISION!");
					}
				}
			}

			if (time != -1) {
				SetDeathTime(time);

				// A non-negative Id names a GridBlock; a negative Id is treated as hitting the
				// building itself in the else branch below.
				if (targetEntity.Id >= 0) {
                    GridBlock targetBlock = GridBlock.GetBlock(targetEntity.Id);
					GameObject target = targetBlock.gameObject;

					targets = new List<GameObject>();

					// Hit point moved into the space of the target block's parent, where the range
					// lookups work.
					Vector3 rangeHitPos = Util.ConvertTransformSpace(lastCheckedPosition, projectileParent.transform.parent, target.transform.parent);
					GridBuilding gridBuilding = target.transform.parent.gameObject.GetComponent<GridBuilding>();
					NGridBuildingVisualization.GridBuildingVisualization gridBuildingVisualization = target.transform.parent.gameObject.GetComponent<NGridBuildingVisualization.GridBuildingVisualization>();

					List<GridBlock> blocksInRange;
					
					// Picks the damaged blocks around the hit point; null slots in the list are
					// kept in targets, and the index a, nulls included, selects the per-slot
					// damage from BlockDamage.
					switch (this.aoe) {
				    case NProjectileShooter.EAoe.ONE_BY_ONE:
					    // Just one target
					    blocksInRange = new List<GridBlock>(); blocksInRange.Add(targetBlock);
					    break;
				    case NProjectileShooter.EAoe.TWO_BY_TWO:
					    // 2x2 target
						blocksInRange = gridBuildingVisualization.GetBlocksIn2x2Range(rangeHitPos);
					    break;
				    case NProjectileShooter.EAoe.ONE_BY_THREE:
						blocksInRange = gridBuildingVisualization.GetBlocksInHorizontalRange(rangeHitPos, 3);
					    break;
				    case NProjectileShooter.EAoe.THREE_BY_THREE:
                        blocksInRange = gridBuildingVisualization.GetBlocksInVerticalRange(rangeHitPos, 3, 3);
					    break;
					// Any other area value damages nothing but still ends the flight.
					default:
						blocksInRange = new List<GridBlock>();
						break;
					}

					List<IntVector2> positions = new List<IntVector2>();
					List<float> healths = new List<float>();

                    // One record per hit gathers each damaged block's grid position with its
                    // damage and carries networkOrder.
                    NBlockHealth.HealthRecord healthRecord = new NBlockHealth.HealthRecord(networkOrder);
					for (int a = 0; a < blocksInRange.Count; ++a) {

						if (blocksInRange[a] == null)
						{
							targets.Add(null);
						}
						else
						{
							target = blocksInRange[a].gameObject;
							targets.Add(target);

							// Apply Damage
                            NBlockHealth.BlockHealth blockHealth = target.GetComponent<NBlockHealth.BlockHealth>();
                            NEventSystem.EventSystem blockEventSystem = target.transform.parent.gameObject.GetComponent<NEventSystem.EventSystem>();
                            NEventSystem.EventSystem blockTargetEventSystem = target.GetComponent<NEventSystem.EventSystem>();

                            NBlockDamage.BlockDamage projectileDamageComponent = projectileParent.GetComponent<NBlockDamage.BlockDamage>();

							hitPos = Util.ConvertTransformSpace(lastCheckedPosition, projectileParent.transform.parent, target.transform);

							if (blockHealth != null) {
							    // CalculateDamage's result is stored negated as the health change
							    // for this block.
							    float damage = -blockHealth.CalculateDamage(projectileDamageComponent.GetPhysicalDamage(a), projectileDamageComponent.GetMagicalDamage(a), hitPos);

                                NGridBuilding.GridBuilding parent = target.transform.parent.gameObject.GetComponent<NGridBuilding.GridBuilding>();
                                IntVector2 newPos = parent.GetBlockPosition(blocksInRange[a].BlockId);

							    positions.Add(newPos);
							    healths.Add(damage);
                            }
						}
					}

					// The entry is stamped with the hit time and flags whether the target building
					// is the enemy building and whether the shot is remote.
					healthRecord.AddEntry(new NBlockHealth.HealthRecordEntry(positions, healths, time, gridBuilding == GridBuilding.EnemyBuilding, isRemote));

                    if (isRemote)
                    {
                        
                    }
                    else
                    {
                        // Only local shots store the record in the local player's record, keyed by
                        // hit time.
                        NBlockHealth.PlayerHealthRecord.LocalPlayerHealthRecord.SetRecord(healthRecord, time);
                    }

                    // A remote shot only signals OnHit and sends damage messages to each block's
                    // parent and own event systems, then returns before any block is destroyed
                    // here.
                    if (isRemote)
                    {
                        Projectile projectileComponent = projectile.GetComponent<Projectile>();

                        if (projectileComponent)
                        {
                            projectileComponent.OnHit();
                        }

                        foreach (GridBlock tempTargetBlock in blocksInRange)
                        {
                            if (tempTargetBlock == null)
                            {
                                continue;
                            }
                            NPlayScreen.DamageMessage damage = new NPlayScreen.DamageMessage();
                            damage.DamageByProjectile = projectileComponent;
                            tempTargetBlock.GetParentEventSystem.Fire(tempTargetBlock.gameObject, damage);
                            tempTargetBlock.GetTargetEventSystem.Fire(tempTargetBlock.gameObject, damage);
                        } 

                        return true; //remote version will play local version's died sound
                    }

                    foreach (GridBlock tempTargetBlock in blocksInRange)
                    {
                        if (tempTargetBlock == null)
                        {
                            continue;
                        }

                        target = tempTargetBlock.gameObject;

                        NBlockHealth.BlockHealth blockHealth = tempTargetBlock.GetBlockHealth;
                        NEventSystem.EventSystem blockEventSystem = tempTargetBlock.GetParentEventSystem;
                        NEventSystem.EventSystem blockTargetEventSystem = tempTargetBlock.GetTargetEventSystem;

                        // A block destroyed at the hit time and not yet marked dead is marked
                        // once, gets DESTROY_BLOCK, its destroy sound, its visualization hidden,
                        // the building collapsed and OnHit, and is then deactivated; blockIsDead
                        // stops this running twice for one block.
                        if (blockHealth != null && blockHealth.IsDestroyedAtTime(time) && !blockHealth.blockIsDead)
                        {
                            blockHealth.blockIsDead = true;
                            if (blockTargetEventSystem != null)
                            {
                                blockTargetEventSystem.Fire(target, NEventSystem.EEventType.DESTROY_BLOCK);
                            }

                            if (blockHealth.DestroySound != CSSoundManager.Sounds.NONE)
                            {
                                if (!Timeline.Instance.InPast)
                                {
                                    CSSoundManager.Instance.playSound(blockHealth.DestroySound, 0, true);
                                }
                            }

                            NSharedVisualization.SharedVisualization targetVisualization =
                                target.GetComponent<NSharedVisualization.SharedVisualization>();
                            if (targetVisualization)
                            {
                                targetVisualization.Visualization.gameObject.SetActive(false);
                            }

                            // Collapse building
                            gridBuilding.CollapseDisconnectedBlocks();

                            Projectile projectileComponent = projectile.GetComponent<Projectile>();

                            if (projectileComponent)
                            {
                                projectileComponent.OnHit();
                            }

                            target.SetActive(false);
                        }
                        else
                        {
                            // A surviving block still plays its destroy sound and, unless already
                            // dead, receives damage messages and triggers OnHit.
                            blockHealth = tempTargetBlock.GetBlockHealth;

                            if (blockHealth != null)
                            {
                                if (blockHealth.DestroySound != CSSoundManager.Sounds.NONE)
                                {
                                    if (!Timeline.Instance.InPast)
                                    {
                                        CSSoundManager.Instance.playSound(blockHealth.DestroySound, 0, true);
                                    }
                                }
                                if (!blockHealth.blockIsDead)
                                {
                                    Projectile projectileComponent = projectile.GetComponent<Projectile>();
                                    NPlayScreen.DamageMessage damage = new NPlayScreen.DamageMessage();
                                    damage.DamageByProjectile = projectileComponent;
                                    tempTargetBlock.GetParentEventSystem.Fire(target, damage);
                                    tempTargetBlock.GetTargetEventSystem.Fire(target, damage);

                                    if (projectileComponent)
                                    {
                                        projectileComponent.OnHit();
                                    }
                                }
                            }
                        }
                    }
				}
				// hit building
				else {
                    // Hit on the building itself: the effect is placed 1.5 block heights above the
                    // projectile, the point is moved to world space with TransformPoint and then
                    // assigned as the spawned effect's local position.
                    if (!Timeline.Instance.InPast && !hasDisplayedDestoryFX)
                    {
                        Vector3 destroyEffectPos = projectile.transform.localPosition;
                        destroyEffectPos.y += (leftBuilding.GetComponent<NGridBuildingVisualization.GridBuildingVisualization>().BlockHeight * 1.5f);
                        destroyEffectPos = projectile.transform.parent.TransformPoint(destroyEffectPos);

                        Transform destroyFX = PathologicalGames.PoolManager.Pools["FX"].Spawn(destroyEffectPrefab.transform);
                        ParticleSystem effect = destroyFX.GetComponent<ParticleSystem>();
                        effect.gameObject.transform.localPosition = destroyEffectPos;
                        effect.renderer.sortingLayerName = "foreground";
                        effect.renderer.sortingOrder = 2;
                        effect.Stop();
                        effect.Play();

                        hasDisplayedDestoryFX = true;
                    }


                    Projectile projectileComponent = projectile.GetComponent<Projectile>();

                    if (projectileComponent)
                    {
                        projectileComponent.OnHit();
                    }
				} 

				// True for any hit, block or building, so the caller releases the projectile.
				return true;
			}
			
			return false;
		}

		public override string ToString ()
		{
			return string.Format("pos: {0}, {1}, vel: {2}, {3}", initialPosition.x, initialPosition.y, initialVelocity.x, initialVelocity.y);
		}
		
		/// <summary>
		/// Only overwrites deathTime; the projectile and recorded damage stay as they are.
		/// </summary>
		public void Kill(float deathTime) {
			this.deathTime = deathTime;
		}
		
		/*
		 * Returns the remote version of this FireProjectileAction
		 */
		public Dictionary<string, string> ToDict() {
			// Entries are made only for shots from the player building: startTime, initial
			// velocity and the firing block's grid position, all as strings; otherwise the
			// dictionary is empty.
			if (leftBuilding.GetComponent<GridBuilding>() == GridBuilding.PlayerBuilding) {
				Dictionary<string, string> dict = new Dictionary<string, string>();
				dict["type"] = "fire";
				dict["startTime"] = startTime.ToString();
				dict["velocity"] = initialVelocity.ToString();
				dict["block"] = GridBuilding.PlayerBuilding.GetBlockPosition(projectileParent.GetComponent<GridBlock>().BlockId).ToString();
				return dict;
			}
			return new Dictionary<string, string>();
		}

        /// <summary>
        /// Looked up in CurrentTime after the first collision check and reused afterwards;
        /// HandleCollision's area check needs it.
        /// </summary>
        Projectile cachedProjectile;

        /// <summary>
        /// Both are read from the two building objects on the first full collision test.
        /// </summary>
        GridBuilding cachedLeftGridBuilding, cachedRightGridBuilding;
	}
}
