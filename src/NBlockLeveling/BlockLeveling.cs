/*
 * Applies per-level stats to the block's sibling components (recharge, area of effect, damages,
 * sprite, projectile pool, fire sound) when a LEVELING event arrives on the block's own
 * EventSystem. Each serialized list holds one value per level. Start creates a LevelingAction from
 * levelingTimes and builds one projectile pool per prefab. OnStartMatch creates another
 * LevelingAction only when the Timeline instance has changed since the last one was recorded.
 */
using NUtilities;
using NEventSystem;
using UnityEngine;
using NListeningComponent;
using NSharedVisualization;
using System.Collections.Generic;
using NGameObjectPool;
using NLevelingAction;
using NBlockCharge;
using NProjectileShooter;
using NBlockDamage;
using NTimeline;

namespace NBlockLeveling
{
internal class BlockLeveling : ListeningComponent
{

    /// <summary>
    /// Its count caps the level taken from a message, and it is passed to every LevelingAction this
    /// component creates.
    /// </summary>
    [SerializeField]
    List<float> levelingTimes;

    /// <summary>
    /// The per-level lists are indexed by level clamped to each list's last index, so a short list
    /// repeats its final value for higher levels.
    /// </summary>
    [SerializeField]
    List<float> rechargeTimes;

    [SerializeField]
    List<EAoe> aoeSizes;

    [SerializeField]
    List<int> physicalDamages;

    [SerializeField]
    List<int> magicalDamages;

    [SerializeField]
    List<BlockVisualization> sprites;

    [SerializeField]
    List<GameObject> projectilePrefabs;

    [SerializeField]
    List<CSSoundManager.Sounds> fireSounds;

    /// <summary>
    /// One pool per projectile prefab, in prefab order, so a pool's index matches the level index
    /// used in OnLeveling. It stays null when projectilePrefabs is null.
    /// </summary>
    List<GameObjectPool> projectilePools;

    /// <summary>
    /// The timeline that the level-ups are scheduled on. A block made in Build starts on Build's,
    /// which goes with that scene, so the match's start schedules them again on the match's.
    /// </summary>
    Timeline timeline;

    public BlockLeveling()
    {
    }

    void OnLeveling(object sender, EventMessage message)
    {
        LevelingMessage m = (LevelingMessage) message;

        // The first clamp bounds level to 0..levelingTimes.Count, and each list then clamps again
        // to its own last index. Example: message level 7 with four leveling times gives level 4,
        // and a three-entry rechargeTimes then uses index 2.
        int level = Util.Clamp(m.Level, 0, levelingTimes.Count);

        // rechargeTimes and aoeSizes are read without a null check, so both must be assigned and
        // hold at least one entry.
        int index = Util.Clamp(level, 0, rechargeTimes.Count - 1);
        SetRecharge(rechargeTimes[index]);

        index = Util.Clamp(level, 0, aoeSizes.Count - 1);
        SetAoe(aoeSizes[index]);

        // The remaining lists are optional: when one is null, the matching component keeps its
        // current value.
        if(physicalDamages != null)
        {
            index = Util.Clamp(level, 0, physicalDamages.Count - 1);
            SetPhysical(physicalDamages[index]);
        }

        if(magicalDamages != null)
        {
            index = Util.Clamp(level, 0, magicalDamages.Count - 1);
            SetMagical(magicalDamages[index]);
        }

        if(sprites != null)
        {
            index = Util.Clamp(level, 0, sprites.Count - 1);
            SetSprite(sprites[index]);
        }

        // Null or empty when there are no prefabs, so the shooter keeps its current pool.
        if(projectilePools != null && projectilePools.Count > 0)
        {
            index = Util.Clamp(level, 0, projectilePools.Count - 1);
            SetProjectilePool(projectilePools[index]);
        }

        if(fireSounds != null)
        {
            index = Util.Clamp(level, 0, fireSounds.Count - 1);
            SetFireSound(fireSounds[index]);
        }
    }

