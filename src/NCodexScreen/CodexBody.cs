/*
 * Stacks codex text sections vertically and scrolls to one by category index. AddSection places
 * each new section below all earlier ones. SelectCategory sets the body's y to the summed heights
 * before the chosen index. Section indices must therefore match the category orders given in
 * insertion order.
 */
using UnityEngine;
using System.Collections.Generic;
using NUtilities;

namespace NCodexScreen
{
public class CodexBody : MonoBehaviour 
{
    [SerializeField]
    private GameObject codexSectionPrefab;

    List< GameObject > codexSections = new List< GameObject >();
    /// <summary>
    /// Gap between sections, also added once above the first section.
    /// </summary>
    float margin = 5;
	// Use this for initialization
	void Start () 
    {
        codexSections = codexSections ?? new List< GameObject >();
	}

    public void SelectCategory( int category )
    {
        Util.Log( "category {0} selected", category );
        float height = 0;

        // For example, with sections 100 and 80 high, category 2 gives 100+5+80+5 = 190. An index
        // past the section count makes the list lookup fail.
        for( int i=0; i < category; i++ )
        {
            height += codexSections[ i ].GetComponent< UIWidget >().height + margin;
        }

        Vector3 temp = transform.localPosition;
        temp.y = height;
        transform.localPosition = temp;
    }

    public void AddSection( string sectionText )
    {
        GameObject section = Instantiate( codexSectionPrefab ) as GameObject;
        section.transform.parent = gameObject.transform;

        section.transform.localScale = Vector3.one;

        section.GetComponent< UILabel >().text = sectionText;

        float bodyTop = this.GetComponent< UIPanel >().height;
        float sectionHeight = section.GetComponent< UIWidget >().height;

        float offScreen = bodyTop / 2;
        float half = sectionHeight / 2;

        // Half the panel height minus half the section height, pushed down by every earlier
        // section plus margins. For example, a 600 panel, a 100 section and one earlier 200
        // section give y = 250 - (5 + 205) = 40.
        float dif = offScreen - half;
        float total = margin;

        for( int i=0; i < codexSections.Count; i++ )
        {
            total += codexSections[ i ].GetComponent< UIWidget >().height + margin;
        }
        
        section.transform.localPosition = new Vector3( 92, dif - total, 0 );

        codexSections.Add( section );
    }
}

}
