/*
 * When the global START_MATCH event arrives, this builds a BuildingMessage from this object's
 * GridBuilding and fires it through the global event system, then activates and starts the
 * Timeline. SyncBuilding, once started as a coroutine, loops until stopped. Every syncFrequency
 * seconds it fires a BuildingStateMessage with the building's health grid and the current timeline
 * time.
 */
using UnityEngine;
using System.Collections;
using NListeningComponent;
using NUtilities;
using NTimeline;
using NEventSystem;
using NGridBuilding;
using NGridBlocks;

namespace NBuildingReplicator
{
	public class BuildingReplicator : ListeningComponent
	{
		[SerializeField]
		private float syncFrequency = 0;
		
		protected override void Listen()
		{
			EventSystem.GlobalListen(EEventType.START_MATCH, SendBuilding);
		}

		protected override void StopListening ()
		{
			EventSystem.GlobalStopListening((int)EEventType.START_MATCH, SendBuilding);
		}
		
		public void SendBuilding(object sender, EventMessage message)
		{
			Util.LogDebug(ELogTag.BUILDING_REPLICATOR, "SendBuilding");
			// This requires a GridBuilding on the same object; there is no null check.
			GridBuilding building = GetComponent<GridBuilding>();
			BuildingMessage buildingMessage = new BuildingMessage(building.GetTypeIdGrid(), building.GetCoreDisguise());
			EventSystem.GlobalEventSystem.Fire(gameObject, buildingMessage);
			
            Timeline.Instance.gameObject.SetActive(true);
            Timeline.Instance.Running = true;
            Util.Log("Receiving START_MATCH");
		}
		
		private IEnumerator SyncBuilding ()
		{
			while(true)
			{
				// A syncFrequency of zero still yields, so the loop resumes about once per frame.
				yield return new WaitForSeconds(syncFrequency);
				
				GridBuilding building = GetComponent<GridBuilding>();
				NGridBuilding.BuildingStateMessage buildingState = new NGridBuilding.BuildingStateMessage(building.GetHealth(), Timeline.Instance.CurrentTime);
				EventSystem.GlobalFire(gameObject, buildingState);
			}
		}
	}
}
