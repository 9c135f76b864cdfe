/*
 * Loads the external product data, parses it with LitJsonParser and logs the "bundles" section as
 * JSON; a failed load logs the error. TestMe starts the sequence.
 */
using UnityEngine;
using TelraNex;
using TelraNex.Parsers;

namespace TelraNex.Managers{
	public class TestManager : GarlarelInAppManager{
		private LitJsonParser parser;
		
		private void DataLoadSuccess(string loadData){
			parser = new LitJsonParser(loadData);
			var metadata = parser.GetParseData("bundles");
			Debug.Log(metadata.ToJson());
		}
		
		private void DataLoadFailure(string error){
			Debug.LogError("TestManager:: Failed to load product metadata!");
			Debug.LogError("Error::"+error);
		}
		
		public void TestMe(){
			LoadExternalData("productMetadata", this.DataLoadSuccess, this.DataLoadFailure);
		}
		
		// Use this for initialization
		void Start () {
			
		}
		
		// Update is called once per frame
		void Update () {
		
		}
	}

}
