/*
 * Tracks a block's charge cooldown and shows whether it is ready. The Cooldown setter compares the
 * new value with the old one to fire charging and charged events, and resets or enables a color
 * tween and a ready indicator to match. On match start the cooldown becomes the initial charge
 * time. If that time is positive, a BlockChargeAction counts it down on the timeline; otherwise
 * the block is reported charged at once.
 */
using UnityEngine;
using NUtilities;
using NEventSystem;
using NTimeline;
using NSharedVisualization;
using NGridBuilding;
using NListeningComponent;

namespace NBlockCharge
{
	public class BlockCharge : ListeningComponent
	{
		[SerializeField] private float initialChargeTime;
		[SerializeField] private float baseRechargeTime;
		[SerializeField] private float cooldown;
		[SerializeField] private GameObject readyIndicator;

		private float boost = 0;
		private float debuff = 0;

		public float Cooldown
		{
			get
			{
				return cooldown;
			}

			set
			{
				float lastCooldown = cooldown;
				cooldown = value;

				EventSystem eventSystem = GetComponent<EventSystem>();

				// Every positive value fires BLOCK_CHARGING locally again, even while already
				// charging; the global event fires only on the step from zero or below to
				// positive.
				if (value > 0)
				{
					if (eventSystem)
					{
						eventSystem.Fire(gameObject, EEventType.BLOCK_CHARGING);
					}

					TurnOffTween();
				}

				if (lastCooldown <= 0 && value > 0)
				{
					EventSystem.GlobalFire(gameObject, EEventType.BLOCK_CHARGING);

					TurnOffTween();
				}
				else if (lastCooldown > 0 && value <= 0)
				{
					EventSystem.GlobalFire(gameObject, EEventType.BLOCK_CHARGED);

					if (eventSystem)
					{
						eventSystem.Fire(gameObject, EEventType.BLOCK_CHARGED);
					}

					TurnOnTween();
				}
			}
		}
		
		public float BaseRechargeTime
		{
			get
			{
				return baseRechargeTime;
			}

			set
			{
				baseRechargeTime = value;
			}
		}

		public float RechargeTime
		{
			get
			{
				// Boost shortens recharge and debuff lengthens it, but never below zero: base 10,
				// boost 4 and debuff 1 give 7, while boost 12 gives 0.
				return Mathf.Max(baseRechargeTime-boost+debuff,0);
			}
		}

		public float InitialChargeTime {
			get {
				return initialChargeTime;
			}
			
			set {
				initialChargeTime = value;
			}
		}

		public float Boost
		{
			get
			{
				return boost;
			}

			set
			{
				boost = value;
			}
		}

		public float Debuff
		{
			get
			{
				return debuff;
			}

			set
			{
				debuff = value;
			}
		}

		private void TurnOffTween()
		{
			SharedVisualization vis = GetComponent<SharedVisualization>();
			
			if (vis)
			{
				TweenColor tween = vis.Visualization.gameObject.GetComponent<TweenColor>();
				
				if (tween)
				{
					// Snaps the color back to its start value before disabling, so the block does
					// not stay mid-fade.
					tween.value = tween.from;
					tween.enabled = false;
				}
			}
			
			if (readyIndicator) {
				
				readyIndicator.SetActive(false);
			}
		}
		
		private void TurnOnTween()
		{
			// Only blocks of the player's own building get the ready highlight.
			if (gameObject.transform.parent.gameObject !=
			    GridBuilding.PlayerBuilding.gameObject)
			{
				return;
			}
			
			SharedVisualization vis = GetComponent<SharedVisualization>();
			
			if (vis)
			{
				TweenColor tween = vis.Visualization.gameObject.GetComponent<TweenColor>();

				if (tween)
				{
					tween.enabled = true;
				}
			}
			
			if (readyIndicator) {
				
				readyIndicator.SetActive(true);
			}
		}

		private void OnStartMatch(object sender, EventMessage message)
		{
			Cooldown = initialChargeTime;

			if (initialChargeTime > 0)
			{
				// Create the block charge action
				new BlockChargeAction(this, 0, initialChargeTime, message.Remote);
				// Turning on and then off leaves the tween reset and disabled and the indicator
				// hidden while the block charges.
				TurnOnTween();
				TurnOffTween();
			}
			else // No need to wait, process the action now
			{
				EventSystem eventSystem = GetComponent<EventSystem>();
				
				if (eventSystem) {
					eventSystem.Fire(gameObject, EEventType.BLOCK_CHARGED);
				}
				
				TurnOnTween();
			}
		}

		protected override void Listen()
		{
			EventSystem.GlobalListen(EEventType.START_MATCH, OnStartMatch);
		}
		
		protected override void StopListening()
		{
			EventSystem.GlobalStopListening(EEventType.START_MATCH, OnStartMatch);
		}
	}
}
