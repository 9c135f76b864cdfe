/*
 * Sends usage hits to the Google Analytics collect endpoint as form-encoded POST bodies built by
 * string concatenation. One instance survives scene loads and is reached through static wrappers,
 * which drop the call silently when no instance exists. Start caches device values, sends a
 * session start, optionally logs device stats as events, builds the User-Agent header and logs a
 * retention-day event, and every later hit reuses those cached values. Pausing and resuming the
 * app send session end and start hits, and quitting sends an end.
 */
using UnityEngine; 
using System; 
using System.Collections;
using System.Globalization;
 
public class GoogleAnalytics : MonoBehaviour 
{
    /// <summary>
    /// Sent as tid on every hit, while the other public strings below fill an, aid and av.
    /// </summary>
    public string propertyID; 
    /// <summary>
    /// Set by the first object to wake, and a later object that finds it already set destroys
    /// itself.
    /// </summary>
    public static GoogleAnalytics instance;
    /// <summary>
    /// When true, Start sends one Stats event for each device property right after the session
    /// start.
    /// </summary>
    public bool AutoLogDeviceInfo = true;

    public string bundleID;
    public string appName; 
    public string appVersion;

    /// <summary>
    /// Cached once in Start and reused by every hit builder below.
    /// </summary>
    string screenRes;
    string clientID;
    string lang;
    string url;
    string agent;
    Hashtable headers;
 
    void Awake() 
    { 
        if (instance) 
        { 
            // Destroying a duplicate immediately stops a second copy from running Start and
            // repeating the session and retention hits.
            DestroyImmediate(gameObject);
            return;                      
        } 
 
        DontDestroyOnLoad(gameObject);   
        instance = this;
    } 

    void Start()
    {
        url = "http://www.google-analytics.com/collect";
 
        screenRes = Screen.width + "x" + Screen.height;
        // The device identifier is used as cid, so every hit from one device carries the same
        // client id.
        clientID = SystemInfo.deviceUniqueIdentifier;
        lang = Application.systemLanguage.ToString();
        agent = "";

        string os = SystemInfo.operatingSystem;
        // Keeps the text from the first digit onward, so "Name 10.2" becomes "10.2".
        os = os.Substring(os.IndexOfAny("1234567890".ToCharArray()));

        doStartSession();

        // Auto Device Stats

        if (AutoLogDeviceInfo)
        {
            doLogEvent("DeviceType", "Stats", SystemInfo.deviceType.ToString());
            doLogEvent("DeviceModel", "Stats", SystemInfo.deviceModel);

            // Cuts the system string at its last space and keeps everything before it.
            doLogEvent("OS", "Stats", SystemInfo.operatingSystem.Substring(0, SystemInfo.operatingSystem.LastIndexOf(' ')));
            doLogEvent("OSVersion", "Stats", os);

            doLogEvent("Memory", "Stats", SystemInfo.systemMemorySize.ToString());

            doLogEvent("CPU", "Stats", SystemInfo.processorType);
            doLogEvent("CPUCores", "Stats", SystemInfo.processorCount.ToString());

            doLogEvent("GPU", "Stats", SystemInfo.graphicsDeviceName);
            doLogEvent("GPUMemory", "Stats", SystemInfo.graphicsMemorySize.ToString());
        }
        
        headers = new Hashtable();
        headers.Add("User-Agent", agent);

        // Runs last in Start, after the header table is built, so the retention event is sent with
        // that table.
        Retention();

    }
    
