/*
 * Switches a block's visualization between its charging and idle looks as the block's own
 * EventSystem raises BLOCK_CHARGING and BLOCK_CHARGED. Either SetVisualization overload replaces
 * the BlockVisualization target. Start fills a missing ManualAnimation from the
 * SharedVisualization's object.
 */
using NUtilities;
using NEventSystem;
using NManualAnimation;
using NSharedVisualization;
using NGridBlocks;
using NGridBuilding;
using UnityEngine;

namespace NChargeAnimation
{
	public class ChargeAnimation : NListeningComponent.ListeningComponent
	{
		[SerializeField] private ManualAnimation anim;
		[SerializeField] private BlockVisualization blockVis;
		
		private void OnBlockCharging(object sender, EventMessage message)
		{
			if (blockVis != null) 
			{
				blockVis.Charging();
			}
		}

		private void OnBlockCharged(object sender, EventMessage message)
		{
			// The switch to idle is skipped while this component is disabled; the switch to
			// charging is not.
			if (blockVis != null && enabled)
			{
				// An enemy core going idle is also logged; the switch itself is the same.
				if (GetComponent<GridBlock>().BlockType == EBlockType.CORE)
				{
					if (transform.parent.gameObject.GetComponent<GridBuilding>() == GridBuilding.EnemyBuilding)
					{
						Util.Log("Setting enemy building's core to idle");
					}
				}
				blockVis.Idle();
			}
		}

		private void SetVisualization(GameObject vis) 
		{
			// A ManualAnimation already set is kept, while blockVis is always replaced and becomes
			// null if vis has none.
			if (anim == null) 
			{
				anim = vis.GetComponent<ManualAnimation>();
			}
			blockVis = vis.GetComponent<BlockVisualization>();
		}

		protected override void Listen() 
		{
			EventSystem eventSystem = GetComponent<EventSystem>();
			if (eventSystem) 
			{
				eventSystem.Listen(EEventType.BLOCK_CHARGING, OnBlockCharging);
				eventSystem.Listen(EEventType.BLOCK_CHARGED, OnBlockCharged);
			}
		}

		protected override void StopListening() 
		{
			EventSystem eventSystem = GetComponent<EventSystem>();
			if (eventSystem) 
			{
				eventSystem.StopListening(EEventType.BLOCK_CHARGING, OnBlockCharging);
				eventSystem.StopListening(EEventType.BLOCK_CHARGED, OnBlockCharged);
			}
		}

		protected override void Start()
		{
			base.Start();
			if (anim == null) 
			{
				SharedVisualization vis = GetComponent<SharedVisualization>();
				if (vis) 
				{
					anim = vis.Visualization.gameObject.GetComponent<ManualAnimation>();
				}
			}
		}

		public void SetVisualization(Transform vis)
		{
			blockVis = vis.GetComponent<NSharedVisualization.BlockVisualization>();
		}
	}
}
