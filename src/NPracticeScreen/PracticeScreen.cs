/*
 * Sets up the practice scene by pairing the player's tower with a practice tower. Awake registers
 * the practice tower as the enemy building. Start finds or creates the player's tower, registers
 * it, schedules a camera fit one second later and starts LoadPracticeScreen. One frame later that
 * coroutine wires the tower to the camera, drag handler and opponent, fires set-up events and
 * starts SwitchToPracticeMode. That coroutine switches the building mode, starts the match a frame
 * later and may then show a tutorial step. Back and Escape return to the Build scene unless the
 * tutorial blocks input.
 */
using UnityEngine;
using System.Collections;

using NGridBlocks;
using NGridBuilding;
using NEventSystem;
using NUtilities;
using NBuildingMode;
using NOpponentBuilding;
using NTimeline;
using NSceneLoader;
using NDiscreteUICameraZoomer;
using NGridCameraDragger;
using NGridBuildingVisualization;
using NCameraDragHandler;
using NBlockCreator;

namespace NPracticeScreen
{

    public class PracticeScreen : MonoBehaviour
    {
        /// <summary>
        /// Opponent tower; without it the towers are not linked and the building mode is never
        /// switched to practice.
        /// </summary>
        [SerializeField]
        private GameObject practiceTower;

        [SerializeField]
        private Transform targetCamera;

        /// <summary>
        /// Instantiated only when no object named "Tower" exists in the scene.
        /// </summary>
        [SerializeField]
        private GameObject defaultTowerPrefab;
        /// <summary>
        /// Player's tower, found or created in Start and reparented under this object.
        /// </summary>
        private GameObject tower;

        [SerializeField]
        private CameraDragHandler cameraDragHandler;

        //hack tutorial
        public GameObject backButton;

        /// <summary>
        /// Awake runs before Start, so EnemyBuilding is already set when the player's tower is
        /// looked up.
        /// </summary>
        private void Awake()
        {
            if (practiceTower)
            {
                GridBuilding.EnemyBuilding = practiceTower.GetComponent<GridBuilding>();
            }
        }

        void Start()
        {
            Application.targetFrameRate = 60;
            Input.multiTouchEnabled = false;

            tower = GameObject.Find("Tower");
            if (!tower && defaultTowerPrefab != null)
            {
                tower = (GameObject)Instantiate(defaultTowerPrefab);
            }

            GridBuilding.PlayerBuilding = tower.GetComponent<GridBuilding>();

            tower.transform.parent = gameObject.transform;

            // Deactivating and reactivating runs the OnDisable and OnEnable handlers of the
            // tower's components again after the reparenting.
            tower.SetActive(false);
            tower.SetActive(true);

            // Passing true includes inactive descendants, so every object in the tower moves to
            // layer 0.
            foreach (Transform tran in tower.GetComponentsInChildren<Transform>(true))
            {
                tran.gameObject.layer = 0;
            }

            SceneLoader.Instance.AnimateOut(0f);

			FlurryAnalytics.Instance().LogEvent("Started_Practice_Mode");
			//Reposition the camera here
            Invoke("DelayCam", 1f);

            StartCoroutine("LoadPracticeScreen");
        }

        /// <summary>
        /// Checks the UI camera's aspect from the widest band down and sets the target camera's y
        /// and field of view. A 16:9 screen (about 1.78) takes the first branch: y 0, field of view
        /// 53. Only aspects from 1.7 up to 1.7011 get y −100. An aspect of 1.6 takes the ≥1.5
        /// branch, which sets the same values as the final branch.
        /// </summary>
        void DelayCam()
        {
            if (UICamera.mainCamera.aspect >= 1.73)
            {
                targetCamera.localPosition = new Vector3(targetCamera.localPosition.x, 0, targetCamera.localPosition.z);
                targetCamera.GetComponent<Camera>().fieldOfView=53;
            }
            else if (UICamera.mainCamera.aspect >= 1.7011)
            {
                targetCamera.localPosition = new Vector3(targetCamera.localPosition.x, 0, targetCamera.localPosition.z);
                targetCamera.GetComponent<Camera>().fieldOfView=54;
            }
            else if (UICamera.mainCamera.aspect >=  1.7)
            {
                targetCamera.localPosition = new Vector3(targetCamera.localPosition.x, -100, targetCamera.localPosition.z);
                targetCamera.GetComponent<Camera>().fieldOfView=52;
            }
            else if (UICamera.mainCamera.aspect >=1.5f)
            {
                targetCamera.localPosition = new Vector3(targetCamera.localPosition.x, 0f, targetCamera.localPosition.z);
                targetCamera.GetComponent<Camera>().fieldOfView=60;
            }
            else
            {
                targetCamera.localPosition = new Vector3(targetCamera.localPosition.x, 0f, targetCamera.localPosition.z);
                targetCamera.GetComponent<Camera>().fieldOfView=60;
            }
        }

