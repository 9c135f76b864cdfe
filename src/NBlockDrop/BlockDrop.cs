/*
 * Animates a grid block falling straight down on the shared timeline until it lands on the nearest
 * live block below it or on the building floor, then marks it for destruction. A DropAction
 * registers itself with the timeline at its start time, and the timeline drives it by setting
 * CurrentTime. Each advance past the start computes a trajectory from the block's initial local
 * position and clamps it to the collision height. On contact it attaches a DestroyBlock component
 * carrying the effect prefab. BlockDrop has no members.
 */
using UnityEngine;
using NGridBlocks;
using NUtilities;

namespace NBlockDrop {
public class BlockDrop : MonoBehaviour {
}

public class DropAction : NTimeline.TimedAction {
    /// <summary>
    /// Used as the y component of the acceleration, with zero initial velocity, so the block only
    /// moves downward.
    /// </summary>
    private static float gravity = -490;

    private float startTime;

    private GridBlock block;
    private NGridBuilding.GridBuilding building;

    private Vector3 initialPosition;
    private int x;
    private int y;

    private ParticleSystem destroyEffectPrefab;

    private bool isdead = false;
    private bool processingComplete = false;

    private int id = -1;
    public bool ProcessingComplete {
        get { return processingComplete; }
    }

    public int Id {
        get { return id; }
        set { id = value; }
    }

    public DropAction(float startTime, GridBlock block, NGridBuilding.GridBuilding building, int x, int y, ParticleSystem destroyEffectPrefab) {
        this.startTime = startTime;
        this.block = block;
        this.building = building;
        this.x = x;
        this.y = y;
        this.destroyEffectPrefab = destroyEffectPrefab;

        this.initialPosition = block.gameObject.transform.localPosition;

        NTimeline.Timeline.Instance.AddHook(this, startTime);
    }

    private float currentTime = -1;
    public float StartTime {
        get { return startTime; }
    }
    public float CurrentTime {
        get { return currentTime; }
        set {
            // Time only moves forward: equal or earlier values are ignored, and until the start
            // time is passed the block stays where it is.
            if (value > currentTime) {
                if (value <= startTime) {
                    currentTime = value;
                    return;
                }

                // Once the block has landed, later updates only advance currentTime and no longer
                // move it.
                if (!isdead) {
                    Vector3 pos = Util.GetTrajectoryPosition(initialPosition, Vector3.zero, new Vector3(0, gravity, 0), value - startTime);
                    float collisionHeight = GetCollisionHeight();
                    if (pos.y <= collisionHeight) {
                        pos.y = collisionHeight;
                        NDestroyBlock.DestroyBlock destroyBlockComp = block.gameObject.AddComponent<NDestroyBlock.DestroyBlock>();

                        block.destroyBlockComp = destroyBlockComp;
                        destroyBlockComp.DestroyEffectPrefab = destroyEffectPrefab;

                        isdead = true;
                        processingComplete = true;
                    }
                    block.gameObject.transform.localPosition = pos;
                }

                currentTime = value;
            }
        }
    }

    private float GetCollisionHeight() {
        UIWidget widget = block.GetComponent<UIWidget>();
        float halfHeight = widget.height / 2;

        // Scans the rows below from the nearest one downward, over every column the block spans.
        // The first active block not already being destroyed sets the landing height. For example,
        // a block 40 high landing on one centred at y=10 and 20 high stops with its centre at
        // 10+10+20=40.
        for (int yPos = this.y - 1; yPos >= 0; yPos--) {            
            for (int xPos = this.x; xPos < this.x + block.Dimensions.X; xPos++) {
                GridBlock collisionBlock = building.GetBlock(xPos, yPos);
                if (collisionBlock && collisionBlock.gameObject.activeSelf && !collisionBlock.destroyBlockComp && collisionBlock != block) {
                    float collisionY = collisionBlock.gameObject.transform.localPosition.y;
                    UIWidget collisionWidget = collisionBlock.GetComponent<UIWidget>();
                    float collisionHalfHeight = collisionWidget.height / 2;
                    float topPos = collisionY + collisionHalfHeight;
                    return topPos + halfHeight;
                }
            }
        }

        // With nothing below, the block rests on the building's bottom edge, taken as minus half
        // the visualization height, raised by its own half height.
        GameObject buildingObject = block.gameObject.transform.parent.gameObject;

        float totalHeight = buildingObject.GetComponent<NGridBuildingVisualization.GridBuildingVisualization>().Height;
        float halfTotalHeight = totalHeight / 2;

        float bottomPos = -halfTotalHeight;
        return bottomPos + halfHeight;

    }

    public override string ToString() {
        return "DropAction";
    }

    public void Kill(float deathTime) {
        
    }
}
}
