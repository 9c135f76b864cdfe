/*
 * Holds per-unit skin choices and their atlases on a persistent instance. LoadAtlases handles one
 * unit type per call, keyed by cycle, and reschedules itself 0.1 s later until cycle reaches 4.
 * Only the catapult step loads anything, swapping in a Resources atlas when CatapultSkin is 1.
 */
using UnityEngine;

public class SkinManager : MonoBehaviour {

    private static SkinManager instance;

    [HideInInspector] public int ArcherSkin;
    [HideInInspector] public int CatapultSkin;
    [HideInInspector] public int BallistaSkin;
    [HideInInspector] public int DragonSkin;
    [HideInInspector] public int LightningSkin;

    public UIAtlas archerAtlas;
    public UIAtlas catapultAtlas;
    public UIAtlas ballistaAtlas;
    public UIAtlas dragonAtlas;
    public UIAtlas lightningAtlas;

    private int cycle;

    private GameObject tempAtlas;

    public static SkinManager Instance
    {
        get
        {
            return instance;
        }
    }
    
    void Start()
    {
        cycle = 0;
        // Instance stays null until Start runs, so earlier callers get null.
        instance = this;
        DontDestroyOnLoad(gameObject);
    }

    public void LoadAtlases()
    {
        tempAtlas = null;

        switch (cycle)
        {
            case 0:
                LoadCatapult();
                break;
            case 1:
                Debug.Log("Archers");
                break;
            case 2:
                Debug.Log("Ballistas");
                break;
            case 3:
                Debug.Log("Dragons");
                break;
            case 4:
                Debug.Log("Lightnings");
                break;
        }


        // The chain stops once cycle reaches 4. cycle isn't reset, so a later call runs only case
        // 4.
        if (cycle < 4)
        {
            cycle++;
            Invoke("LoadAtlases", 0.1f);
        }

    }

    private void LoadCatapult()
    {
        switch (CatapultSkin)
        {
            case 0:
                break;
            case 1:
                tempAtlas = Resources.Load("Atlases/CatapultLoadingBW") as GameObject;
                break;
        }


        // Skin 0 leaves tempAtlas null, which keeps the current catapultAtlas.
        if (tempAtlas != null)
            catapultAtlas = tempAtlas.GetComponent<UIAtlas>();

    }
    
}
