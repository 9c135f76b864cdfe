/*
 * Yes/no dialog for loading a save slot: the caller assigns SaveSlot before showing it. Yes logs
 * an analytics event and loads that slot if one is set, and either answer hides the dialog.
 */
using UnityEngine;

namespace NBuildScreen
{
    public class LoadConfirmation : MonoBehaviour
    {
        private SaveSlot saveSlot;

	    public SaveSlot SaveSlot
	    {
		    set
		    {
			    saveSlot = value;
		    }
		
		    get
		    {
                return saveSlot;
		    }
	    }

        void Start()
        {
        }

        void Update()
        {
        }

        public void No()
        {
            gameObject.SetActive(false);
        }

        public void Yes()
        {
            if(saveSlot)
            {
                FlurryAnalytics.Instance().LogEvent("Loaded_Tower");
                saveSlot.Load();
            }

            gameObject.SetActive(false);
        }
    }
}
