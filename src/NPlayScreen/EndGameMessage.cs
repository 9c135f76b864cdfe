/*
 * Carries the end-of-game summary as an END_GAME event: elapsed time, the victory flag, shot
 * counts per weapon, and shield and heal uses, all fixed by the constructor. The values are
 * exposed only as text, either as an ordered array of labelled lines from GetDetails or as entries
 * that ToDictionary adds to the base dictionary.
 */
using System.Collections.Generic;
using NEventSystem;

namespace NPlayScreen
{
    class EndGameMessage : EventMessage
    {
        private float gameTime;
        private bool victory;
        private int archerShots;
        private int catapultShots;
        private int dragonsFireShots;
        private int lightningStormShots;
        private int ballistaShots;
        private int shieldsUsed;
        private int healsUsed;

        public EndGameMessage(float gameTime, bool victory, int archerShots, int catapultShots, int dragonsFireShots, int lightningStormShots, int ballistaShots, int shieldsUsed, int healsUsed)
            : base(EEventType.END_GAME, false)
        {
            this.gameTime = gameTime;
            this.victory = victory;
            this.archerShots = archerShots;
            this.catapultShots = catapultShots;
            this.dragonsFireShots = dragonsFireShots;
            this.lightningStormShots = lightningStormShots;
            this.ballistaShots = ballistaShots;
            this.shieldsUsed = shieldsUsed;
            this.healsUsed = healsUsed;
        }

        /// <summary>
        /// Returns a fixed label without any values; the figures come only from GetDetails or
        /// ToDictionary.
        /// </summary>
        public override string ToString()
        {
            return string.Format("End game");
        }

        public override string[] GetDetails()
        {
            // Nine slots, one per field in constructor order; a new field needs a larger array and
            // its own index.
            var list = new string[9];
            list[0] = string.Format("time: {0}", gameTime);
            list[1] = string.Format("victory: {0}", victory);
            list[2] = string.Format("archer shots: {0}", archerShots);
            list[3] = string.Format("catapult shots: {0}", catapultShots);
            list[4] = string.Format("dragons fire shots: {0}", dragonsFireShots);
            list[5] = string.Format("lightning storm shots: {0}", lightningStormShots);
            list[6] = string.Format("ballist shots: {0}", ballistaShots);
            list[7] = string.Format("shields used: {0}", shieldsUsed);
            list[8] = string.Format("heals used: {0}", healsUsed);
            return list;
        }

        public override System.Collections.Generic.Dictionary<string, string> ToDictionary()
        {
            // Starts from the base entries and sets these keys on top, so any base entry with the
            // same key is overwritten.
            var d = base.ToDictionary();
            // float.ToString follows the current culture, so a time of 12.5 may appear as 12,5.
            d["Game time"] = gameTime.ToString();
            d["Victory"] = victory.ToString();
            d["Archer shots"] = archerShots.ToString();
            d["Catapult shots"] = catapultShots.ToString();
            d["Dragons fire shots"] = dragonsFireShots.ToString();
            d["Lightning storm shots"] = lightningStormShots.ToString();
            d["Ballista shots"] = ballistaShots.ToString();
            d["Shields used"] = shieldsUsed.ToString();
            d["Heals used"] = healsUsed.ToString();
            return d;
        }
    }  
}
