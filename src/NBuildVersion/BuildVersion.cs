/*
 * Holds a build date and three version numbers as serialized fields on one component, and exposes
 * them through static getters. Every getter reads through Instance. Instance caches the
 * BuildVersion on the active object named GlobalData. If there is no such object, it creates a new
 * unnamed object with a fresh component, whose fields then hold their default values. The string
 * and integer forms are built from the same three numbers, so they always agree.
 */
using UnityEngine;

namespace NBuildVersion
{
	[ExecuteInEditMode()]
	public class BuildVersion : MonoBehaviour
	{
		static BuildVersion instance;
		#region Members
		[SerializeField]
		private string buildDate;
		[SerializeField]
		private int majorVersion;
		[SerializeField]
		private int minorVersion;
		[SerializeField]
		private int microVersion;
		
		public bool isLowMemoryDevice;
		#endregion
		
		#region Properties
		public static BuildVersion Instance
		{
			#region get
			get
			{
				if(instance == null)
				{
					GameObject go = GameObject.Find("GlobalData");
					if(go)
					{
						instance = go.GetComponent<BuildVersion>();
					}
					else
					{
						go = new GameObject();
						instance = go.AddComponent<BuildVersion>();	
					}
				}
				
				return instance;
			}
			#endregion
		}
		#endregion
		
		#region Static Methods
		public static string GetBuildDate()
		{
			return Instance.buildDate;
		}
		
		public static int GetMajorVersion()
		{
			return Instance.majorVersion;
		}
		
		public static int GetMinorVersion()
		{
			return Instance.minorVersion;
		}
		
		public static int GetMicroVersion()
		{
			return Instance.microVersion;
		}
		
		/// <summary>
		/// Returns the Version i.e. 0.1.1
		/// </summary>
		/// <returns>
		/// A <see cref="System.String"/>
		/// </returns>
		public static string GetVersionString()
		{
			return string.Format("{0}.{1}.{2}",Instance.majorVersion,Instance.minorVersion, Instance.microVersion);
		}
		
		
		/// <summary>
		/// Gets the version 'integer' i.e 012.  Naming it integer to be clear.
		/// </summary>
		/// <returns>
		/// A <see cref="System.Int32"/>
		/// </returns>
		public static int GetVersionInt()
		{
			// The micro number is padded to two digits before the parts are joined and parsed. So
			// 0.1.1 becomes "0101", which parses to 101, and 1.2.15 becomes "1215", which parses
			// to 1215.
			if(Instance.microVersion < 10)
			{
				return int.Parse(string.Format("{0}{1}0{2}",Instance.majorVersion,Instance.minorVersion, Instance.microVersion));
			}
			else
			{
				return int.Parse(string.Format("{0}{1}{2}",Instance.majorVersion,Instance.minorVersion, Instance.microVersion));
			}
		}
		#endregion
		
		#region Monobehavior
		// Use this for initialization
		public void Awake () 
		{
		}
	
		private void Start () 
		{
		}
		#endregion
	}
}
