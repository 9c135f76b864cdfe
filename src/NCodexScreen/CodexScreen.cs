/*
 * On start, creates one category button and one body section for each codex dictionary entry, in
 * the dictionary's enumeration order, then animates the scene loader out. Button order i equals
 * the index of the section added in the same pass, which is what CodexBody.SelectCategory relies
 * on.
 */
using UnityEngine;
using System.Collections.Generic;

namespace NCodexScreen
{
public class CodexScreen : MonoBehaviour 
{
    [SerializeField]
    private Transform categoryPrefab;

    [SerializeField]
    private GameObject categoryParent;

    [SerializeField]
    private CodexBody body;

	// Use this for initialization
	void Start () 
	{
       int i = 0;
        
       foreach( KeyValuePair< string, string > kvp in GameDataManager.Instance().codexDictionary )
       {
           GameObject categoryObject = ( Instantiate( categoryPrefab ) as Transform ).gameObject;
           categoryObject.transform.parent = categoryParent.transform;            
           categoryObject.transform.localScale = Vector3.one;

           CodexCategoryButton codexCategoryButton = categoryObject.GetComponent< CodexCategoryButton >();
           codexCategoryButton.Body = body;
           // The post-increment gives orders 0, 1, 2 and so on. The setter positions the button
           // immediately.
           codexCategoryButton.Order = i++;

           categoryObject.GetComponent< UILabel >().text = kvp.Key;
           body.AddSection( kvp.Value );           
       }
       NSceneLoader.SceneLoader.Instance.AnimateOut( 0.0f );
	}

    public void BackButton()
    {
        // The back button returns to the Build scene.
        NSceneLoader.SceneLoader.Instance.LoadScene( "Build" );
    }    
}

}
