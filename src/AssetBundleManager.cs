/*
 * Downloads the game's asset bundles once at startup and keeps their contents in a dictionary
 * keyed by object name. Awake makes the object persistent and starts DownloadAllAssets, which runs
 * its steps in order: fetch the version number, fetch the comma-separated bundle list, optionally
 * clear the cache, load each bundle in turn, then load the Login scene. While that chain runs,
 * Update reads the in-flight download to drive the progress bar and percentDownloaded. The static
 * LoadAsset and Load go through Instance, and Load falls back to Resources when a name is missing.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

public class AssetBundleManager : MonoBehaviour {

    /// <summary>
    /// Set by Awake or lazily by the Instance getter, and shared by the static LoadAsset and Load
    /// helpers.
    /// </summary>
    private static AssetBundleManager instance;
    private static string fileExtension = ".unity3d";

    /// <summary>
    /// When true, Init wipes the whole cache first, so every bundle is fetched again.
    /// </summary>
    public bool DebugTesting;

    /// <summary>
    /// Set true only after the bundle loop ends or when the list is empty. LoadAsset and
    /// AssetBundledTexture refuse or wait until then.
    /// </summary>
    public bool AssetsDownloaded;
    /// <summary>
    /// Overall progress as a fraction from 0 to 1, written by Update while a download is in flight.
    /// </summary>
    public float percentDownloaded;

    /// <summary>
    /// Version passed to the cache for every bundle. It is -1 when the version text can't be
    /// parsed.
    /// </summary>
    private int desiredVersion;

    /// <summary>
    /// When names collide across bundles, the first object loaded keeps the key.
    /// </summary>
    public Dictionary<string, UnityEngine.Object> assets = new Dictionary<string, Object>();

    public MusicManager musicManager;

    public string currentPackage = string.Empty;

    public Transform progressBar;
    public UILabel progressLabel;
    private string downloadingString = string.Empty;

    public static AssetBundleManager Instance
    {
        get
        {
            if (instance == null)
            {
                // Reuses a scene object named AssetBundleManager before creating one. A created
                // object gets the component, and its Awake then starts the download chain.
                GameObject manager = GameObject.Find("AssetBundleManager");

                if (manager == null)
                {
                    manager = new GameObject("AssetBundleManager");
                    DontDestroyOnLoad(manager);
                    manager.AddComponent<AssetBundleManager>();
                }

                instance = manager.GetComponent<AssetBundleManager>();
            }

            return instance;
        }

    }

    void Awake()
    {
        // Persisting keeps the downloaded dictionary alive across scene loads, including the Login
        // load at the end of the chain.
        DontDestroyOnLoad(gameObject);

        instance = this;

        Init();
    }

    
    public void Init()
    {
        if (DebugTesting)
        {
            Caching.CleanCache();
        }

        if (!AssetsDownloaded)
        {
            DownloadAssets();
        }
    }

    /// <summary>
    /// State shared between the download coroutine and Update: the download in flight, and the done
    /// and total counts used for the label and the percentage.
    /// </summary>
    WWW currentDownload;
    int assetsDoneDownloading = 0;
    int assetsToDownload = 0;

    private void DownloadAssets()
    {
        StartCoroutine(DownloadAllAssets());
    }

    private IEnumerator DownloadAllAssets()
    {
        // Each step waits for its nested coroutine, so the version is known before bundles are
        // requested and the name list exists before the loop.
        yield return StartCoroutine(VersionCheckRoutine());

        yield return StartCoroutine(GetAssetNames());

        downloadingString = LocalizationController.Instance().LocalizedString("LOC_KEY_Downloading");

        // With an empty list (none listed, or the list could not be had) there is nothing to
        // download: the routine ends here as done and goes on to Login.
        if (AssetBundlingConstants.assetBundleNames.Length <= 0)
        {
            AssetsDownloaded = true;
            NSceneLoader.SceneLoader.Instance.LoadScene("Login");
            yield break;
        }

        // The bar starts at zero width, and Update widens it.
        progressBar.localScale = new Vector3(0, 0.9f, 1);

        // Only the first bundle is probed. If it is cached at the previous version and
        // clearCacheOnUpdate is set, the whole cache is cleared. For example, desiredVersion 5
        // with the first bundle cached at 4 triggers a clear.
        string checkURL = AssetBundlingConstants.CDNAddress + AssetBundlingConstants.assetBundleNames[0] + fileExtension;
        if (AssetBundlingConstants.clearCacheOnUpdate && Caching.IsVersionCached(checkURL, desiredVersion - 1))
        {
            Caching.CleanCache();
        }

        assetsDoneDownloading = 0;
        assetsToDownload = AssetBundlingConstants.assetBundleNames.Length;

        // Bundles are fetched one at a time in list order. assetsDoneDownloading is both the loop
        // index and the count Update shows, and a bundle that failed still counts as done.
        while (assetsDoneDownloading < assetsToDownload)
        {
            currentPackage = AssetBundlingConstants.assetBundleNames[assetsDoneDownloading];
            string url = AssetBundlingConstants.CDNAddress + AssetBundlingConstants.assetBundleNames[assetsDoneDownloading] + fileExtension;
            yield return StartCoroutine(RetrieveAssetBundle(url));
    
            assetsDoneDownloading++;

        }

        progressLabel.text = LocalizationController.Instance().LocalizedString("LOC_KEY_Loading");

        AssetsDownloaded = true;

        // HideBar runs a second later, while the scene load has already begun.
        Invoke("HideBar", 1);
        NSceneLoader.SceneLoader.Instance.LoadScene("Login");

    }

    private void HideBar()
    {
        if (progressBar != null)
        {
            progressBar.parent.gameObject.SetActive(false);
        }
    }

    void Update()
    {
        // Runs only while a download is in flight.
        if (progressBar != null && currentDownload != null && !currentDownload.isDone)
        {
            if (!progressBar.parent.gameObject.activeInHierarchy)
            {
                progressBar.parent.gameObject.SetActive(true);
            }

            if (progressLabel != null && downloadingString.Length > 0)
            {
                progressLabel.text = downloadingString + " (" + assetsDoneDownloading + "/" + assetsToDownload + ")";
            }
            
            // Each bundle is an equal share of the whole. With 4 bundles, 2 done and the current
            // one at 0.5: 0.25*2 + 0.5*0.25 = 0.625. Min caps the result at 1.
            percentDownloaded = Mathf.Min(((1.0f / assetsToDownload) * assetsDoneDownloading) + (currentDownload.progress * (1.0f / assetsToDownload)), 1);

            progressBar.localScale = new Vector3(percentDownloaded, 0.9f, 1);
        }
    }

    private IEnumerator RetrieveAssetBundle(string url)
    {
        // Uses the cached copy when one exists at desiredVersion, otherwise downloads.
        currentDownload = WWW.LoadFromCacheOrDownload(url, desiredVersion);
        yield return currentDownload;

        // Errors are logged and the bundle is skipped, but the loop in DownloadAllAssets still
        // counts it.
        if (currentDownload == null)
        {
            Debug.LogError("Address returned null");
        }
        else if (currentDownload.error != null)
        {
            Debug.LogError(currentDownload.error + " " + url);
        } 
        else if (currentDownload.assetBundle != null)
        {
            // Get the AssetBundle from the download object
            AssetBundle bundle = currentDownload.assetBundle;

            // Loads all assets stored in the AssetBundle and returns them as an array of Objects
            Object[] objects = bundle.LoadAll();

            // Goes through each object, adding it to the asset dictionary
            for(int i = 0; i < objects.Length; i++)
            {
                // Duplicate names are skipped, so the earlier bundle in list order wins.
                if(!assets.ContainsKey(objects[i].name))
                {
                    assets.Add(objects[i].name, objects[i]);

                    // Names containing song or Song are sorted into MusicManager lists by the
                    // first keyword matched, checked in the order build, craft, battle, defeat,
                    // victory. Every such object is also added to mxList, and the cast requires it
                    // to be an AudioClip.
                    if (objects[i].name.Contains("song") || objects[i].name.Contains("Song"))
                    {
                        if (objects[i].name.Contains("build"))
                        {
                            musicManager.CDNBuildSongs.Add(objects[i].name);
                        }
                        else if (objects[i].name.Contains("craft"))
                        {
                            musicManager.CDNCraftSongs.Add(objects[i].name);
                        }
                        else if (objects[i].name.Contains("battle"))
                        {
                            musicManager.CDNBattleSongs.Add(objects[i].name);
                        }
                        else if (objects[i].name.Contains("defeat"))
                        {
                            musicManager.CDNDefeatSongs.Add(objects[i].name);
                        }
                        else if (objects[i].name.Contains("victory"))
                        {
                            musicManager.CDNVictorySongs.Add(objects[i].name);
                        }

                        musicManager.mxList.Add((AudioClip)objects[i]);
                    }
                }

            }  
        }

        currentDownload.Dispose();
    }

    private IEnumerator GetAssetNames()
    {
        WWW www = new WWW(AssetBundlingConstants.CDNAddress + AssetBundlingConstants.assetsAvailable);
        yield return www;

        try
        {
            // Empty entries are dropped, so "a,,b," gives [a, b]. If parsing fails, the previous
            // list (empty by default) stays, and DownloadAllAssets then finishes at once.
            AssetBundlingConstants.assetBundleNames = www.text.Split(new char[] { ',' }, System.StringSplitOptions.RemoveEmptyEntries);
        }
        catch
        {
            Debug.LogError("AssetBundleManager: Could not parse version number from " + www.text);
        }
    }

    private IEnumerator VersionCheckRoutine()
    {
        WWW www = new WWW(AssetBundlingConstants.CDNAddress + AssetBundlingConstants.versionPath);
        yield return www;

        try
        {
            desiredVersion = int.Parse(www.text);
        }
        catch
        {
            Debug.LogError("AssetBundleManager: Could not parse version number from " + www.text);
            // -1 becomes the cache version, and the probe in DownloadAllAssets then checks version
            // -2.
            desiredVersion = -1;
        }
    }

    public static Object LoadAsset(string name)
    {
        // Returns null with a logged error both before downloads finish and for unknown names.
        // Load relies on that null to try Resources.
        if(Instance.AssetsDownloaded)
        {
            if (Instance.assets.ContainsKey(name))
            {
                return Instance.assets[name];
            }
            else
            {
                Debug.LogError("AssetBundleManager does not contain an asset by the name of " + name);
            }
        }
        else
        {
            Debug.LogError("AssetBundleManager: Something attempted to load an asset before they were all downloaded");
        }

        return null;
    }

    public static Object Load(string path)
    {
        // Only the segment after the last '/' is the dictionary key, while Resources gets the full
        // path. For example, "UI/Icons/sword" looks up "sword". Split returns at least one
        // element, so a path without '/' is looked up whole.
        string[] lastPathSplit = path.Split(new char[] {'/'});

        string nameToFind = path;

        if(lastPathSplit.Length > 0)
        {
            nameToFind = lastPathSplit[lastPathSplit.Length-1];
        }

        Object obj = LoadAsset(nameToFind);

        if (obj == null)
        {
            Debug.Log("Could not find " + nameToFind + " in downloaded assets, checking Resources");
            obj = Resources.Load(path);

            if(obj == null)
            {
                Debug.Log("Could not find object in Resources at " + path);
            }
        }

        return obj;
    }
}
