/*
 * Timeline action that drives a BlockCharge's cooldown from a start time to a charged time. The
 * constructor registers a hook at startTime and, for local actions, records a serialized
 * description on the timeline. The timeline then feeds times through CurrentTime, which maps each
 * time onto the remaining cooldown.
 */
using UnityEngine;
using System.Collections.Generic;
using NTimeline;
using NGridBlocks;

namespace NBlockCharge
{
	public class BlockChargeAction : TimedAction
	{
		private float startTime;
		private float currentTime = -1.0f;
		private float chargedTime = -1;

		private BlockCharge charge;
		private bool isRemote;

		private int id = -1;

		private bool processingComplete;

		public BlockChargeAction(BlockCharge charge, float startTime, float chargedTime, bool isRemote)
		{
			this.charge = charge;
			this.startTime = startTime;
			this.chargedTime = chargedTime;

			this.isRemote = isRemote;

			Timeline.Instance.AddHook(this, startTime);

			Dictionary<string, string> dict = ToDict();
			if (dict != null && dict.Count > 0)
			{
				Timeline.AddAction(ToDict());
			}
		}

		public bool ProcessingComplete
		{
			get
			{
				return processingComplete;
			}
		}

		public int Id
		{
			get
			{
				return id;
			}

			set
			{
				id = value;
			}
		}

		public float StartTime
		{
			get
			{
				return startTime;
			}
		}

		public float CurrentTime
		{
			set
			{
				// Crossing chargedTime forward ends the charge, and moving back to or before
				// startTime restores the full cooldown. Inside the window the remainder is
				// chargedTime minus the time: start 0, charged 5 and time 2 give 3.
				if (currentTime < chargedTime && value >= chargedTime)
				{
					charge.Cooldown = 0;
					processingComplete = true;
				}
				else if (currentTime > startTime && value <= startTime)
				{
					charge.Cooldown = chargedTime - startTime;
				}
				else if (value >= startTime && value <= chargedTime)
				{
					charge.Cooldown = chargedTime - value;
				}

				currentTime = value;
			}
		}

		public void Kill(float deathTime)
		{

		}

		public Dictionary<string, string> ToDict()
		{
			// Remote actions return an empty dictionary, which the constructor treats as nothing
			// to record.
			if (!isRemote)
			{
				Dictionary<string, string> dict = new Dictionary<string, string>();

				dict["type"] = "blockCharge";
				dict["startTime"] = "" + startTime;
				dict["chargedTime"] = "" + chargedTime;
				dict["block"] = NGridBuilding.GridBuilding.PlayerBuilding.GetBlockPosition(charge.GetComponent<GridBlock>().BlockId).ToString ();
				
				return dict;
			}

			return new Dictionary<string, string>();
		}
	}
}
