using UnityEngine;

namespace NLayerSetter
{
	public class LayerSetter : MonoBehaviour {
		[SerializeField]
		private string layerName;
		
		private int layerNumber;
		
	    private void RecurseSetLayer(Transform trans)
	    {
	        trans.gameObject.layer = layerNumber; //Don't forget to add layer to layer manager!
	
	        foreach (Transform child in trans)
	        {
	            RecurseSetLayer(child);
	        }
	    }

		// Use this for initialization
		void Start ()
		{
			// Needs a layer with this name in the project's layer settings.
			layerNumber = LayerMask.NameToLayer(layerName);
		}
		
		// Update is called once per frame
		void Update ()
		{
			int currentLayer = this.gameObject.layer;
			// Only this object's layer is checked, but a mismatch resets the whole hierarchy.
			if(currentLayer != layerNumber) {
		        RecurseSetLayer(this.gameObject.transform);
			}
		}
	}
}
