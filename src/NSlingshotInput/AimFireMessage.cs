using UnityEngine;
using NEventSystem;

namespace NSlingshotInput
{
	/// <summary>
	/// Carries one shot's aim and timing through the event system under AIM_FIRE; all values are
	/// fixed at construction.
	/// </summary>
	[System.Serializable]
	internal class AimFireMessage : EventMessage 
	{
		private float angle;
		private float launchSpeed;
		private float time;
		private float prepareTime;

		#region Properties

		/// <summary>
		/// Gets the angle.
		/// </summary>
		/// <value>The angle.</value>
		public float Angle
		{
			get
			{
				return this.angle;
			}
		}


		/// <summary>
		/// Gets the speed of the launch.
		/// </summary>
		/// <value>The speed of the launch.</value>
		public float LaunchSpeed
		{
			get
			{
				return this.launchSpeed;
			}
		}

		/// <summary>
		/// Gets the time.
		/// </summary>
		/// <value>The time.</value>
		public float Time
		{
			get
			{
				return this.time;
			}
		}

		/// <summary>
		/// Gets the time of prepare phase.
		/// </summary>
		/// <value>The prepare time.</value>
		public float PrepareTime
		{
			get
			{
				return this.prepareTime;
			}
		}
		#endregion Properties
		/// <summary>
		/// The false passed to the base constructor is kept as is for every aim-fire message.
		/// </summary>
		public AimFireMessage(float angle, float launchSpeed, float time, float prepareTime): base((int)EEventType.AIM_FIRE, false)
		{
			this.angle = angle;
			this.launchSpeed = launchSpeed;
			this.time = time;
			this.prepareTime = prepareTime;
		}
	}
}
