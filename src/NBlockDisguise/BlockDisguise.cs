/*
 * Shows a disguise sprite on a block that sits in the enemy building, and drops the disguise once
 * the block takes damage. Setting DisguiseIndex picks a name from the serialized list and passes
 * it through DisguiseName. DisguiseName writes the sprite and turns off the charge animation only
 * when the parent's GridBuilding is the enemy one; under any other parent it turns the charge
 * animation back on. A DAMAGE_BLOCK event hides the sprite, turns the charge animation on and sets
 * the block visualization to idle.
 */
using UnityEngine;
using System.Collections.Generic;

namespace NBlockDisguise {
public class BlockDisguise : NListeningComponent.ListeningComponent {
    [SerializeField] private List<string> disguises;    
    [SerializeField] private string revealImage;

    private int disguiseIndex;
    public List<string> Disguises {
        get { return disguises; }
    }


    public int DisguiseIndex {
        get { return disguiseIndex; }        
        set {
            disguiseIndex = value;
            DisguiseName = Disguise;
        }
    }


    /// <summary>
    /// Indexes the list directly, so DisguiseIndex must lie within the disguise list; the
    /// DisguiseIndex setter reads this at once.
    /// </summary>
    public string Disguise {
        get { return disguises[disguiseIndex]; }
    }


    string disguiseName;
    public string DisguiseName {
        get { return disguiseName; }
        set {
            disguiseName = value;
            // Only blocks under the enemy building get the disguise sprite; blocks elsewhere keep
            // their charge animation running.
            if (gameObject.transform.parent.gameObject.GetComponent<NGridBuilding.GridBuilding>() == NGridBuilding.GridBuilding.EnemyBuilding) {
                GetComponent<NSharedVisualization.SharedVisualization>().Visualization.gameObject.GetComponent<UISprite>().spriteName = value;
                if (GetComponent<NChargeAnimation.ChargeAnimation>()) {
                    GetComponent<NChargeAnimation.ChargeAnimation>().enabled = false;
                }
            }
            else {
                if (GetComponent<NChargeAnimation.ChargeAnimation>()) {
                    GetComponent<NChargeAnimation.ChargeAnimation>().enabled = true;
                }
            }
        }
    }


    private void OnDamageBlock(object sender, NEventSystem.EventMessage message) {
        GameObject visual = GetComponent<NSharedVisualization.SharedVisualization>().Visualization.gameObject;
        if (visual.GetComponent<UISprite>()) {
            visual.GetComponent<UISprite>().enabled = false;
        }
        if (GetComponent<NChargeAnimation.ChargeAnimation>()) {
            GetComponent<NChargeAnimation.ChargeAnimation>().enabled = true;
            if (visual && visual.GetComponent<NSharedVisualization.BlockVisualization>() != null) {
                visual.GetComponent<NSharedVisualization.BlockVisualization>().Idle();
            }
        }

    }

    protected override void Listen() {
        GetComponent<NEventSystem.EventSystem>().Listen(NEventSystem.EEventType.DAMAGE_BLOCK, OnDamageBlock);
    }

    protected override void StopListening() {
        GetComponent<NEventSystem.EventSystem>().StopListening(NEventSystem.EEventType.DAMAGE_BLOCK, OnDamageBlock);
    }
}
}
