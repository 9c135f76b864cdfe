/*
 * Switches the pristine sprite of a block's damage-state visualization between a default image and
 * one of several pattern sprites, for one block or across a group of companion blocks.
 * PatternStyle selects the pattern, Merge and MergeGroup show it, and BreakApart and BreakGroup
 * restore the default. Clear resets the style and forgets the companions. Every sprite change is
 * skipped when the visualization has no DamageState.
 */
using NDamageState;
using NSharedVisualization;
using System.Collections.Generic;
using UnityEngine;

namespace NMergeableBlock
{
    public class MergeableBlock : MonoBehaviour
    {
        [SerializeField]
        private string[] spriteNames;

        [SerializeField]
        private string defaultImage;

        private int patternStyle = -1;
        private List<MergeableBlock> companions;

        /// <summary>
        /// Setting the value changes the sprite at once: -1 shows defaultImage, and any other value
        /// indexes spriteNames directly, so it must be a valid index there.
        /// </summary>
        public int PatternStyle
        {
            get { return patternStyle; }
            set
            {
                patternStyle = value;
                if (GetAffectedSprite() != null)
                {
                    if (value == -1)
                    {
                        GetAffectedSprite().spriteName = defaultImage;
                    }
                    else
                    {
                        GetAffectedSprite().spriteName = spriteNames[value];
                    }
                }
            }
        }

        public List<MergeableBlock> Companions
        {
            get
            {
                return companions;
            }
        }

        /// <summary>
        /// Looked up again on every call through the SharedVisualization's transform; returns null
        /// when that object has no DamageState.
        /// </summary>
        private UISprite GetAffectedSprite()
        {
            Transform visualization = GetComponent<SharedVisualization>().Visualization;
            DamageState damageState = visualization.gameObject.GetComponent<DamageState>();
            if (damageState == null) return null;
 
            return damageState.Pristine;
        }

        /// <summary>
        /// The list is created on the first add, and duplicates are not filtered.
        /// </summary>
        public void AddCompanion(MergeableBlock block)
        {
            if (companions == null)
            {
                companions = new List<MergeableBlock>();
            }
            companions.Add(block);
        }

        public void BreakApart()
        {
            if (GetAffectedSprite() != null)
            {
                GetAffectedSprite().spriteName = defaultImage;
            }
        }

        public void Merge()
        {
            if (GetAffectedSprite() == null)
            {
                return;
            }
            // Out-of-range styles, including the default -1, fall back to defaultImage instead of
            // throwing.
            if (patternStyle >= 0 && patternStyle < spriteNames.Length)
            {
                GetAffectedSprite().spriteName = spriteNames[patternStyle];
            }
            else
            {
                GetAffectedSprite().spriteName = defaultImage;
            }
        }

        /// <summary>
        /// Does nothing, not even to this block, until at least one companion has been added.
        /// </summary>
        public void BreakGroup()
        {
            if (companions != null)
            {
                BreakApart();
                for (int i = 0; i < companions.Count; ++i)
                {
                    if (companions[i] != null)
                    {
                        companions[i].BreakApart();
                    }
                }
            }
        }
        public void MergeGroup()
        {
            if (companions != null)
            {
                Merge();
                for (int i = 0; i < companions.Count; ++i)
                {
                    // As in BreakGroup, destroyed companions are skipped.
                    if (companions[i] != null)
                    {
                        companions[i].Merge();
                    }
                }
            }
        }

        /// <summary>
        /// Writes the field rather than the property, then sets the default sprite directly.
        /// </summary>
        public void Clear()
        {
            patternStyle = -1;
            companions = null;
            if (GetAffectedSprite() != null)
            {
                GetAffectedSprite().spriteName = defaultImage;
            }
        }
    }
}
