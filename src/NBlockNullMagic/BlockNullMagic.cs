/*
 * Handles a TARGET_FIRE event by shielding the 2x2 square of grid positions around the target on
 * the targeted building. Every active block there that has a BlockHealth gets a NullMagicAction
 * and a HealthEffectAction carrying NegateMagicalDamage, both running from the message time for
 * duration. The effect is placed at the centre of the square, and the cast is counted on the play
 * screen when it comes from the local player's building. A BlockChargeAction then starts from
 * PrepareTime. Nothing happens when no block in the square is active.
 */
using UnityEngine;
using NEventSystem;
using NUtilities;
using NListeningComponent;
using NGridBuilding;
using NGridBuildingVisualization;
using NBlockHealth;
using System.Collections.Generic;
using NBlockCharge;
using NNullMagicAction;
using NTargetingInput;
using NPlayScreen;

namespace NBlockNullMagic
{
public class BlockNullMagic : ListeningComponent
{
    [SerializeField]
    float duration;

    [SerializeField]
    GameObject effectPrefab;

    [SerializeField]
    CSSoundManager.Sounds sound;

    public BlockNullMagic()
    {
    }

    void OnTargetFire(object sender, EventMessage message)
    {
        TargetFireMessage m = (TargetFireMessage) message;

        // The message picks the side: the player's building when it targets the local building,
        // otherwise the enemy's.
        GameObject building = m.IsTargetingLocalBuilding ? GridBuilding.PlayerBuilding.gameObject : GridBuilding.EnemyBuilding.gameObject;

        if(building)
        {
            GridBuildingVisualization visualization = building.GetComponent<GridBuildingVisualization>();
            GridBuilding gridBuilding = building.GetComponent<GridBuilding>();

            if(visualization && gridBuilding)
            {
                List<Tuple<BlockHealth, IntVector2>> blockHealths = new List<Tuple<BlockHealth, IntVector2>>();
                List<IntVector2> blockPositions = new List<IntVector2>();

                // Indices 0, 1 and 2 are read below, so the returned array must hold at least
                // three positions. The loop visits every entry.
                IntVector2[] gridPositions = visualization.GetGridPositionsIn2x2Range(m.TargetPosition);

                // The x is the midpoint of positions 0 and 1, and the y is the midpoint of
                // positions 0 and 2. Example: world x 2 and 4 give 3, and y 1 and 3 give 2, so the
                // effect sits at (3, 2, 0).
                float x = (visualization.GetPositionFromGridPosition(gridPositions[1]).x + visualization.GetPositionFromGridPosition(gridPositions[0]).x) / 2f;
                float y = (visualization.GetPositionFromGridPosition(gridPositions[2]).y + visualization.GetPositionFromGridPosition(gridPositions[0]).y) / 2f;
                Vector3 effectPosition = new Vector3(x, y, 0);

                bool someBlockIsAlive = false;
                for(int i = 0; i < gridPositions.Length; i++)
                {
                    IntVector2 gridPosition = gridPositions[i];
                    NGridBlocks.GridBlock block = gridBuilding.GetBlock(gridPosition);

                    // Only do something if there's an alive block at the grid posiiton
                    // If no blocks are alive, we don't need to do anything.
                    if(block != null && block.gameObject.activeSelf)
                    {
                        // An active block without BlockHealth still counts as alive, so the cast
                        // is counted and recharged even if it creates no health actions.
                        someBlockIsAlive = true;

                        // GetBlock uses the tower grid position, while the actions receive the
                        // position converted to block grid coordinates.
                        IntVector2 blockGridPosition = visualization.ConvertTowerGridPositionToBlockGridPosition(gridPosition);
                        blockPositions.Add(blockGridPosition);

                        BlockHealth blockHealth = block.GetComponent<BlockHealth>();
                        if(blockHealth)
                        {
                            blockHealths.Add(new Tuple<BlockHealth, IntVector2>(blockHealth, blockGridPosition));
                        }
                    }
                }

                // Only move on if a block in the 2x2 is alive, otherwise don't
                // put up destroyed block shield...
                if(!someBlockIsAlive)
                {
                    return;
                }

                // Walk through local player's firing and keep track of how many null magics used...
                if(PlayScreen.Instance != null && this.gameObject.transform.parent.gameObject.GetComponent<GridBuilding>() == GridBuilding.PlayerBuilding)
                {
                    PlayScreen.Instance.IncrementNullMagicsUsed();
                }

                for(int i = 0; i < blockHealths.Count; i++)
                {
                    // Each shielded block gets two actions over the same interval, and
                    // message.Remote is passed on to both.
                    new NullMagicAction(m.Time, m.Time + duration, blockHealths[i].Item1, blockHealths[i].Item2, effectPrefab, building, effectPosition, message.Remote);

                    // Only the first block plays the sound.
                    CSSoundManager.Sounds s = sound;
                    // With four shielded blocks the sound is passed once, for index 0, and the
                    // other three get NONE.
                    if(i > 0)
                    {
                        s = CSSoundManager.Sounds.NONE;
                    }

                    new NHealthEffectAction.HealthEffectAction(
                        m.Time, 
                        m.Time + duration, 
                        blockHealths[i].Item1, 
                        blockHealths[i].Item2, 
                        new NegateMagicalDamage(), 
                        null, 
                        building, 
                        effectPosition, 
                        message.Remote,
                        s);
                }

                BlockCharge charge = GetComponent<BlockCharge>();
                // The recharge starts from PrepareTime rather than Time, and it is skipped when
                // the charge is missing or its recharge time is zero or negative.
                if(charge && charge.RechargeTime > 0)
                {
                    new BlockChargeAction(charge, m.PrepareTime, m.PrepareTime + charge.RechargeTime, message.Remote);
                }
            }
        }
    }

    #region implemented abstract members of ListeningComponent

    /// <summary>
    /// The handler subscribes only through this block's own EventSystem and does nothing if there
    /// is none.
    /// </summary>
    protected override void Listen()
    {
        EventSystem system = GetComponent<EventSystem>();

        if(system)
        {
            system.Listen(EEventType.TARGET_FIRE, OnTargetFire);
        }
    }

    protected override void StopListening()
    {
        EventSystem system = GetComponent<EventSystem>();

        if(system)
        {
            system.StopListening(EEventType.TARGET_FIRE, OnTargetFire);
        }
    }

    #endregion
}
}
