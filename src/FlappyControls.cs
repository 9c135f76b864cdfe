/*
 * Drives the player in a flap minigame. Touches make the body jump, leaving the vertical band or
 * hitting an obstacle ends the run, and a touch after death resets. Score, dead and playing are
 * static so FlappyObstacle and FlappyCrystal can read them, and obstacles increment score. On
 * death the best score is saved in PlayerPrefs and collected crystals are sent as currency. A
 * score stored under FlappyUnfinished is picked up once at Start.
 */
using UnityEngine;

public class FlappyControls : MonoBehaviour
{
    public float JumpPower;
    public Rigidbody thisBody;

    public FlappyObstacle[] obstacles;

    public UILabel ScoreLabel;
    public UILabel BestLabel;

    public GameObject introLabel;
    public GameObject resetLabel;
    public GameObject highLabel;

    public UITexture background;

    /// <summary>
    /// Read by obstacles and crystals to stop scrolling. playing stays false until the first flap.
    /// </summary>
    public static bool dead;
    public static bool playing;

    public static int score = 0;

    /// <summary>
    /// Percent chance, 0 to 100, that a recycled obstacle shows a crystal. It is copied from game
    /// data at Start and Reset.
    /// </summary>
    public static int PercentChanceCrystal;
    public static int CollectedThisRun;

    /// <summary>
    /// The score last shown. Update compares against it so the label punch runs once per increase.
    /// </summary>
    private int lastScore;

    // Use this for initialization
    void Start()
    {
        lastScore = 0;

        if (PlayerPrefs.GetInt("FlappyUnfinished", 0) > 0)
        {
            score = PlayerPrefs.GetInt("FlappyUnfinished", 0);
        }else
        {
            score = 0;
        }

        ScoreLabel.text = string.Empty + score;
        dead = false;
        playing = false;
        introLabel.SetActive(true);
        PercentChanceCrystal = GameDataManager.Instance().flappyPercent;
        BestLabel.text = "BEST: " + PlayerPrefs.GetInt("FlappyScore", 0);

        thisBody.useGravity = false;

        // Cleared right after reading, so the carried score is used only once.
        PlayerPrefs.SetInt("FlappyUnfinished", 0);

    }

    void Reset()
    {
        transform.rotation = Quaternion.Euler(Vector3.zero);
        transform.localPosition = new Vector3(-100, 0, 0);
        background.uvRect = new Rect(0, 0, 1, 1);

        dead = false;
        playing = false;
        highLabel.SetActive(false);
        resetLabel.SetActive(false);
        introLabel.SetActive(true);
        score = 0;
        lastScore = 0;
        CollectedThisRun = 0;
        ScoreLabel.text = "0";

        PlayerPrefs.SetInt("FlappyUnfinished", 0);
        PercentChanceCrystal = GameDataManager.Instance().flappyPercent;

        iTween.Stop(ScoreLabel.gameObject);
        ScoreLabel.transform.localScale = Vector3.one;
        

        int objects = 0;
        foreach(FlappyObstacle obItem in obstacles)
        {
            // Obstacles are spaced 400 apart starting at x = 500: 500, 900, 1300, and so on.
            obItem.transform.localPosition = new Vector3(500 + (objects * 400), 0, 0);
            obItem.Randomize();
            objects++;
        }
    }


    void UpdateText()
    {
        ScoreLabel.text = score + string.Empty;
        iTween.PunchScale(ScoreLabel.gameObject, new Vector3(0.2f, 0.2f, 0.2f), 0.5f);
        lastScore = score;
    }

    void Update()
    {
        if (score > lastScore)
            UpdateText();

        // Scrolls the background by 0.2 UV units per second, only during live play.
        if (!dead && playing)
            background.uvRect = new Rect(background.uvRect.x + (0.2f * Time.deltaTime), 0, 1, 1);

        // Leaving y in the range -300 to 300 kills the player. The dead check stops repeated Die
        // calls.
        if (transform.localPosition.y <= -300 || transform.localPosition.y >= 300)
        {
            if(!dead)
            {
             Die();
            }
        }

        foreach(Touch touch in Input.touches)
        {
            if(touch.phase == TouchPhase.Began)
            {
                FlapUp();
            }
        }

        // Tilt follows vertical speed: velocity.y of 10 gives 70 degrees.
        transform.rotation = Quaternion.Euler(new Vector3(0, 0, thisBody.velocity.y * 7));
    }

    void FlapUp()
    {

        // A touch while dead only resets, and the next touch starts play.
        if (dead)
        {
            Reset();
            return;
        }

        if (!playing)
        {
            introLabel.SetActive(false);
            playing = true;
        }

        if (!thisBody.useGravity)
        {
            thisBody.useGravity = true;
        }

        // Velocity is zeroed before the push, so each flap acts the same regardless of falling
        // speed.
        thisBody.velocity = Vector3.zero;
        thisBody.AddForce(new Vector3(0, JumpPower, 0));
    }

    void OnCollisionEnter(Collision coll)
    {
        if(coll.transform.tag.Equals("FlappyObstacle") && !dead)
        {
            Die();
        }
    }

    void OnTriggerEnter(Collider coll)
    {
        if(coll.transform.tag.Equals("FlappyCrystal") && !dead)
        {
            Collect(coll.gameObject);
        }
    }

    void Collect(GameObject go)
    {
        go.SetActive(false);
        CollectedThisRun++;
    }

    void Die()
    {
        dead = true;
        if(score > PlayerPrefs.GetInt("FlappyScore", 0))
        {
            PlayerPrefs.SetInt("FlappyScore", score);
            BestLabel.text = "BEST: " + score;
            highLabel.SetActive(true);
        }

        // Crystals are paid out only at death and the counter is cleared, so each run is paid
        // once.
        if(CollectedThisRun > 0)
        {
          NNetworkAccount.NetworkAccount.Instance.AddCurrencey(CollectedThisRun, null);
          CollectedThisRun = 0;
        }

        resetLabel.SetActive(true);
        thisBody.velocity = Vector3.zero;
        // With gravity off, the body stays still until the next flap turns gravity back on.
        thisBody.useGravity = false;
    }
}