    /// <summary>
    /// Stores the first launch time in PlayerPrefs once, as UTC text, then logs a Retention event
    /// named for how many local calendar days have passed since then.
    /// </summary>
    void Retention()
    {
        if (instance == null) return;
        if (!PlayerPrefs.HasKey("FirstLogin"))
            PlayerPrefs.SetString("FirstLogin", DateTime.UtcNow.ToString("MM/dd/yyyy HH:mm:ss", CultureInfo.InvariantCulture));

        string firstLoginText = PlayerPrefs.GetString("FirstLogin");
        DateTime now = DateTime.Today;
        DateTime firstLogin;

        // Falls back to a 12-hour pattern with an AM/PM marker when the stored text does not match
        // the 24-hour one.
        try { firstLogin = DateTime.ParseExact (firstLoginText, "MM/dd/yyyy HH:mm:ss", CultureInfo.InvariantCulture); }
        catch (FormatException) { firstLogin = DateTime.ParseExact (firstLoginText, "MM/dd/yyyy h:mm:ss tt", CultureInfo.InvariantCulture); }

        // Counts whole calendar days from the local date of the first launch to today, so a first
        // launch at 18:00 followed by a launch two calendar days later is Day2.
        int days = (now - DateTime.SpecifyKind(firstLogin, DateTimeKind.Utc).ToLocalTime().Date).Days;

        // A negative count, as when the clock is set back before the first launch, is folded into
        // Day0.
        if (days <= 0) LogEvent("Day0", "Retention", "Launched");
        else
        {
            switch (days)
            {
                case 1: LogEvent("Day1", "Retention", "Launched"); break;
                case 2: LogEvent("Day2", "Retention", "Launched"); break;
                case 3: LogEvent("Day3", "Retention", "Launched"); break;
                case 4: LogEvent("Day4", "Retention", "Launched"); break;
                case 5: LogEvent("Day5", "Retention", "Launched"); break;
                case 6: LogEvent("Day6", "Retention", "Launched"); break;
                case 7: LogEvent("Day7", "Retention", "Launched"); break;
                // Anything past seven days shares one bucket, so 30 days logs Day8andHigher.
                default: LogEvent("Day8andHigher", "Retention", "Launched"); break;
            }
        }
    }

    public static void StartSession()
    {
        if (instance)
            instance.doStartSession();
    }

    /// <summary>
    /// Builds an event hit with category Session, action SessionStart and sc=start. The z value is
    /// a fresh random integer below 10,000,000, so each payload differs.
    /// </summary>
    void doStartSession()
    {
        string message = "v=1&ul=" + lang +
                    "&t=event&sr=" + screenRes +
                    "&an=" + WWW.EscapeURL(appName) +
                    "&tid=" + propertyID +
                    "&aid=" + bundleID +
                    "&cid=" + WWW.EscapeURL(clientID) +
                    "&av=" + appVersion +
                    "&ec=Session&ea=SessionStart&sc=start&qt=2500" +
                    agent +
                    "&z=" + (int)(UnityEngine.Random.value * 10000000);

        // The POST starts when the WWW object is constructed, and the response is not read.
        WWW www = new WWW(url, System.Text.Encoding.UTF8.GetBytes(message), headers);
    }

    /// <summary>
    /// Pausing counts as ending the session and resuming as starting a new one, so each stretch in
    /// the foreground becomes its own session.
    /// </summary>
    void OnApplicationPause(bool paused)
    {
        if (paused)
            doEndSession();
        else
            doStartSession();
    }

    void OnApplicationQuit()
    { 
        doEndSession();    
    }  

    public static void EndSession()
    {
        if (instance)
            instance.doEndSession();
    }

    /// <summary>
    /// Same payload as doStartSession, except for the action SessionEnd and sc=end.
    /// </summary>
    void doEndSession()
    {
        string message = "v=1&ul="+lang+
                    "&t=event&sr=" + screenRes  +
                    "&an=" + WWW.EscapeURL(appName) +
                    "&tid=" + propertyID +
                    "&aid=" + bundleID +
                    "&cid=" + WWW.EscapeURL(clientID) +
                    "&av=" + appVersion +
                    "&ec=Session&ea=SessionEnd&sc=end&qt=2500" +
                    agent +
                    "&z="+(int)(UnityEngine.Random.value * 10000000);

        WWW www = new WWW(url, System.Text.Encoding.UTF8.GetBytes(message), headers);
    }

    public static void LogScreen(string title)
    {
        if (instance)
            instance.doLogScreen(title);
    }

    /// <summary>
    /// Sends a screenview hit with the escaped title as cd.
    /// </summary>
    void doLogScreen(string title)
    {
        title = WWW.EscapeURL(title);
        
        string message = "v=1&ul=" + lang +
                    "&t=screenview&sr=" + screenRes +
                    "&an=" + WWW.EscapeURL(appName) +
                    "&tid=" + propertyID +
                    "&aid=" + bundleID +
                    "&cid=" + WWW.EscapeURL(clientID) +
                    "&av=" + appVersion +
                    "&cd=" + title + "&qt=2500" +
                    agent +
                    "&z=" + (int)(UnityEngine.Random.value * 10000000);

        WWW www = new WWW(url, System.Text.Encoding.UTF8.GetBytes(message), headers);
    }

    public static void LogEvent(string action, string category = "", string label = "")
    {
        if (instance)
            instance.doLogEvent(action, category, label);
    }

