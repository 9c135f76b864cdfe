/*
 * Sets up the tower-building scene. Start creates the tower from its prefab under this object and
 * runs LoadBuildScreen, which connects the tower's components to the scene's UI, camera and input
 * and loads save slot 0. Timers then show tutorials and either a news window or a daily reward
 * popup. Other code reaches the scene through the static Instance, set in Awake, and the tower
 * through GridBuilding.PlayerBuilding. Once the Facebook SDK has initialized, a logged-in user's
 * profile is requested. Progress flags are read from and written to PlayerPrefs, and both the back
 * button and Escape save the tower and toggle the menu.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using NGridBuilding;
using NBuildingLoader;
using NBlockCreator;
using NGridBlocks;
using NGridBuildingVisualization;
using NBuildingMode;
using NBuildingEditorInputHandler;
using NDiscreteUICameraZoomer;
using NBuildScreenUI;
using NEventSystem;
using NBuildingSaver;
using NUtilities;
using NNetworkAccount;
using NSceneLoader;
using Facebook;

namespace NBuildScreen
{
    public class BuildScreen : MonoBehaviour
    {
        /// <summary>
        /// Set in Awake to the most recently awakened BuildScreen and null before that.
        /// </summary>
        private static BuildScreen instance;
        public BBWebViewController webController;

        [SerializeField]
        private GameObject towerPrefab;
        [SerializeField]
        private BuildScreenUI buildScreenUI;
        [SerializeField]
        private UISprite cameraDragScreen;
        [SerializeField]
        private Transform buildCamera;

        private GameObject tower;
        /// <summary>
        /// Set after the first failed profile request and never cleared, so each BuildScreen
        /// retries that request at most once.
        /// </summary>
        private bool profileRequestRetried;

        /// <summary>
        /// Set to Util.UnixTime when LoadBuildScreen begins.
        /// </summary>
        private int startTime;
        private int endTime;
        public MenuManager mManager;
        public GameObject dailyPrefab;
        public GameObject newsWindow;

        public static BuildScreen Instance
        {
            get
            {
                return instance;
            }
        }
	
	    public int StartTime
	    {
            get
            {
                return startTime;
            }
            set
            {
                startTime = value;
            }
	    }
	
	    public int EndTime
	    {
		    get
		    {
			    return endTime;
		    }
		    set
		    {
			    endTime = value;
		    }
	    }

        /// <summary>
        /// Unloads assets that nothing references any more. It then allocates 1024 byte arrays of
        /// 1024 bytes each (1 MiB in all), drops the only reference to them and forces a full
        /// garbage collection, which collects those arrays along with any other garbage.
        /// </summary>
        private void MemoryClear()
        {
            Resources.UnloadUnusedAssets();
            object[] temp = new object[1024];
            for (int i = 0; i < 1024; i++)
            {
                temp[i] = new Byte[1024];
            }
            temp = null;
            GC.Collect();
        }

        private void Awake()
        {
            instance = this;
        }

        private void Start()
        {
            // Application.targetFrameRate is global, so this 30 fps cap outlasts this scene.
            Application.targetFrameRate = 30;

            // FB.Init is skipped when the SDK is already initialized, so OnInitComplete and the
            // profile request only follow from the BuildScreen that initializes it.
            if(!FB.IsInitialized)
            {
                FB.Init(this.OnInitComplete, this.OnHideUnity);
            }
            
            MemoryClear();
            MusicManager.Instance.playMusic(MusicManager.Themes.MAIN_THEME, true, 0);
            FlurryAnalytics.Instance().SetUserId(AgoraGames.Hydra.Client.Instance.MyAccount.Identity.UserName);
            NetworkAccount.Instance.ChangeRank(PlayerPrefs.GetInt("PlayerExperience", 0), null);
            NetworkAccount.Instance.ChangeTitle(PlayerPrefs.GetString("PlayerTitle", "Recruit"), null);
            if(LevelManager.levelUpThisGame)
            {
                LevelManager.levelUpThisGame = false;
            }
            MusicManager.Instance.playMusic(MusicManager.Themes.MAIN_THEME, true, 0);

            Input.multiTouchEnabled = true;

            // With no prefab assigned, no tower exists and LoadBuildScreen is not started, since
            // it dereferences tower throughout.
            if(towerPrefab)
            {
                tower = (GameObject) Instantiate(towerPrefab);
                tower.transform.parent = this.gameObject.transform;
                tower.name = "Tower";
                tower.transform.localPosition = Vector3.zero;
                // The coroutine is started by name, so renaming LoadBuildScreen breaks this call
                // silently. The coroutine never yields before its end, so its whole body runs
                // inside this call, before the tutorial and news checks below.
                StartCoroutine("LoadBuildScreen");
            }

            SceneLoader.Instance.AnimateOut();

            // The build tutorial shows when it was never completed or when tutorial debug mode is
            // on. Its step flag is reset to 0 before DelayTut runs 1.3 s later.
            if(PlayerPrefs.GetInt("TutorialBuildDone") != 1 || TutorialManager.Instance.debugMode)
            {
                PlayerPrefs.SetInt("TutorialBuildStepFinished", 0);
                Invoke("DelayTut", 1.30f);
            }

            // The craft tutorial is scheduled only when the build tutorial and the play step are
            // done but the craft-load step is not.
            if (PlayerPrefs.GetInt("TutorialCraftLoadStepDone") != 1 && PlayerPrefs.GetInt("TutorialPlayStepDone") == 1 && PlayerPrefs.GetInt("TutorialBuildDone") == 1)
            {
                Invoke("DelayTut2", 1.30f);
            }

            Invoke("CompletedDataLoad",1.00f);

            // News, and with it the daily reward check, runs only after both the build tutorial
            // and the craft step are done.
            if(PlayerPrefs.GetInt("TutorialBuildDone") == 1 && PlayerPrefs.GetInt("TutorialCraftStepDone") == 1)
            {
                StartCoroutine(LoadNews());
            }
        }

        /// <summary>
        /// Both tutorial helpers are called through Invoke by name, so their names must not change.
        /// </summary>
        private void DelayTut()
        {
            TutorialManager.Instance.ShowTutorial(1, "build");
        }

        private void DelayTut2()
        {
            TutorialManager.Instance.ShowTutorial(37, "craft");
        }

        /// <summary>
        /// Shows the daily reward popup under the build UI when CanSpinAgain allows it. With no
        /// stored LastSpunTime, the fallback string parses to a time near DateTime.MinValue, so the
        /// check passes whenever the device is online.
        /// </summary>
        public void CheckForSpin()
        {
            DateTime currentTime = NetworkAccount.Instance.GetServerTime();
            DateTime lastSpunTime = DateTime.Parse(PlayerPrefs.GetString("LastSpunTime", "01/01/0001 01:01:01"));

            if(CanSpinAgain(lastSpunTime, currentTime) && buildScreenUI != null)
            {
                GameObject daily = (GameObject) Instantiate(dailyPrefab);
                daily.transform.parent = buildScreenUI.transform;
                daily.SetActive(true);
                daily.transform.localScale = Vector3.one;
                daily.transform.localPosition = Vector3.zero;

                daily.GetComponent<DailyRewardController>().Init();
            }
        }

        /// <summary>
        /// Returns false while offline and otherwise true once 16 or more hours separate the two
        /// times. A spin 10 hours ago gives 10 and false; one 20 hours ago gives 20 and true.
        /// </summary>
        private bool CanSpinAgain(DateTime lastSpunTime, DateTime currentTime)
        {
            if(Application.internetReachability == NetworkReachability.NotReachable)
            {
                return false;
            }
            double totalHours = (currentTime - lastSpunTime).TotalHours;

            Debug.Log(totalHours + " hours since last Spin.");

            if(totalHours >= 16)
            {
                return true;
            }
            return false;
        }

        private void CompletedDataLoad()
        {
            if (PlayerPrefs.GetInt("TutorialBuildDone") == 1 && PlayerPrefs.GetInt("TutorialCraftLoadStepDone") == 1 )
            {
            }
        }

        /// <summary>
        /// Waits half a second, then polls every 2 seconds until the server message text is
        /// non-empty.
        /// </summary>
        private IEnumerator LoadNews()
        {
            yield return new WaitForSeconds(0.5f);
            while (string.IsNullOrEmpty(GameDataManager.Instance().serverMsg))
            {
                yield return new WaitForSeconds(2);
            }

            int newsCount = PlayerPrefs.GetInt("NewsCount", 0);
            int currentCount = GameDataManager.Instance().serverMsgCount;

            // A server count above the stored one means new news: the count is saved, the window
            // opens and the reward check is skipped. With 3 stored and 5 from the server, 5 is
            // saved and news shows; 5 again on a later visit schedules CheckForSpin instead.
            if (currentCount > newsCount)
            {
                PlayerPrefs.SetInt("NewsCount", currentCount);
                PlayerPrefs.Save();
                newsWindow.SetActive(true);
            }
            else
            {
                Invoke("CheckForSpin", 1f);
            }

            // A count of -1 opens the window regardless. With the stored count at its default of
            // 0, the else branch has already scheduled CheckForSpin as well.
            if (currentCount == -1)
            {
                newsWindow.SetActive(true);
            }
        }

        private void Done()
        {

        }

        /// <summary>
        /// PlayerBuilding is set first because the loader at the end of this method is fetched
        /// through it.
        /// </summary>
        private IEnumerator LoadBuildScreen()
        {
            NGridBuilding.GridBuilding.PlayerBuilding = tower.GetComponent<GridBuilding>();
            EventSystem.GlobalFire(this.gameObject, new BuildStartMessage());
            StartTime = Util.UnixTime;

            GridBuildingVisualization vis = tower.GetComponent<GridBuildingVisualization>();

            if(vis)
            {
                float width = vis.BlockWidth;
                float height = vis.BlockHeight;
                
                // Scales the tower so that each block spans 64 units. Blocks 32 wide and 16 high
                // give a scale of (2, 4, 1).
                float xScale = 64f / width;
                float yScale = 64f / height;

                tower.transform.localScale = new Vector3(xScale, yScale, 1);
            }

            BuildingMode mode = tower.GetComponent<BuildingMode>();
            if(mode)
            {
                mode.SwitchToEdit();
            }

            if(buildScreenUI)
            {
                buildScreenUI.Tower = tower;
            }

            if(cameraDragScreen)
            {
                BuildingEditorInputHandler inputHandler = tower.GetComponent<BuildingEditorInputHandler>();
                if(inputHandler)
                {
                    inputHandler.CameraDragScreen = cameraDragScreen;
                }
            }

            if(buildCamera)
            {
                DiscreteUICameraZoomer zoomer = tower.GetComponent<DiscreteUICameraZoomer>();
                if(zoomer)
                {
                    zoomer.TargetCamera = buildCamera;
                }
            }

            // Sets the tower's local z to -0.1 and keeps its x and y.
            Vector3 playerPos = tower.transform.localPosition;
            playerPos.z = -.1f;
            tower.transform.localPosition = playerPos;

            EventSystem.GlobalFire(this.gameObject, EEventType.FREEZE_BLOCKS);

            BuildingLoader loader = NGridBuilding.GridBuilding.PlayerBuilding.GetComponent<BuildingLoader>();
            // The build screen edits slot 0, the same slot BackButton saves to the network
            // account.
            loader.TowerSaveSlot = 0;

            // First-run branch: slot 0 holds at most one character, the tutorial tower was never
            // loaded and the build tutorial is unfinished. TutorialTowerLoad is set before loading
            // so that this branch is taken only once. The load passes true as its last argument
            // here and false otherwise.
            if(PlayerPrefs.GetString("TowerSaveSlot0").Length <= 1 && PlayerPrefs.GetInt("TutorialTowerLoad") != 1 && PlayerPrefs.GetInt("TutorialBuildDone") != 1)
            {
                PlayerPrefs.SetInt("TutorialTowerLoad", 1);
                loader.Load(NGridBuilding.GridBuilding.PlayerBuilding, false, true);
            }
            else
            {
                loader.Load(NGridBuilding.GridBuilding.PlayerBuilding, false,false);
            }

            yield break;
        }

        /// <summary>
        /// Destroys each occupied cell of the tower grid through its BlockCreator, then saves the
        /// emptied building when a BuildingSaver is present. Cells for which GetBlock returns null
        /// are skipped.
        /// </summary>
        public void EraseTower()
        {
            if(tower)
            {
                BlockCreator creator = tower.GetComponent<BlockCreator>();
                GridBuilding building = tower.GetComponent<GridBuilding>();

                for(int x = 0; x < building.Dimensions.X; ++x)
                {
                    for(int y = 0; y < building.Dimensions.Y; ++y)
                    {
                        GridBlock block = building.GetBlock(x, y);
                        if(block != null)
                        {
                            creator.DestroyBlock(x, y);
                        }
                    }
                }

                BuildingSaver saver = tower.GetComponent<BuildingSaver>();
                if(saver != null)
                {
                    saver.Save();
                }
            }
        }

        /// <summary>
        /// Called by FB.Init; it requests the profile only when a user is already logged in.
        /// </summary>
        private void OnInitComplete()
        {
            Debug.Log("FB.Init completed: Is user logged in? " + FB.IsLoggedIn);

            if (FB.IsLoggedIn)
            {
                this.OnLoggedIn();
            }
        }

        private void OnLoggedIn()
        {
            // Requests the user's id and first name, up to 500 friends with their first name, id
            // and installed flag, and pending app requests; APICallback receives the result.
            FB.API("/me?fields=id,first_name,friends.limit(500).fields(first_name,id,installed),apprequests", HttpMethod.GET, APICallback);  
        }

        /// <summary>
        /// Stops game time while the SDK reports the game hidden and restores normal speed when it
        /// is shown again.
        /// </summary>
        void OnHideUnity(bool isGameShown)
        {
            if (!isGameShown)
            {
                Time.timeScale = 0;
            }
            else
            {
                Time.timeScale = 1;
            }
        }

        /// <summary>
        /// On error the same request is sent again once; a further error is only logged.
        /// </summary>
        private void APICallback(FBResult result)
        {
            if (result.Error != null)
            {
                Debug.LogError(result.Text);
                if (!profileRequestRetried)
                {
                    profileRequestRetried = true;
                    FB.API("/me?fields=id,first_name,friends.limit(500).fields(first_name,id,installed),apprequests", HttpMethod.GET, APICallback);
                }
                return;
            }
        }

        /// <summary>
        /// While a tutorial blocks input, going back is refused until the craft-load step is
        /// finished. Otherwise it saves slot 0 to the network account, shows the menu and, after
        /// the craft-load step, marks tutorial 0 done.
        /// </summary>
        public void BackButton()
        {
            if ((TutorialManager.Instance.tutorialSoCantPressAnything && PlayerPrefs.GetInt("TutorialCraftLoadStepFinished") != 1))
            {
                return;
            }
            NetworkAccount.Instance.SaveTower(NGridBuilding.GridBuilding.PlayerBuilding, 0, null);
            mManager.gameObject.SetActive(true);
            mManager.Show();
            if (PlayerPrefs.GetInt("TutorialCraftLoadStepFinished") == 1)
            {
                TutorialManager.Instance.Done(0);
            }
        }

        public void OpenNewsPage()
        {
            Application.OpenURL("http://www.youtube.com/fortressfury");
        }

        /// <summary>
        /// Escape, which Unity also reports for the Android back key, toggles the menu. It hides a
        /// visible menu, or calls BackButton, which saves the tower and shows the menu, when the
        /// menu is hidden. Nothing happens while the tutorial blocks input or another menu is open.
        /// </summary>
        void Update()
        {
            if (Input.GetKeyDown(KeyCode.Escape))
            {
                if (TutorialManager.Instance.tutorialSoCantPressAnything)
                {
                    return;
                }

                if (mManager.gameObject.activeInHierarchy && !MenuManager.otherMenuOpen)
                {
                    mManager.Hide();
                }

                else if (!mManager.gameObject.activeInHierarchy && !MenuManager.otherMenuOpen)
                {
                    BackButton();
                }
            }
        }
    }

    /// <summary>
    /// Event fired globally by LoadBuildScreen before the tower's layout is loaded.
    /// </summary>
    class BuildStartMessage : EventMessage
    {
        /// <summary>
        /// Sends BUILD_START. The meaning of the second argument is defined in EventMessage.
        /// </summary>
        public BuildStartMessage() : base(EEventType.BUILD_START, false)
        {

        }

        public override string ToString()
        {
            return "Build";
        }

        public override string[] GetDetails()
        {
            return new string[] { "Start" };
        }
    }
}
