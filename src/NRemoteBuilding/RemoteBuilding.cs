/*
 * Mirrors the opponent's tower from network events, and every handler ignores messages that are
 * not flagged Remote. A BUILDING message rebuilds the GridBuilding on this object and fills a map
 * from the sender's block ids to local ones, then announces REMOTE_BUILDING_CREATED globally one
 * frame later. Angle and launch-speed messages look up the sender's block id in that map and apply
 * the value to the matching local block. Fire requests are passed to this object's own event
 * system, and health records are flipped and merged at the current timeline time. Angle and speed
 * handlers need a building message to have filled the map first.
 */
using NEventSystem;
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using NGridBlocks;
using NGridBuilding;
using NSceneLoader;
using NAimingAngle;
using NAimingLaunchSpeed;
using NTimeline;
using NListeningComponent;
using NBlockHealth;
using static NBlockHealth.PlayerHealthRecord;
using NNetworkAccount;

namespace NRemoteBuilding
{

public class RemoteBuilding : ListeningComponent
{
  /// <summary>
  /// Built anew by each building message and indexed directly by the angle and speed handlers, so
  /// an id missing from it throws KeyNotFoundException and a lookup before any building message
  /// throws on null.
  /// </summary>
  private Dictionary<int, int> remoteToLocalIdLookup;

  private bool corruptDataFound;

  
  /// <summary>
  /// Leaves the match: stops the timeline, gives the tower's crafted items back through the
  /// account, resets the corrupt-data flag and loads the Build scene.
  /// </summary>
  private void OnGameCancelButton()
  {
    Timeline.Instance.Running = false;
    NetworkAccount.Instance.RestoreTowerCraftedItems();
    this.corruptDataFound = false;
    SceneLoader.Instance.LoadScene("Build");
  }
  
  private void OnBuilding(object sender, EventMessage message)
  {
      if(!message.Remote)
          return;

    BuildingMessage buildingMessage = (BuildingMessage)message;
    
    var building = GetComponent<GridBuilding>();
    
    var grid = buildingMessage.GetGrid();
    var coreDisguise = buildingMessage.CoreDisguise;
    
    // A fresh map drops ids from any earlier building; Set receives it by ref and fills it while
    // creating local blocks.
    this.remoteToLocalIdLookup = new Dictionary<int, int>();
    var success = building.Set(grid, ref this.remoteToLocalIdLookup, true);
    
    
    building.SetCoreDisguise(coreDisguise);
    // The creation event goes out from a coroutine so listeners hear it only after one frame has
    // passed since the grid was set.
    StartCoroutine(WaitSendCreationMessage());
  }
    
  private IEnumerator WaitSendCreationMessage()
  {
    yield return null;
    EventSystem.GlobalFire(gameObject, EEventType.REMOTE_BUILDING_CREATED);
  }
  
  private void OnAimAngle(object sender, EventMessage message)
  {
    if(!message.Remote)
      return;

    var building = GetComponent<GridBuilding>();
    if(!building)
      return;
    
    AimingAngleMessage angleMessage = (AimingAngleMessage)message;
    
    // Sender and receiver number blocks differently, so the incoming id must be translated before
    // GetBlock.
    var localBlockId = this.remoteToLocalIdLookup[angleMessage.BlockId];
    GridBlock gridBlock = building.GetBlock(localBlockId);
    
    var aimingAngle = gridBlock.GetComponent<AimingAngle>();
    if(aimingAngle)
      aimingAngle.SetAngle(angleMessage.Angle, true);  
  }
  
  private void OnLaunchSpeedChange(object sender, EventMessage message)
  {
    if (!message.Remote)
      return;

    var building = GetComponent<GridBuilding>();
    if (!building)
      return;
    
    LaunchSpeedMessage speedMessage = (LaunchSpeedMessage)message;
    
    var localBlockId = this.remoteToLocalIdLookup[speedMessage.BlockId];
    GridBlock gridBlock = building.GetBlock(localBlockId);
    
    var aimingLaunchSpeed = gridBlock.GetComponent<AimingLaunchSpeed>();
    if (aimingLaunchSpeed)
      aimingLaunchSpeed.SetLaunchSpeed(speedMessage.LaunchSpeed, true);
  }
  
  private void OnFireProjectiles(object sender, EventMessage message)
  {
    if (!message.Remote)
      return;

    var eventSystem = GetComponent<EventSystem>();
    if(!eventSystem)
      return;
    
    // Turns the global fire request into one on this tower's own event system, so only components
    // listening on this object react.
    eventSystem.Fire(gameObject, new EventMessage(EEventType.FIRE_PROJECTILES, true));
  }

  protected override void Listen()
  {
    EventSystem.GlobalListen(EEventType.BUILDING, this.OnBuilding);
    EventSystem.GlobalListen(EEventType.AIMING_ANGLE_CHANGED, this.OnAimAngle);
    EventSystem.GlobalListen(EEventType.LAUNCH_SPEED_CHANGED, this.OnLaunchSpeedChange);
    EventSystem.GlobalListen(EEventType.FIRE_PROJECTILES, this.OnFireProjectiles);
    EventSystem.GlobalListen(EEventType.HEALTH_RECORD, this.OnHealthRecord);
  }

  /// <summary>
  /// Must remove exactly the five handlers Listen added, or stale delegates would keep receiving
  /// global events.
  /// </summary>
  protected override void StopListening()
  {
    EventSystem.GlobalStopListening(EEventType.BUILDING, this.OnBuilding);
    EventSystem.GlobalStopListening(EEventType.AIMING_ANGLE_CHANGED, this.OnAimAngle);
    EventSystem.GlobalStopListening(EEventType.LAUNCH_SPEED_CHANGED, this.OnLaunchSpeedChange);
    EventSystem.GlobalStopListening(EEventType.FIRE_PROJECTILES, this.OnFireProjectiles);
    EventSystem.GlobalStopListening(EEventType.HEALTH_RECORD, this.OnHealthRecord);
  }
  
  private void OnHealthRecord(object sender, EventMessage message)
  {
    if (!message.Remote)
      return;
    
    HealthRecordMessage healthMessage = (HealthRecordMessage)message;
    // Sides are swapped before merging, so the record is stored from this client's side rather
    // than the sender's.
    healthMessage.HealthRecord.FlipSides();
    RemotePlayerHealthRecord.Merge(healthMessage.HealthRecord, Timeline.Instance.CurrentTime);
  }
}

}
