/*
 * Scrolls an obstacle left at 450 units per second while playing. It awards one point as it passes
 * x = -250, and at x = -400 it wraps 800 units right with a new height, sprite and optional
 * crystal. Randomize resets the per-pass flags, and FlappyControls.Reset calls it too.
 */
using UnityEngine;

public class FlappyObstacle : MonoBehaviour {

    public UISprite changeSprite1;
    public UISprite changeSprite2;

    public GameObject crystal;

    [HideInInspector]
    public bool crystalCollected;

    /// <summary>
    /// Guards AddPoint so each pass scores once. Randomize clears it.
    /// </summary>
    private bool addedPoint;

    private int speed = 450;

	// Use this for initialization
	void Start () {
        Randomize();
	}

    public void Randomize()
    {
        addedPoint = false;
        crystalCollected = false;

        crystal.SetActive(false);

        // Picks a new vertical offset between -230 and 30, keeping x.
        transform.localPosition = new Vector3(transform.localPosition.x, NGUITools.RandomRange(-230, 30), 0);

        // A crystal appears only once the score is above zero, with chance
        // PercentChanceCrystal/100. For example, 25 passes when Random.value <= 0.25.
        if (Random.value <= FlappyControls.PercentChanceCrystal / 100f && FlappyControls.score > 0 && FlappyControls.PercentChanceCrystal > 0)
        {
            crystal.transform.position = new Vector3(1.666667f, Random.Range(-0.55f, 0.55f), crystal.transform.position.z);
            crystal.SetActive(true);
        }

        // Both sprites always get the same material name.
        int upDownMaterial = NGUITools.RandomRange(0, 6);

            switch(upDownMaterial)
            {
                case 0:
                changeSprite1.spriteName = "Wood";
                changeSprite2.spriteName = "Wood";
                break;
                case 1:
                changeSprite1.spriteName = "Stone";
                changeSprite2.spriteName = "Stone";
                break;
                case 2:
                changeSprite1.spriteName = "Brick";
                changeSprite2.spriteName = "Brick";
                break;
                case 3:
                changeSprite1.spriteName = "Lead";
                changeSprite2.spriteName = "Lead";
                break;
                case 4:
                changeSprite1.spriteName = "Iron";
                changeSprite2.spriteName = "Iron";
                break;
                case 5:
                changeSprite1.spriteName = "Bronze";
                changeSprite2.spriteName = "Bronze";
                break;
                case 6:
                changeSprite1.spriteName = "Brass";
                changeSprite2.spriteName = "Brass";
                break;

            }

    }

    void Update()
    {
        if (FlappyControls.dead || !FlappyControls.playing)
            return;

        transform.localPosition = new Vector3(transform.localPosition.x - (speed * Time.deltaTime), transform.localPosition.y, 0);

        if (transform.localPosition.x <= -400)
        {
            // Moves the obstacle 800 to the right, from about -400 to about 400, with y set to 0
            // until Randomize picks a new height.
            transform.localPosition = new Vector3(transform.localPosition.x + 800, 0, 0);
            Randomize();
        }else if(transform.localPosition.x <= -250 && !addedPoint)
        {
            AddPoint();
        }
    }

    void AddPoint()
    {
        addedPoint = true;
        FlappyControls.score++;
    }


}
