// Stand-in for the Helpshift support plug-in: HelpshiftSdk. The help desk is not supported here;
// each call is logged.
using System.Collections.Generic;
using UnityEngine;

namespace Helpshift
{
	public class HelpshiftSdk
	{
		static HelpshiftSdk instance;

		public static HelpshiftSdk getInstance()
		{
			if (instance == null)
				instance = new HelpshiftSdk();
			return instance;
		}

		public void install(string apiKey, string domain, string appId, Dictionary<string, string> config)
		{
			Debug.Log("[Helpshift] install " + domain + ": not supported");
		}

		public void setUserIdentifier(string id)
		{
			Debug.Log("[Helpshift] setUserIdentifier " + id);
		}

		public void showFAQs(Dictionary<string, object> config)
		{
			Debug.Log("[Helpshift] showFAQs: not supported");
		}
	}
}
