/*
 * Plays a block's destruction after a random delay, then fires the destroy events and hides the
 * block. Start adds a Rigidbody2D, caches the GridBlock and starts WaitExplode. The effect prefab
 * must be set through DestroyEffectPrefab before the spawn.
 */
using UnityEngine;
using NUtilities;
using System.Collections;
using System.Collections.Generic;
using NBlockInfo;
using NGridBlocks;
using NBlockHealth;
using NTimeline;

namespace NDestroyBlock
{
	public class DestroyBlock : MonoBehaviour 
	{
		private ParticleSystem destroyEffectPrefab;
		private List<ParticleSystem> destroyEffects;
		
		private bool destoryBlockFXPlayed = false;
		private GridBlock self;

		public ParticleSystem DestroyEffectPrefab
		{
			set 
			{
				destroyEffectPrefab = value;
			}
		}

		


		void Start()
		{
			destroyEffects = new List<ParticleSystem>();

			gameObject.AddComponent <Rigidbody2D>();
			
			self = GetComponent<GridBlock>();



			StartCoroutine ("WaitExplode");
			}
		
		IEnumerator WaitExplode()
		{		
			// The delay is picked between 1 and 3 seconds.
			yield return new WaitForSeconds(Random.Range(1.0f, 3.0f));
			// Effect and sound are skipped while the timeline is in the past; the hiding and the
			// events below still run.
			if(!Timeline.Instance.InPast)
			{
			 if(PathologicalGames.PoolManager.Pools["FX"] != null)
				{
				
					var myInstance = PathologicalGames.PoolManager.Pools["FX"].Spawn(destroyEffectPrefab.transform);
				ParticleSystem destroyParticle = myInstance.GetComponent<ParticleSystem>();
				destroyEffects.Add(destroyParticle);
				// The block's world-space origin is written to the effect's local position, and
				// the effect draws on the foreground layer at order 2.
				destroyParticle.gameObject.transform.localPosition = gameObject.transform.TransformPoint(Vector3.zero);
				destroyParticle.renderer.sortingLayerName = "foreground";
				destroyParticle.renderer.sortingOrder = 2;
				// The spawned particle system is played right away.
				destroyParticle.Play();

				BlockHealth health = self.GetBlockHealth;

				if(health && (health.DestroySound != CSSoundManager.Sounds.NONE))
				{
						CSSoundManager.Instance.playSound(health.DestroySound,0.0f,true);

				}

			}

			}
			

			NSharedVisualization.SharedVisualization vis = gameObject.GetComponent<NSharedVisualization.SharedVisualization>();
			if (vis)
			{
				vis.Visualization.gameObject.SetActive(false);
				if (gameObject.GetComponent<BoxCollider2D>() != null)
				{
					Destroy(gameObject.GetComponent<BoxCollider2D>());
				}
			}
			
			// DESTROY_BLOCK fires before POST_DESTROY_BLOCK, and both fire before the object is
			// deactivated.
			self.GetParentEventSystem.Fire(gameObject, NEventSystem.EEventType.DESTROY_BLOCK);
			self.GetParentEventSystem.Fire(gameObject, NEventSystem.EEventType.POST_DESTROY_BLOCK);
			
			gameObject.SetActive(false);
		}

		
		void Update()
		{
		}
	}
}