    /// <summary>
    /// Category and label are added only when non-empty, so LogEvent("Tap") sends just ea=Tap with
    /// no ec or el.
    /// </summary>
    void doLogEvent(string action, string category, string label)
    {   
        action = WWW.EscapeURL(action);
        if (category.Length > 0) category = "&ec=" + WWW.EscapeURL(category);
        if (label.Length > 0) label = "&el=" + WWW.EscapeURL(label);

        string message = "v=1&ul=" + lang +
                    "&t=event&sr=" + screenRes +
                    "&an=" + WWW.EscapeURL(appName) +
                    "&tid=" + propertyID +
                    "&aid=" + bundleID +
                    "&cid=" + WWW.EscapeURL(clientID) +
                    "&av=" + appVersion +
                    "&ea=" + action + category + label + "&qt=2500" +
                    agent +
                    "&z=" + (int)(UnityEngine.Random.value * 10000000);

        WWW www = new WWW(url, System.Text.Encoding.UTF8.GetBytes(message), headers);
    }

    public static void LogTransaction(string id, float revenue = -1, string currency = "", string affiliation = "", string item = "", int quantity = 0)
    {
        if (instance)
            instance.doLogTransaction(id, revenue, currency, affiliation, item, quantity);
    }

    /// <summary>
    /// Sends a transaction hit and then, if an item name is given, a separate item hit that reuses
    /// the same escaped id as ti so the two are linked.
    /// </summary>
    void doLogTransaction(string id, float revenue, string currency, string affiliation, string item, int quantity)
    {
        string ecommerce = "";
        id = WWW.EscapeURL(id);

        // The default revenue of -1 leaves tr out, while zero is still sent.
        if (revenue >= 0) ecommerce = "&tr=" + revenue;
        if (currency.Length > 0) currency = "&cu=" + WWW.EscapeURL(currency);
        if (affiliation.Length > 0) affiliation = "&ta=" + WWW.EscapeURL(affiliation);
        
        string message = "v=1&ul=" + lang +
                    "&t=transaction&sr=" + screenRes +
                    "&an=" + WWW.EscapeURL(appName) +
                    "&tid=" + propertyID +
                    "&aid=" + bundleID +
                    "&cid=" + WWW.EscapeURL(clientID) +
                    "&av=" + appVersion +
                    "&ti=" + id + ecommerce + currency + affiliation + "&qt=2500" +
                    agent +
                    "&z=" + (int)(UnityEngine.Random.value * 10000000);

        WWW www = new WWW(url, System.Text.Encoding.UTF8.GetBytes(message), headers);

        if (item.Length>0)
        {
            string eitem = "";

            item = WWW.EscapeURL(item);

            // Quantity is sent whenever it is zero or more, so the default 0 still adds iq=0.
            if (quantity>=0) eitem = "&iq=" + quantity;

            message = "v=1&ul=" + lang +
                        "&t=item&sr=" + screenRes +
                        "&an=" + WWW.EscapeURL(appName) +
                        "&tid=" + propertyID +
                        "&aid=" + bundleID +
                        "&cid=" + WWW.EscapeURL(clientID) +
                        "&av=" + appVersion +
                        "&ti=" + id + "&in=" + item + eitem + "&qt=2500" +
                        agent +
                        "&z=" + (int)(UnityEngine.Random.value * 10000000);

            www = new WWW(url, System.Text.Encoding.UTF8.GetBytes(message), headers);
        }
    }

    public static void LogSocial(string network, string action, string target)
    {
        if (instance)
            instance.doLogSocial(network, action, target);
    }

    /// <summary>
    /// All three values are escaped and always sent as sn, sa and st, even when empty.
    /// </summary>
    void doLogSocial(string network, string action, string target)
    {
        network = WWW.EscapeURL(network);
        action = WWW.EscapeURL(action);
        target = WWW.EscapeURL(target);
        
        string message = "v=1&ul=" + lang +
                    "&t=social&sr=" + screenRes +
                    "&an=" + WWW.EscapeURL(appName) +
                    "&tid=" + propertyID +
                    "&aid=" + bundleID +
                    "&cid=" + WWW.EscapeURL(clientID) +
                    "&av=" + appVersion +
                    "&sn=" + network + "&sa=" + action + "&st=" + target + "&qt=2500" +
                    agent +
                    "&z=" + (int)(UnityEngine.Random.value * 10000000);

        WWW www = new WWW(url, System.Text.Encoding.UTF8.GetBytes(message), headers);
    }
}
