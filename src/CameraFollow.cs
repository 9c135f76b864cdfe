/*
 * Drives a minimap camera in Unity: while the minimap is allowed and the pointer is down, it shows
 * the minimap object and moves this camera to the point under the pointer or to the object being
 * dragged. Start records whether this is a build scene, reads the player's minimap preference from
 * PlayerPrefs and picks an orthographic size from the screen width. Update then checks the static
 * isVisible flag, the stored preference, pointer state, CompletionPopup and BuildScreenUI's
 * dragObject each frame to decide whether to show the minimap and where to move.
 */
using System;
using System.Linq;
using UnityEngine;

using NCompletionPopup;
using NBuildScreenUI;

public class CameraFollow : MonoBehaviour
{
    public static bool isVisible = false;
    public GameObject minimap;
    public Camera cam;

    private Camera thisCam;

    public static bool isPaintBrush;
    private bool buildScene;
    private float counter;
    private bool visibleSetting = true;

    void Start()
    {
        // thisCam is this object's own camera, which gets resized; cam is a separate camera used
        // only for screen-to-world rays.
        thisCam = GetComponent<Camera>();
        if (Application.loadedLevelName.Contains("Build"))
        {
            buildScene = true;
            // Only the key's presence turns the minimap off; its stored value is never read.
            if (PlayerPrefs.HasKey("BuildMinimapOff"))
            {
                visibleSetting = false;
            }
            else { visibleSetting = true; }

            isVisible = false;
            // For example, a 1334-wide screen matches none of these cases and gets 0.51.
            if (Screen.width == 960 || Screen.width == 480 || Screen.width == 1136)
            {
                 thisCam.orthographicSize = 0.6f;
            }
            else if (Screen.width >= 2048)
            {
                thisCam.orthographicSize = 0.25f;
            }
            else { 
                thisCam.orthographicSize = 0.51f;
            }
        }
        else
        {
            if (!PlayerPrefs.HasKey("GameMinimapOff")) { visibleSetting = true; }
            else { visibleSetting = false; }
            isVisible = false;
        }
        // In build scenes every branch here is skipped, so the size set above stands; outside
        // them, widths not listed (such as 1334) keep the camera's existing size.
        if (Screen.width == 1136 || Screen.width == 960 || Screen.width == 480)
        {
            if (!buildScene) thisCam.orthographicSize = 1;
        }
        else if (Screen.width >= 2048 && !buildScene)
        {
            thisCam.orthographicSize = 0.8f;
        }
        else if (Screen.width == 1024 && !buildScene)
        {
            thisCam.orthographicSize = 0.8f;
        }
    }

    void Update()
    {
        if (buildScene)
        {
            if (Input.touchCount > 0 || Input.GetMouseButton(0))
            {
                // Counts frames while held, so the hold delay before counter passes 10 depends on
                // frame rate.
                counter++;
            }
            else
            {
                counter = 0;
                // In build scenes, releasing the pointer clears isVisible, so the minimap stays
                // hidden until something sets it true again.
                isVisible = false;
            }
        }
        if (isVisible && visibleSetting)
        {
            if (Input.touchCount > 0 || Input.GetMouseButton(0) 
                || (buildScene && counter > 10))
            {
                // Returning here skips every SetActive call, so the minimap keeps whatever state
                // it had last frame.
                if(!buildScene && CompletionPopup.isVisible) { return; }
                if (BuildScreenUI.Instance.dragObject == null)
                {
                    minimap.SetActive(true);

                    Ray ray = cam.ScreenPointToRay(Input.mousePosition);
                    RaycastHit hit;
                    if (Physics.Raycast(ray, out hit))
                    {
                        if (hit.transform.tag != "UI")
                        {
                            // Hits tagged UI leave the camera where it is; z of -10 places it in
                            // front of the scene.
                            this.transform.position = new Vector3(hit.point.x, hit.point.y, -10);
                        }
                    }
                }
                else
                {
                    minimap.SetActive(true);

                    Vector3 screenPos = cam.WorldToScreenPoint(BuildScreenUI.Instance.dragObject.transform.position);

                    Ray ray = cam.ScreenPointToRay(screenPos);
                    RaycastHit hit;
                    // The hit only checks for a UI tag; the camera moves to the dragged object's
                    // position, not to the hit point.
                    if (Physics.Raycast(ray, out hit))
                    {
                        
                        if (hit.transform.tag != "UI")
                        {
                            // Listed widths follow the object exactly; any other width adds 0.01
                            // to y.
                            if (Screen.width == 960 || Screen.width == 480 || Screen.width == 1136 || Screen.width == 1334 || Screen.width == 1920)
                            {
                                this.transform.position = new Vector3(BuildScreenUI.Instance.dragObject.transform.position.x,
                                                                      BuildScreenUI.Instance.dragObject.transform.position.y,
                                                                      -10);
                            }
                            else
                            {
                                this.transform.position = new Vector3(BuildScreenUI.Instance.dragObject.transform.position.x,
                                BuildScreenUI.Instance.dragObject.transform.position.y + 0.01f,
                                -10);
                            }
                        }
                    }
                }
            }
            else
            {
                minimap.SetActive(false);
            }
        }
        else
        {
            minimap.SetActive(false);
        }
    }
}