        /// <summary>
        /// The first yield resumes on the next frame, after Start has returned.
        /// </summary>
        private IEnumerator LoadPracticeScreen()
        {
            yield return null;

            if (tower)
            {
                // Scales only x and y, leaving z at 1.
                tower.transform.localScale = new Vector3(1.625f, 1.625f, 1.0f);
                tower.GetComponent<GridBuildingVisualization>().ShowingGridLines = false;

                GridBuilding building = tower.GetComponent<GridBuilding>();

                if (building)
                {
                    // The breakdown message is sent before the width changes.
                    EventSystem.GlobalFire(gameObject, new BlockBreakdownMessage(building));

                    // Adds two columns; the archer block goes at index width − 2, the first new
                    // column. For example, width 8 becomes 10 and the block goes in column 8, row
                    // 0.
                    building.Width += 2;

                    BlockCreator blockCreator = building.GetComponent<BlockCreator>();
                    if (blockCreator)
                    {
                        blockCreator.CreateBlock(building.Width - 2, 0, EBlockType.ARCHER, false);
                    }
                }

                if (cameraDragHandler)
                {
                    // The drag handler is passed on only when the tower has a GridCameraDragger;
                    // otherwise the step is skipped without a log.
                    GridCameraDragger cameraDragger = tower.GetComponent<GridCameraDragger>();
                    if (cameraDragger)
                    {
                        cameraDragger.CameraDrag = cameraDragHandler;
                    }
                }

                if (targetCamera)
                {
                    DiscreteUICameraZoomer cameraZoomer = tower.GetComponent<DiscreteUICameraZoomer>();
                    if (cameraZoomer)
                    {
                        cameraZoomer.TargetCamera = targetCamera;
                    }
                    else
                    {
                        Util.LogError(ELogTag.PRACTICE_SCREEN, "Practice screen needs a tower with a DiscreteUICameraZoomer component");
                    }
                }
                else
                {
                    Util.LogError(ELogTag.PRACTICE_SCREEN, "Practice screen needs a camera reference");
                }

                if (practiceTower)
                {
                    // Links the two towers both ways, each becoming the other's opponent building.
                    OpponentBuilding localOpponentBuilding = tower.GetComponent<OpponentBuilding>();
                    if (localOpponentBuilding)
                    {
                        localOpponentBuilding.Building = practiceTower;
                    }

                    OpponentBuilding remoteOpponentBuilding = practiceTower.GetComponent<OpponentBuilding>();
                    if (remoteOpponentBuilding)
                    {
                        remoteOpponentBuilding.Building = tower;
                    }
                }
                // Fired whether or not a practice tower is set.
                EventSystem.GlobalFire(tower, EEventType.PLAYER_BUILDING_SET);

                StartCoroutine("SwitchToPracticeMode");
            }
            else
            {
                Util.LogError(ELogTag.PRACTICE_SCREEN, "Practice screen needs a Tower game object");
            }

            // The timeline starts even when no tower exists.
            Timeline.Instance.Running = true;
        }

        /// <summary>
        /// Each yield null puts one frame between steps: the building mode switches first, then
        /// blocks wake and the match starts, and 1.3 seconds later the tutorial check runs.
        /// </summary>
        private IEnumerator SwitchToPracticeMode()
        {
            yield return null;

            BuildingMode buildingMode = tower.GetComponent<BuildingMode>();

            if (buildingMode && practiceTower)
            {
                // CameraTransform is static and must be set before SwitchToPractice is called.
                BuildingMode.CameraTransform = targetCamera;
                buildingMode.PracticeTower = practiceTower;
                buildingMode.SwitchToPractice();
            }
            else
            {
                Util.LogError(ELogTag.PRACTICE_SCREEN, "Practice screen needs a tower with a building mode and it needs a practice tower");
            }

            yield return null;

            EventSystem.GlobalFire(gameObject, EEventType.WAKE_BLOCKS);
            EventSystem.GlobalFire(gameObject, EEventType.START_MATCH);

            yield return new WaitForSeconds(1.3f);

            //Hack tutorial power-off
            if (PlayerPrefs.GetInt("TutorialPlayStepDone", 0) != 1 || TutorialManager.Instance.playDebugMode)
            {
                // Runs when the play tutorial is not marked done or debug mode is on. Hiding the
                // back button also disables Escape, because Update checks the button's
                // activeInHierarchy. In debug mode the done flag is reset to 0, so the tutorial
                // runs again next time.
                backButton.SetActive(false);

                PlayerPrefs.SetInt("TutorialPlayStepFinished", 0);
                PlayerPrefs.SetInt("TutorialBuildDone", 1);
                PlayerPrefs.SetInt("TutorialBuildStepFinished", 18);

                TutorialManager.Instance.tutorialSoCantPressAnything = false;

                if (TutorialManager.Instance.playDebugMode)
                {
                    PlayerPrefs.SetInt("TutorialPlayStepDone", 0);
                }

                TutorialManager.Instance.ShowTutorial(28, "game");
            }
        }

        /// <summary>
        /// Does nothing while the tutorial blocks input; otherwise clears otherMenuOpen, logs the
        /// event and loads the Build scene.
        /// </summary>
        public void Back()
        {
            if (TutorialManager.Instance.tutorialSoCantPressAnything)//hack tut
            {
                return;
            }
            MenuManager.otherMenuOpen = false;
            FlurryAnalytics.Instance().LogEvent("Ended_Practice_Mode");
            SceneLoader.Instance.LoadScene("Build");
        }

        void Update()
        {
            // Escape is ignored when the back button is hidden or the tutorial blocks input,
            // matching what the button allows.
            if (Input.GetKeyDown(KeyCode.Escape))
            {
                if (TutorialManager.Instance.tutorialSoCantPressAnything || !backButton.activeInHierarchy)//hack tut
                {
                    return;
                }
                Back();
            }
        }
    }
}
