/*
 * Totals the BoostAmount of BlockCoreBoost components on the blocks surrounding this one, then
 * sets a charge boost on every nearby block that has a BlockCharge. The total is recomputed on
 * match start, on remote building creation, and on block destroy or revive events from the parent
 * building. The total sets both the search range and the boost factor.
 */
using System;
using UnityEngine;
using NEventSystem;
using NGridBlocks;
using NListeningComponent;
using NGridBuilding;
using NUtilities;
using NBlockCoreBoost;

namespace NBlockProximityChargeBoost{
public class BlockProximityChargeBoost : ListeningComponent
{
    [SerializeField] float chargeBoost;
    int boost;

    public BlockProximityChargeBoost()
    {
    }

    /// <summary>
    /// Under 14 points the range is 1, from 14 to 34 it is 2, and 35 or more gives 3.
    /// </summary>
    int Range
    {
        get
        {
            if( boost >= 35 )
                return 3;
            if( boost >= 14 )
                return 2;
            return 1;
        }
    }

    float BoostFactor
    {
        // Half a percent per point: 20 points give a factor of 0.1.
        get { return boost * 0.005f; }
    }

    void OnBoostRecalculate (object sender, EventMessage message)
    {
        // The old range is captured first so that ApplyBoost can reset blocks that fall outside a
        // smaller new range. CalculateBoostRange searches with the range from the previous total,
        // since boost is only reset inside it.
        int lastRange = Range;
        CalculateBoostRange();
        ApplyBoost(lastRange);

        Util.Log ("OnBoostRecalculate. Boost Points: {0}  Range: {1}  BoostFactor: {2}",boost,Range,BoostFactor );
    }

    void CalculateBoostRange()
    {
        // The parent GameObject must carry a GridBuilding.
        GameObject building = gameObject.transform.parent.gameObject;
        GridBuilding gridBuilding = building.GetComponent<GridBuilding>();

        System.Collections.Generic.List<GridBlock> blocks = gridBuilding.GetSurroundingBlocks(GetComponent<GridBlock>(),Range);

        // Reset before summing, so each event recomputes the total from scratch instead of adding
        // to the last one.
        boost = 0;

        for(int i = 0; i < blocks.Count; i++)
        {
            GridBlock block = blocks[i];
            BlockCoreBoost coreBoost = block.GetComponent<BlockCoreBoost>();

            if(coreBoost != null)
            {
                boost += coreBoost.BoostAmount;
            }
        }
    }

    void ApplyBoost(int lastRange)
    {
        GameObject building = gameObject.transform.parent.gameObject;
        GridBuilding gridBuilding = building.GetComponent<GridBuilding>();

        // These are the blocks within the range of the new total, which are the ones that receive
        // the boost below.
        System.Collections.Generic.List<GridBlock> blocks = gridBuilding.GetSurroundingBlocks(GetComponent<GridBlock>(),Range);

        // Blocks that a shrunken range leaves out lose the boost they were given.
        foreach( GridBlock block in gridBuilding.GetSurroundingBlocks(GetComponent<GridBlock>(),lastRange) )
        {
            NBlockCharge.BlockCharge charge = block.GetComponent<NBlockCharge.BlockCharge>();
            if( charge && !blocks.Contains(block) )
                charge.Boost = 0;
        }

        for( int i = 0; i < blocks.Count; i++ ) 
        {
            NBlockCharge.BlockCharge charge = blocks[i].GetComponent<NBlockCharge.BlockCharge>();

            // Boost is chargeBoost plus BaseRechargeTime times BoostFactor. Example: 0.5 + 4 × 0.1
            // gives 0.9.
            if( charge ) 
                charge.Boost = chargeBoost + charge.BaseRechargeTime*BoostFactor;
        }
    }

    #region implemented abstract members of ListeningComponent
    protected override void Listen ()
    {
        EventSystem.GlobalListen(EEventType.START_MATCH, OnBoostRecalculate );
        EventSystem.GlobalListen(EEventType.REMOTE_BUILDING_CREATED, OnBoostRecalculate );

        // Destroy and revive events come from the parent building's EventSystem, which must exist,
        // so losing or regaining any block on that building triggers a recalculation.
        gameObject.transform.parent.gameObject.GetComponent<EventSystem>().Listen ( EEventType.DESTROY_BLOCK, OnBoostRecalculate );
        gameObject.transform.parent.gameObject.GetComponent<EventSystem>().Listen ( EEventType.REVIVE_BLOCK, OnBoostRecalculate );
    }

    protected override void StopListening ()
    {
        EventSystem.GlobalStopListening(EEventType.START_MATCH, OnBoostRecalculate );
        EventSystem.GlobalStopListening(EEventType.REMOTE_BUILDING_CREATED, OnBoostRecalculate );

        gameObject.transform.parent.gameObject.GetComponent<EventSystem>().StopListening ( EEventType.DESTROY_BLOCK, OnBoostRecalculate );
        gameObject.transform.parent.gameObject.GetComponent<EventSystem>().StopListening ( EEventType.REVIVE_BLOCK, OnBoostRecalculate );
    }
    #endregion
}
}
