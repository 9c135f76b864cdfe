/*
 * Static settings for bundle downloading: server base address, list and version file names,
 * runtime bundle list, cache-clearing switch.
 */
using UnityEngine;

public class AssetBundlingConstants{

    public static string CDNAddress = "https://cdn.gamecontent.example/d/";

    public static string[] assetBundleNames = new string[0];

    public static string assetsAvailable = "assetsAvailable.php";

    public static string versionPath = "checkVersion.php";

    public static bool clearCacheOnUpdate = true;
}
