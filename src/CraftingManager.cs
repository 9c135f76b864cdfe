/*
 * Runs the crafting screen. Start resets the static flags, starts a once-per-second timer,
 * requests game data, shows Stone in the detail panel and may schedule a tutorial step.
 * GetGameData either asks GameDataManager for remote data when it is not synced, or refreshes the
 * detail panel and rebuilds the item, resource and slot grids. The first build is staggered
 * through a coroutine. SetMainItemView fills the detail panel for one item and enables the craft
 * button only when every requirement is owned and a crafting slot is open. CraftCurrentItem passes
 * GetGameData as the craft callback, so the screen rebuilds after each request.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using NNetworkAccount;

public class CraftingManager : MonoBehaviour {
	public UIGrid placeableItemGrid;
	public UIGrid craftingResourceGrid;
	public UIGrid craftingSlotGrid;
	
	public string placeableItemPrefab = "Prefabs/Crafting/PlaceableItemPrefab";
	public string craftingResourcePrefab = "Prefabs/Crafting/CraftingResourceItemPrefab";
	public string craftingSlotPrefab = "Prefabs/Crafting/CraftingSlotPrefab";
	
	public GameObject mainItemView;
	public UILabel mainItemInvQty;
	public UILabel mainItemName;
	public UILabel mainItemBuildTime;
	public UILabel mainItemCraftingBtnLabel;
	public UISprite mainItemSprite;
	public GameObject mainItemCraftButton;
	public List<GameObject> mainItemResourcesReq;
	public UILabel currenceyLabel;
	public UILabel recipeMakesLabel;
	
	public List<GameObject> hideDuringStats;
	public ConfirmationController confirmController;
	
	//Stats Controller
	public StatsManager statsController;
	
	//Data
	private PlaceableItems currentSelection;
	private List<CraftingSlotModel> craftingSlots;
	/// <summary>
	/// Static, so it outlives this instance; Start resets it to false.
	/// </summary>
	public static bool alreadyInit = false;
	/// <summary>
	/// Remembers the tab last passed to PopulatePlaceableItems so refreshes rebuild the same tab;
	/// when it is null or empty, "building" is used.
	/// </summary>
	private string lastCategory = string.Empty;
    private AgoraGames.Hydra.Models.BroadcastChannel gameDataChannel;
	
	/// <summary>
	/// Highlight of the previous selection, hidden when a different highlight is chosen.
	/// </summary>
	private GameObject prevHighlight = null;
	/// <summary>
	/// Blocks repeat CraftCurrentItem calls until the synced branch of GetGameData clears it.
	/// </summary>
	private bool isProcessingCraftRequest = false;
	
	/// <summary>
	/// Counted by MoreSeconds and reported to analytics by BackToMenu.
	/// </summary>
	private int secondsSpent = 0;
	
	public static bool justCrafted = false;
	public static bool otherPopupShowing = false;
	
	/// <summary>
	/// The first synced GetGameData builds the grids through SlowLoadPrefab; later calls rebuild
	/// them at once.
	/// </summary>
	private bool hasDoneFirstLoad = false;
	
	// Use this for initialization
	void Start () {
		lastCategory= "building";
		secondsSpent=0;
		alreadyInit = false;
		otherPopupShowing = false;
		// Starts the self-rescheduling counter that BackToMenu cancels.
		Invoke("MoreSeconds", 1.0f);
		
		// If data is already synced, this also builds the grids; otherwise it only requests remote
		// data.
		GetGameData();
		
		// Stone is shown first, replacing whatever the synced branch of GetGameData displayed.
		SetMainItemView(PlaceableItems.Stone, null);

		NSceneLoader.SceneLoader.Instance.AnimateOut(0.0f);
		
		// Runs while the craft tutorial is not marked done, or in debug mode. A recorded finished
		// step marks it done outside debug mode; otherwise step 18 is shown after 1.3 s.
		if(PlayerPrefs.GetInt ("TutorialCraftStepDone", 0) != 1 || TutorialManager.Instance.craftDebugMode) {
			if(PlayerPrefs.GetInt ("TutorialCraftStepFinished", 0) > 0 && TutorialManager.Instance.craftDebugMode == false) {
				PlayerPrefs.SetInt ("TutorialCraftStepDone", 1);
			}
			else {
				Invoke("DelayTut", 1.3f);
			}
		} 
		
	}
	void DelayTut() {
		TutorialManager.Instance.ShowTutorial(18, "craft");
	}
	
	/// <summary>
	/// Reschedules itself, so secondsSpent counts whole seconds on the screen until CancelInvoke
	/// stops it.
	/// </summary>
	void MoreSeconds() {
		secondsSpent+=1;
		Invoke ("MoreSeconds", 1.0f);
	}
	
	// Button action to return to menu
	public void BackToMenu() {
		
		if(TutorialManager.Instance.tutorialSoCantPressAnything == true) {
			return;
		}
		
		MenuManager.otherMenuOpen = false;
		CancelInvoke ("MoreSeconds");
		
		// For example, 42 seconds on the screen is logged as Seconds_Spent "42" before the Build
		// scene loads.
		Dictionary<string, string> eventParams = new Dictionary<string, string>();
		
		eventParams.Add("Seconds_Spent", secondsSpent.ToString());
		FlurryAnalytics.Instance().LogEvent("Crafting_Time", eventParams);
		
		NSceneLoader.SceneLoader.Instance.LoadScene ("Build");
	}
	
	/// <summary>
	/// The old highlight is turned off only when a new, different, non-null highlight arrives.
	/// Passing null, as GetGameData does, leaves the old highlight active and still stored.
	/// </summary>
	public void SetMainItemView(PlaceableItems i, GameObject highlight=null) {
		if(this.prevHighlight!=null){
			if(this.prevHighlight.activeInHierarchy && highlight!=null && highlight != this.prevHighlight){
				this.prevHighlight.SetActive(false);
			}
		}
		
		if(highlight!=null) {
			this.prevHighlight = highlight;
		}
		
		
		mainItemView.SetActive(true);

		mainItemCraftButton.GetComponentInChildren<UILabel>().text = "Craft!";
		
		currentSelection = i;
		// The indexer throws on a missing key; the null check covers only a null value.
		// GetGameData wraps its call in an empty catch.
		ItemModel model = GameDataManager.Instance().placeableItemsDictionary[i];
		if(model != null) {
			
			mainItemName.text = DetermineName(model);
			mainItemSprite.spriteName = model.itemName;
			mainItemInvQty.text = NetworkAccount.Instance.GetCurrentQtyOfPlaceableItem(i).ToString();
			// craftingDuration is in minutes. For example, 90 gives 1 h 30 min, shown as
			// "01:30.00" (hours:minutes.seconds).
			System.TimeSpan t = System.TimeSpan.FromMinutes(model.craftingDuration);
			mainItemBuildTime.text = string.Format("{0:D2}:{1:D2}.{2:D2}",
				t.Hours, 
				t.Minutes, 
				t.Seconds);
			recipeMakesLabel.text = model.craftingQuantity.ToString();
			
			int reqIndex=0;
			bool canCraft = true;
			// Requirements fill the resource slots in dictionary order, so mainItemResourcesReq
			// needs at least as many entries as the item has requirements.
			foreach(CraftingResources crKey in model.craftingRequirements.Keys) {
				GameObject mainResource = mainItemResourcesReq[reqIndex];
				mainResource.SetActive(true);
				mainResource.GetComponentInChildren<UILabel>().text = model.craftingRequirements[crKey].ToString();
				mainResource.GetComponent<UISprite>().spriteName = GameDataManager.Instance().craftingResourcesDictionary[crKey].imageSpriteName;
				mainResource.GetComponent<ResourceClick>().label.alpha = 0.0f;
				
				// The value is parsed through its string form. Needing more than the owned
				// quantity dims the icon to half alpha and clears canCraft.
				int reqNumber = int.Parse(model.craftingRequirements[crKey].ToString());
				if(reqNumber > NetworkAccount.Instance.GetCurrentQtyOfCraftingResource(crKey)) {
					mainResource.GetComponent<UISprite>().alpha = 0.5f;
					canCraft = false;
				} else {
					mainResource.GetComponent<UISprite>().alpha = 1.0f;
				}
				
				reqIndex+=1;
			}
			// Hides leftover slots so a previous item's extra requirements do not stay visible.
			for(int clearI=reqIndex; clearI<mainItemResourcesReq.Count; clearI++) {
				mainItemResourcesReq[clearI].SetActive(false);
				reqIndex+=1;
			}
			
			
			// The button is disabled, with its collider off and half alpha, when any resource is
			// short or no crafting slot is open.
			if(canCraft == false || NetworkAccount.Instance.CheckForOpenCraftingSlots() <= 0) {
				mainItemCraftButton.collider.enabled = false;
				mainItemCraftButton.GetComponent<UISprite>().alpha = 0.5f;
			} else {
				mainItemCraftButton.collider.enabled = true;
				mainItemCraftButton.GetComponent<UISprite>().alpha = 1.0f;
			}
			
			// canCraft stays fixed, but slot availability is checked again at the end of the frame
			// and the same rule is reapplied.
			StartCoroutine(DisableCraftCheck(canCraft));
		}
	}
	
	private IEnumerator DisableCraftCheck(bool canCraft) {
		yield return new WaitForEndOfFrame();
		if(canCraft == false || NetworkAccount.Instance.CheckForOpenCraftingSlots() <= 0) {
				mainItemCraftButton.collider.enabled = false;
				mainItemCraftButton.GetComponent<UISprite>().alpha = 0.5f;
			} else {
				mainItemCraftButton.collider.enabled = true;
				mainItemCraftButton.GetComponent<UISprite>().alpha = 1.0f;
			}
	}
	
	/// <summary>
	/// Four items get spaced display names; all others use itemName, which also serves as the
	/// sprite name.
	/// </summary>
	string DetermineName(ItemModel model) {
		if(currentSelection == PlaceableItems.DragonsFire) {
			return "Dragons Fire";	
		} else if(currentSelection == PlaceableItems.LightningStorm) {
			return "Lightning Storm";	
		} else if(currentSelection == PlaceableItems.NullMagic) {
			return "Null Magic";	
		} else if(currentSelection == PlaceableItems.SlowTime) {
			return "Slow Time";	
		}
		return model.itemName;
	}
	
	/// <summary>
	/// Tutorial steps 2 and 8 finish the tutorial before crafting. During an input lock, the
	/// request is dropped unless TutorialCraftStepDone is 1, 8 or 13.
	/// </summary>
	public void CraftCurrentItem() {
		if (this.isProcessingCraftRequest==false){
			if(PlayerPrefs.GetInt ("TutorialCraftStepFinished", 0) == 2) {
				TutorialManager.Instance.Done(0);
			} else if (PlayerPrefs.GetInt ("TutorialCraftStepFinished", 0) == 8) {
				TutorialManager.Instance.Done(0);
			} else if(PlayerPrefs.GetInt ("TutorialCraftStepFinished", 0) == 13) {
				Debug.Log("TutorialSupport");
			} else if(TutorialManager.Instance.tutorialSoCantPressAnything == true) {
				if(PlayerPrefs.GetInt ("TutorialCraftStepDone", 0) != 1 && PlayerPrefs.GetInt ("TutorialCraftStepDone", 0) != 8 && PlayerPrefs.GetInt ("TutorialCraftStepDone", 0) != 13) {
					return;
				}
			}
			
			// For example, "Crafting_Stone_CraftingStarted". The "-Tutorial" suffix is added when
			// the TutorialCraftStepDone key was never written.
			string flurryStr = "Crafting_" + currentSelection.ToString() + "_CraftingStarted";
			
			if(PlayerPrefs.HasKey("TutorialCraftStepDone")) {			
				FlurryAnalytics.Instance().LogEvent(flurryStr);
			} else {
				FlurryAnalytics.Instance().LogEvent(flurryStr + "-Tutorial");
			}
			
			// justCrafted stays true for one second until ResetCraft clears it.
			justCrafted = true;
			isProcessingCraftRequest = true;
			mainItemCraftButton.GetComponentInChildren<UILabel>().text = LocalizationController.Instance().LocalizedString("LOC_KEY_Crafting_Processing");
			Invoke ("ResetCraft", 1.0f);
			// GetGameData runs as the completion callback; it clears isProcessingCraftRequest and
			// refreshes the view and grids.
			NetworkAccount.Instance.CraftItem(currentSelection, GetGameData);
			
		
		}
	}
	
	void ResetCraft() {
		justCrafted = false;
	}
	
	void CraftItemComplete() {
	}
	
	public void StatsButtonPressed() {
		// While input is locked, stats open only at tutorial step 7, which also completes that
		// step.
		if(TutorialManager.Instance.tutorialSoCantPressAnything == true && PlayerPrefs.GetInt ("TutorialCraftStepFinished", 0) != 7) {
			return;
		}
		if(PlayerPrefs.GetInt ("TutorialCraftStepFinished", 0) == 7) {
			TutorialManager.Instance.Done(0);
		}
		
		// StatsClosed shows these objects again.
		foreach(GameObject g in hideDuringStats) {
			g.SetActive(false);	
		}
		
		statsController.Init(currentSelection, this);
	}
	
	public void StatsClosed() {
		// Closing stats at step 7 moves the tutorial on to step 26.
		if(PlayerPrefs.GetInt ("TutorialCraftStepFinished", 0) == 7) {
			TutorialManager.Instance.ShowTutorial(26, "craft");
		}
		
		foreach(GameObject g in hideDuringStats) {
			g.SetActive(true);	
		}
	}
	
	public void OpenIAPStore() {
		if(TutorialManager.Instance.tutorialSoCantPressAnything == true) {
			return;
		}
		// Stops Escape in Update from leaving the screen. Within this class, only Start sets it
		// back to false.
		otherPopupShowing =  true;
		
		FFIAPManager.Instance.ShowStore();
	}
	
	public void GetGameData() {
		
		// A null GameDataManager falls through to the refresh branch.
		if (GameDataManager.Instance()!=null && GameDataManager.Instance().isSynced==false) {
			GameDataManager.Instance().GetRemoteGamePlayData();
		} else {
			this.isProcessingCraftRequest = false;
			
			// Any exception from the label or from SetMainItemView is swallowed, so the grids
			// still rebuild.
			try{
				mainItemCraftButton.GetComponentInChildren<UILabel>().text = "Craft";
				SetMainItemView(currentSelection);
			} catch {
				
			}
			
			if(hasDoneFirstLoad == false) {
				StartCoroutine("SlowLoadPrefab");
				hasDoneFirstLoad = true;
			} else {
				if(lastCategory == null || lastCategory.Length == 0) {
					PopulatePlaceableItems("building");
				} else {
					PopulatePlaceableItems(lastCategory);
				}
				PopulateCraftingResources();
				PopulateCraftingSlots();
				currenceyLabel.text = (NetworkAccount.Instance.GetCurrenceyBalance()).ToString();
			}
		}
		
		
	}
	
	/// <summary>
	/// The 0.2 s waits spread the three grid builds across frames. The currency label is not set
	/// here; Update refreshes it within about five seconds.
	/// </summary>
	private IEnumerator SlowLoadPrefab() {
		yield return new WaitForSeconds(0.2f);
		if(lastCategory == null || lastCategory.Length == 0) {
			PopulatePlaceableItems("building");
		} else {
			PopulatePlaceableItems(lastCategory);
		}
		yield return new WaitForSeconds(0.2f);
		PopulateCraftingResources();
		yield return new WaitForSeconds(0.2f);
		PopulateCraftingSlots();
	}
	
	private void PopulateCraftingSlots() {	
		// Local notifications are cleared before every rebuild of the slots.
		if (BBLocalNotification.Instance!=null){
			BBLocalNotification.Instance.ClearAllLocalNotifications();
		}
		
		// Destroy takes effect at the end of the frame, so old children still exist while the new
		// ones are added; the reposition step runs afterwards.
		if(craftingSlotGrid.transform.childCount > 0) {
			foreach(Transform child in craftingSlotGrid.transform) {
				GameObject.Destroy(child.gameObject);
			}
		}
		
		if (NetworkAccount.Instance==null){
			return;
		}
		
		craftingSlots = NetworkAccount.Instance.GetCurrentCraftingSlots();
		
		foreach(CraftingSlotModel clo in craftingSlots) {
			GameObject go = null;
			// Low-memory devices load the prefab path with a "LowMem" suffix.
			if(GameDataManager.Instance().isLowMemoryDevice == true) {
				go = NGUITools.AddChild(craftingSlotGrid.gameObject, Resources.Load<GameObject>(craftingSlotPrefab + "LowMem"));
			} else {
				go = NGUITools.AddChild(craftingSlotGrid.gameObject, Resources.Load<GameObject>(craftingSlotPrefab));
			}
			
			CraftingSlotController co = go.GetComponent<CraftingSlotController>();
			
			co.SetItem(clo, this);
		}
		
		// One extra slot is appended after the real slots and set up as a lock.
		GameObject lock_go = null;
		if(GameDataManager.Instance().isLowMemoryDevice == true) {
			lock_go = NGUITools.AddChild(craftingSlotGrid.gameObject, Resources.Load<GameObject>(craftingSlotPrefab + "LowMem"));
		} else {
			lock_go = NGUITools.AddChild(craftingSlotGrid.gameObject, Resources.Load<GameObject>(craftingSlotPrefab));
		}
		CraftingSlotController lock_co = lock_go.GetComponent<CraftingSlotController>();
		
		lock_co.SetAsLock(this);
		
		craftingSlotGrid.gameObject.SetActive(true);
		craftingSlotGrid.repositionNow = true;
		// The grid's parent carries the scroll view, which is reset to its start position.
		craftingSlotGrid.transform.parent.gameObject.GetComponent<UIScrollView>().ResetPosition();
	}
	
	private void PopulateCraftingResources() {
		// Clean up existing objects if we're refreshing
		if(craftingResourceGrid.transform.childCount > 0) {
			foreach(Transform child in craftingResourceGrid.transform) {
				GameObject.Destroy(child.gameObject);
			}
		}
		
		if(GameDataManager.Instance() != null) {
			foreach(CraftingResources cr in GameDataManager.Instance().craftingResourcesDictionary.Keys) {
				// Resources whose enum name contains "Crystals" are left out of this grid.
				if(cr.ToString().Contains("Crystals") == false) {
					GameObject go = NGUITools.AddChild(craftingResourceGrid.gameObject, Resources.Load<GameObject>(craftingResourcePrefab));
					CraftingResourceController co = go.GetComponent<CraftingResourceController>();
					co.SetItem(cr, GameDataManager.Instance().craftingResourcesDictionary[cr]);
					// Naming each child after its sort string gives a name-sorted grid its order.
					go.name = GameDataManager.Instance().craftingResourcesDictionary[cr].sort;
				}
			}
		}
		
		craftingResourceGrid.gameObject.SetActive(true);
		craftingResourceGrid.repositionNow = true;
		craftingResourceGrid.transform.parent.GetComponent<UIScrollView>().ResetPosition();
	}
		
	public void PopulatePlaceableItems(string cat){
		lastCategory = cat;
		if(placeableItemGrid.transform.childCount > 0) {
			foreach(Transform child in placeableItemGrid.transform) {
				GameObject.Destroy(child.gameObject);
			}
		}
		
		// Alternates with each added item, starting false; skipped items do not flip it.
		bool evenItem = false;
		if(GameDataManager.Instance() != null) {
			
			foreach(PlaceableItems pi in GameDataManager.Instance().placeableItemsDictionary.Keys) {
				if(GameDataManager.Instance().placeableItemsDictionary[pi].isCraftable == false || GameDataManager.Instance().placeableItemsDictionary[pi].category != cat) {
					continue;
				}
				GameObject go = NGUITools.AddChild(placeableItemGrid.gameObject, Resources.Load<GameObject>(placeableItemPrefab));
				PlaceableItemController co = go.GetComponent<PlaceableItemController>();
				co.SetToItem(GameDataManager.Instance().placeableItemsDictionary[pi], pi, evenItem, this);
				// Each child is named after the health label text that SetToItem filled in.
				go.name = co.healthLabel.text;
				if(evenItem == false ) { 
					evenItem = true;
				}else {
					evenItem = false;
				}
			}
		}
		
		placeableItemGrid.gameObject.SetActive(true);
		placeableItemGrid.repositionNow = true;
	}
	
	/// <summary>
	/// Accumulates frame time; once it passes 5 s, the currency label is refreshed and the timer
	/// restarts.
	/// </summary>
	float dTime = 0.0f;
	void Update() {
		if(dTime > 5.0f) {
			dTime = 0.0f;
			currenceyLabel.text = (NetworkAccount.Instance.GetCurrenceyBalance()).ToString();	
		} else {
			dTime += Time.deltaTime;
		}

		// Escape is ignored during a tutorial lock. It closes stats if they are showing, and
		// otherwise leaves the screen unless another popup is flagged.
		if(Input.GetKeyDown(KeyCode.Escape)) {
			if(TutorialManager.Instance.tutorialSoCantPressAnything == true) {
				return;
			}
			if(statsController.gameObject.activeInHierarchy == true) {
				StatsClosed();
				return;
			} else {
				if(otherPopupShowing == false) {
					BackToMenu();
				}
			}
		}
		
	}
}
