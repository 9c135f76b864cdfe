/*
 * Persists this object's GridBuilding in two ways. Each global BUILD_END event hands it to
 * NetworkAccount.SaveTower. Save writes a BinaryFormatter snapshot to the SavedTower file under
 * persistentDataPath, replacing any earlier file. The stream field exists only during a save.
 */
using UnityEngine;
using System.IO;
using System.Runtime.Serialization.Formatters.Binary;
using NListeningComponent;
using NEventSystem;
using NUtilities;
using NGridBlocks;
using NGridBuilding;
using NNetworkAccount;

namespace NBuildingSaver
{
	public class BuildingSaver : ListeningComponent
	{
		/// <summary>
		/// Closed after each save, or when listening stops.
		/// </summary>
		FileStream stream = null;
		
		private void SaveBuilding(object sender, EventMessage message)
		{
			NetworkAccount.Instance.SaveTower(GetComponent<GridBuilding>(), 0, null);
		}
	
		protected override void Listen()
		{
			EventSystem.GlobalListen(EEventType.BUILD_END, SaveBuilding);
		}
	
		protected override void StopListening()
		{	
			if(stream != null)
			{
				stream.Close();
				stream = null;
			}
			
			EventSystem.GlobalStopListening(EEventType.BUILD_END, SaveBuilding);
		}	
			
		/// <summary>
		/// If the file cannot be created with an IOException, Save returns without writing. Before
		/// the grid is read, the building's Width is set to 12, so the snapshot reflects that
		/// width. Serialization relies on BuildingMessage being [Serializable].
		/// </summary>
		public void Save()
		{		
			if(stream == null)
			{
				try
				{
					stream = new FileStream(Application.persistentDataPath + "/SavedTower", FileMode.Create);
				}
				catch(IOException)
				{
					return;
				}
			}
						
			BuildingMessage buildingMessage;
						
			GridBuilding building = GetComponent<GridBuilding>();
			building.Width = 12;
			buildingMessage = new BuildingMessage(building.GetTypeIdGrid(), building.GetCoreDisguise());
			
			BinaryFormatter formatter = new BinaryFormatter();	
			formatter.Serialize(stream, buildingMessage);
			stream.Close();
			stream = null;
		}
	}
}
