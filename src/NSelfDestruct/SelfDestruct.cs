/*
 * Breaks apart this object's GridBuilding after a SELF_DESTRUCT event arrives on its own
 * EventSystem, waiting half a second first. For each active block it spawns a pooled disintegrate
 * effect on the visualization, hides the widget and fades the visualization, pushes the block with
 * a Rigidbody2D at the sender's position and splits mergeable blocks. The hasSelfDestructed flag
 * lets Destruct take effect once per component. In the Practice scene at one tutorial step it also
 * hides the tutorial highlight and queues a tutorial screen.
 */
using System.Collections;
using NEventSystem;
using UnityEngine;
using NGridBuilding;
using NListeningComponent;
using NMergeableBlock;
using PathologicalGames;


namespace NSelfDestruct
{

public class SelfDestruct : ListeningComponent
{
  private bool hasSelfDestructed;

  
  private void OnSelfDestruct(object sender, EventMessage message)
  {
    // The sender must be a GameObject, otherwise the cast throws; its position is taken now, not
    // after the delay.
    var senderObject = (GameObject)sender;

    StartCoroutine(DelayDestruct(senderObject.transform.position));
  }

  IEnumerator DelayDestruct(Vector3 pos){
	  yield return new WaitForSeconds(0.5f);
	  Destruct (pos);
  }

  protected override void Listen()
  {
    var eventSystem = GetComponent<EventSystem>();
    if(eventSystem)
      eventSystem.Listen(EEventType.SELF_DESTRUCT, OnSelfDestruct);
  }

  protected override void StopListening()
  {
    var eventSystem = GetComponent<EventSystem>();
    if(eventSystem)
      eventSystem.StopListening(EEventType.SELF_DESTRUCT, OnSelfDestruct);
  }
  void DelayTut ()
  {
	  TutorialManager.Instance.ShowTutorial(36,"game");
  }
  public void Destruct(Vector3 pos)
  {
	  
    var building = GetComponent<GridBuilding>();

    if(building && !hasSelfDestructed)
    {
      hasSelfDestructed = true;
      
      foreach(var pair in building.Blocks)
      {
	      var gridBlock = pair.Value;

        if(gridBlock && gridBlock.gameObject.activeSelf)
        {
	        
	        // Runs per block: only when the play tutorial is not done, the scene is Practice and
	        // the finished step equals 8.
	        if(PlayerPrefs.GetInt("TutorialPlayStepDone",0)!=1 && Application.loadedLevelName== "Practice" && PlayerPrefs.GetInt("TutorialPlayStepFinished",0)== 8)
	        {
		        TutorialManager.Instance.coreGameHighlight.SetActive(false);
		        Invoke("DelayTut",2f);
            }

          var poof = PoolManager.Pools["FX"].Spawn("Disentegrate");
          poof.parent = gridBlock.GetSharedVisualization.Visualization.transform;
          poof.localPosition = Vector3.zero;
          poof.localScale = Vector3.one;
					
          gridBlock.GetComponent<UIWidget>().alpha = 0.0f;
          // The visualization fades from its current alpha to 0 over 0.6 s after a 0.5 s delay, so
          // it is fully gone about 1.1 s after this call.
          TweenAlpha.Begin(gridBlock.GetSharedVisualization.Visualization.gameObject,0.6f,0.0f).delay = 0.5f;
          
          // Blocks without a body get one so the force below can move them.
          if(gridBlock.GetComponent<Rigidbody2D>()==null){
						gridBlock.gameObject.AddComponent<Rigidbody2D>();
						}
			// Force (90, 120) is applied at the sender's x and y, so blocks spin differently
			// depending on where they sit relative to it.
			gridBlock.GetComponent<Rigidbody2D>().AddForceAtPosition(new Vector2(90,120), new Vector2(pos.x,pos.y));
          
          if(gridBlock.GetComponent<MergeableBlock>()!=null)
          gridBlock.GetComponent<MergeableBlock>().BreakApart();
        }
      }

    }
  }
}

}
