/*
 * Static defaults that GarlarelInAppLib copies onto its instance when Init runs; each name in
 * availableManagers must match a component type that loadManagers can add.
 */
using UnityEngine;
using System.Collections.Generic;


namespace TelraNex.Config{
	public class GarlarelConfig{
		
		public static string externalDataUrl = string.Empty;
		
		public static List<string> availableManagers  = new List<string>{"TestManager","UnibillManager"};
		
		public static List<string> externalDataImportKeys = new List<string>();
		
		public static Dictionary<string, GeneralInventoryCategory> ProductCategoryMap = new Dictionary<string, GeneralInventoryCategory>();
		
		//Also used for filtering valid product keys.
		public static string ProductFilterString = "com.bluboxgames.";
	}
	
}