    void OnStartMatch(object sender, EventMessage message)
    {
        // Comparing against the stored timeline means a repeated START_MATCH on the same Timeline
        // creates no second LevelingAction.
        if(timeline != Timeline.Instance)
        {
            timeline = Timeline.Instance;
            new LevelingAction(0f, gameObject, levelingTimes);
        }
    }

    void SetRecharge(float rechargeTime)
    {
        // Each setter does nothing when the sibling component it writes to is missing.
        BlockCharge bc = GetComponent<BlockCharge>();

        if(bc)
        {
            bc.BaseRechargeTime = rechargeTime;
        }
    }

    void SetAoe(EAoe aoe)
    {
        ProjectileShooter ps = GetComponent<ProjectileShooter>();

        if(ps)
        {
            ps.Aoe = aoe;
        }
    }

    void SetPhysical(int physical)
    {
        BlockDamage bd = GetComponent<BlockDamage>();

        if(bd)
        {
            bd.PhysicalDamage = physical;
        }
    }

    void SetMagical(int magical)
    {
        BlockDamage bd = GetComponent<BlockDamage>();

        if(bd)
        {
            bd.MagicalDamage = magical;
        }

    }

    void SetSprite(BlockVisualization sprite)
    {
        SharedVisualization sv = GetComponent<SharedVisualization>();

        if(sv)
        {
            // Records the outgoing visualization's state so that the new sprite resumes it. Firing
            // wins over loading, and loading wins over idling. The current visualization must
            // carry a BlockVisualization.
            BlockVisualization previously = sv.Visualization.gameObject.GetComponent<BlockVisualization>();

            bool wasFiring = previously.IsFiring;
            bool wasLoading = previously.IsLoading;
            bool wasIdling = previously.IsIdling;

            // The old visual is hidden before the swap and the new one is shown after it, so only
            // one sprite is active at a time.
            sv.Visualization.gameObject.SetActive(false);
            sv.Visualization = sprite.transform;
            sv.UnlinkTransforms();
            sv.Visualization.gameObject.SetActive(true);

            if(wasFiring)
            {
                sprite.Fire();
            }
            else if(wasLoading)
            {
                sprite.Loading();
            }
            else if(wasIdling)
            {
                sprite.Idle();
            }

            // Unity's SendMessage calls SetVisualization on every component of this GameObject
            // that defines it, passing the new transform.
            SendMessage("SetVisualization", sv.Visualization);
        }
    }

    void SetProjectilePool(GameObjectPool pool)
    {
        ProjectileShooter ps = GetComponent<ProjectileShooter>();

        if(ps)
        {
            ps.ProjectilePool = pool;
        }
    }

    void SetFireSound(CSSoundManager.Sounds sound)
    {
        ProjectileShooter s = GetComponent<ProjectileShooter>();

        if(s)
            s.FireSound = sound;
    }

    #region implemented abstract members of ListeningComponent

    protected override void Listen()
    {
        EventSystem system = GetComponent<EventSystem>();

        if(system)
        {
            // LEVELING is heard only on this block's own EventSystem, while START_MATCH is heard
            // globally by every block.
            system.Listen(EEventType.LEVELING, OnLeveling);
        }

        EventSystem.GlobalListen(EEventType.START_MATCH, OnStartMatch);
    }

    protected override void StopListening()
    {
        EventSystem system = GetComponent<EventSystem>();

        if(system)
        {
            system.StopListening(EEventType.LEVELING, OnLeveling);
        }

        EventSystem.GlobalStopListening(EEventType.START_MATCH, OnStartMatch);
    }

    #endregion

    /// <summary>
    /// A LevelingAction is created here with the Timeline current at Start. The timeline is stored
    /// first so that OnStartMatch can tell whether the match has a different one.
    /// </summary>
    protected override void Start()
    {
        base.Start();

        timeline = Timeline.Instance;
        new LevelingAction(0f, gameObject, levelingTimes);

        if(projectilePrefabs != null)
        {
            projectilePools = new List<GameObjectPool>();

            for(int i = 0; i < projectilePrefabs.Count; i++)
            {
                // Pools are appended in prefab order, which keeps pool index and level index
                // aligned.
                projectilePools.Add(new GameObjectPool(20, projectilePrefabs[i], gameObject));
            }
        }
    }
}
}
