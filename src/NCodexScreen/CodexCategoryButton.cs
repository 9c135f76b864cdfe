/*
 * A category label that places itself in a column by its order and scrolls the codex body to the
 * matching section when selected.
 */
using UnityEngine;

namespace NCodexScreen
{
public class CodexCategoryButton : MonoBehaviour 
{
    [SerializeField]
    private CodexBody body;

    [SerializeField]
    private int order;

	public GameObject bg;

	public int Order
    {
        get
        {
            return order;
        }

        set
        {
            // Setting the order repositions the button at once. Even orders get a transparent
            // background, and odd ones keep the prefab's.
            order = value;
			if(order % 2 == 0)
			{
				bg.GetComponent< UISprite >().alpha = 0f;
			}
            Position();
        }
    }

    public CodexBody Body
    {   set    
        {
            body = value;
        }
    }
    
    public void Position()
    {
        UIWidget widget = GetComponent< UIWidget >();
        widget.SetAnchor( gameObject.transform.parent.gameObject );
        // Each row is 30 high with a 10 gap; for example, order 2 gives top -90 and bottom -120.
        widget.topAnchor.absolute = -10 - order * 40;
        widget.bottomAnchor.absolute = -40 - order * 40;
        widget.UpdateAnchors();
    }
    
    public void Select()
    {
        // Body must have been set before this is called.
        body.SelectCategory( order );        
    }
}

}
