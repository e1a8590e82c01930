/*
 * Runs a UI Toolkit document that serves as start menu, HUD, credits, controls help, win/loss and
 * pause screens. It switches between them by setting each named panel's display to Flex or None.
 * Start caches the document's elements, wires the buttons, freezes time through StartUI and fills
 * the HUD from the Player-tagged object's PlayerMovement and the GameController on this object.
 * Update then rewrites those labels, bars and ammo icons every frame. Screen changes are passed to
 * the player through SendMessage "UISwap" and "CamDisable" calls, and Restart swaps the active
 * scene for build index 1.
 */
using UnityEngine;
using UnityEngine.UIElements;
using UnityEngine.SceneManagement;

public class UiHandler : MonoBehaviour
{
    public GameObject player;
    /// <summary>
    /// Copied from PlayerMovement.VirtueAmmo each frame and used only to pick the three ammo icons
    /// in Update.
    /// </summary>
    public int Ammo;
    public Label Health;
    public Label Score;
    public Label Sin;
    public Label killed;
    public Label time;
    private VisualElement root;

    //UIelements for buttonos
    private Button start;
    private Button quit;
    private Button credits;
    private Button exit;
    private Button restart;
    private Button restart2;
    private Button controls;
    private Button exit2;

    //UIelements for loss/victory
    public Label TotalScore;
    /// <summary>
    /// TotalScore holds the element named "Total" and total holds the one named "TotalScore"; both
    /// always receive the same "&lt;score&gt;pts" text.
    /// </summary>
    public Label total;

    //The elements for the ammo and their values
    public VisualElement ammo1;
    public VisualElement ammo2;
    public VisualElement ammo3;

    //UI elements for the sin and virtue bars
    private ProgressBar sinLoad;
    private ProgressBar virtueLoad;

    //Will update the ammo logo to become full
    public Texture2D fireFull;
    public Texture2D fire;

    /// <summary>
    /// Per-frame copies of getSin (temp9) and getVirtue (temp8), refreshed in Update.
    /// </summary>
    public float temp9;
    public float temp8;
    public UnityEngine.InputSystem.PlayerInput playerInput;

    // Start is called before the first frame update
    void Start()
    {

      

        //Loads the ammos texture, full and default
        fire = Resources.Load("flame") as Texture2D; 
        fireFull = Resources.Load("flameF") as Texture2D;

        //Sets root to be the document
        root = GetComponent<UIDocument>().rootVisualElement;
        
        //Gets the player
        player = GameObject.FindWithTag("Player");
        // FindWithTag returns null when no object is tagged Player, and this line would then
        // throw. Root and player must both be set before the StartUI call below, because StartUI
        // uses each of them.
        playerInput = player.GetComponent<UnityEngine.InputSystem.PlayerInput>();

        //Puts the game on hold
        StartUI();

        //Sets the values for the HUD
        sinLoad = root.Q<ProgressBar>("SinLoad");
        virtueLoad = root.Q<ProgressBar>("VirtueLoad");
        Score = root.Q<Label>("Score");
        TotalScore = root.Q<Label>("Total");
        total = root.Q<Label>("TotalScore");
        Health = root.Q<Label>("Health");
        Sin = root.Q<Label>("Sin");

        //Sets the values for ammo
        ammo1 = root.Q<VisualElement>("Ammo1");
        ammo2 = root.Q<VisualElement>("Ammo2");
        ammo3 = root.Q<VisualElement>("Ammo3");

        // Sets the values for enemies killed and time left
        killed = root.Q<Label>("Killed");
        time = root.Q<Label>("Time");


        //Sets the values for scene swaps
        start = root.Q<Button>("Start");
        quit = root.Q<Button>("Quit");
        credits = root.Q<Button>("Credits");
        exit = root.Q<Button>("Exit");
        restart = root.Q<Button>("Restart");
        restart2 = root.Q<Button>("Restart2");
        controls = root.Q<Button>("Controls");
        exit2 = root.Q<Button>("Exit2");

        //Calls to the various funcitons depending on the buttons clicked
        start.clicked += () => { Resume(); };
        // Exit and Exit2 share one handler, as do Restart and Restart2. Q returns null for a
        // missing name, so every button named here must exist in the document or the subscription
        // throws.
        quit.clicked += () => { Quit(); };
        credits.clicked += () => { Credits(); };
        exit.clicked += () => { Exit(); };
        exit2.clicked += () => { Exit(); };
        restart.clicked += () => { Restart(); };
        restart2.clicked += () => { Restart(); };
        controls.clicked += () => { Controls(); };

        //Sets the colors of the progress bar
        sinLoad.Q(null, "unity-progress-bar__progress").style.backgroundColor = new Color(1f, 0.54f, 0.75f, 1f);
        // Querying by the "unity-progress-bar__progress" class reaches the inner fill element, so
        // only the filled part is recoloured, not the whole bar.
        virtueLoad.Q(null, "unity-progress-bar__progress").style.backgroundColor = new Color(0.67f, 0.22f, 0.73f, 1f);

        //Sets the starting points for the score, health, and sin UI
        Score.text = "Score: " + player.GetComponent<PlayerMovement>().score.ToString();
        TotalScore.text = player.GetComponent<PlayerMovement>().score.ToString() + "pts";
        total.text = player.GetComponent<PlayerMovement>().score.ToString() + "pts";
        Health.text = "Health: " + player.GetComponent<PlayerMovement>().health.ToString();
        Ammo = player.GetComponent<PlayerMovement>().VirtueAmmo;
        float difficulty = player.GetComponent<PlayerMovement>().getDifficulty();
        // The Sin text is the float's string cut to at most six characters. For example, 1.234567
        // shows as "1.2345", while 0.5 stays "0.5".
        int digits = difficulty.ToString().Length;
        int digitnumber = Mathf.Min(6,digits);
        string difficultyText = difficulty.ToString().Substring(0,digitnumber);
        Sin.text = "Sin: " + difficultyText;
        killed.text = GetComponent<GameController>().killedEnemies.ToString(); 
        string timeText = GetComponent<GameController>().time.ToString();
        // The time shows at most three characters of its string. For example, 12.345 shows as
        // "12.", 5.5 as "5.5" and 100.7 as "100".
        time.text = timeText.Substring(0, Mathf.Min(3, timeText.Length));
        //Sets the values for ammo
        ammo1.style.backgroundImage = new StyleBackground(Resources.Load<Sprite>("flameF"));
        // All three icons start full; Update replaces them from the first frame on according to
        // Ammo.
        ammo2.style.backgroundImage = new StyleBackground(Resources.Load<Sprite>("flameF"));
        ammo3.style.backgroundImage = new StyleBackground(Resources.Load<Sprite>("flameF"));
    }

    void Update() {

        // Every frame this colours the whole VirtueLoad bar magenta, behind the fill colour set in
        // Start.
        ProgressBar ammobar = root.Q<ProgressBar>("VirtueLoad");
        ammobar.style.backgroundColor = Color.magenta;
        // While the main menu panel is shown, the player is told every frame that UI is active.
        if (root.Q<VisualElement>("UI").style.display == DisplayStyle.Flex) {
            player.SendMessage("UISwap", true);
        }
        
       


        //Controls the current score
        Score.text = "Score: " + player.GetComponent<PlayerMovement>().score.ToString();
        // These refresh steps are the same as the seeding in Start, so the HUD follows
        // PlayerMovement and GameController without any event wiring.
        total.text = player.GetComponent<PlayerMovement>().score.ToString() + "pts";
        TotalScore.text = player.GetComponent<PlayerMovement>().score.ToString() + "pts";
        Health.text = "Health: " + player.GetComponent<PlayerMovement>().health.ToString();
        float difficulty = player.GetComponent<PlayerMovement>().getDifficulty();
        int digits = difficulty.ToString().Length;
        int digitnumber = Mathf.Min(6,digits);
        string difficultyText = difficulty.ToString().Substring(0,digitnumber);
        Sin.text = "Sin: " + difficultyText;
        Ammo = player.GetComponent<PlayerMovement>().VirtueAmmo;
        killed.text = GetComponent<GameController>().killedEnemies.ToString(); 
        string timeText = GetComponent<GameController>().time.ToString();
        time.text = timeText.Substring(0, Mathf.Min(3, timeText.Length));

        temp8 = player.GetComponent<PlayerMovement>().getVirtue();
        temp9 = player.GetComponent<PlayerMovement>().getSin();

        // The bar values are raw getSin/getVirtue results, so how full the bars look depends on
        // each bar's range in the document.
        sinLoad.value = player.GetComponent<PlayerMovement>().getSin();
        virtueLoad.value = player.GetComponent<PlayerMovement>().getVirtue();


        //Checks for victory
        if (GetComponent<GameController>().time <= 0)
        {
            // Reaching zero time counts as a win. Nothing here stops the check, so GameOver and
            // both messages repeat every frame while time stays at or below zero.
            GameOver(true);
            player.SendMessage("UISwap", true);
            player.SendMessage("CamDisable", true); 
        }

        // The icons empty from left to right. At 3 all are full, at 2 the first is empty, at 1 the
        // first two are empty, and any other value, including 0 or above 3, shows all three empty.
        switch (Ammo)
        {
            case 3:
                ammo1.style.backgroundImage = new StyleBackground(Resources.Load<Sprite>("flameF"));
                ammo2.style.backgroundImage = new StyleBackground(Resources.Load<Sprite>("flameF"));
                ammo3.style.backgroundImage = new StyleBackground(Resources.Load<Sprite>("flameF"));
                break;
            case 2:
                ammo1.style.backgroundImage = new StyleBackground(Resources.Load<Sprite>("flame"));
                ammo2.style.backgroundImage = new StyleBackground(Resources.Load<Sprite>("flameF"));
                ammo3.style.backgroundImage = new StyleBackground(Resources.Load<Sprite>("flameF"));
                break;
            case 1:
                ammo1.style.backgroundImage = new StyleBackground(Resources.Load<Sprite>("flame"));
                ammo2.style.backgroundImage = new StyleBackground(Resources.Load<Sprite>("flame"));
                ammo3.style.backgroundImage = new StyleBackground(Resources.Load<Sprite>("flameF"));
                break;
            default:
                ammo1.style.backgroundImage = new StyleBackground(Resources.Load<Sprite>("flame"));
                ammo2.style.backgroundImage = new StyleBackground(Resources.Load<Sprite>("flame"));
                ammo3.style.backgroundImage = new StyleBackground(Resources.Load<Sprite>("flame"));
                break;
        }
    }

    //Sets starting values for the UI
    void StartUI()
    {
        // Time.timeScale 0 halts scaled time. Update is still called each frame, so the menu keeps
        // updating and the buttons keep responding.
        player.SendMessage("UISwap", true);

        //Pauses the game
        Time.timeScale = 0;

        // Only the main menu panel is visible at the start. The Pause panel is left as the
        // document defines it.
        root.Q<VisualElement>("UI").style.display = DisplayStyle.Flex;
        root.Q<VisualElement>("HUD").style.display = DisplayStyle.None;
        root.Q<VisualElement>("CreditsScreen").style.display = DisplayStyle.None;
        root.Q<VisualElement>("Loss").style.display = DisplayStyle.None;
        root.Q<VisualElement>("Win").style.display = DisplayStyle.None;
        root.Q<VisualElement>("Help").style.display = DisplayStyle.None;
        player.SendMessage("CamDisable", true);
        
    }

    //Loads the UI back to the HUD
    public void Resume()
    {
        // Restores normal time and hands control back to the player. Win, Loss, Help and Credits
        // panels are not hidden here.
        Time.timeScale = 1;
        player.SendMessage("UISwap", false);
        root.Q<VisualElement>("UI").style.display = DisplayStyle.None;
        root.Q<VisualElement>("HUD").style.display = DisplayStyle.Flex;
        player.SendMessage("CamDisable", false);
    }

    //Quits the game
    void Quit()
    {
        // Application.Quit has no effect inside the Unity editor.
        Application.Quit();
    }

    /// <summary>
    /// Hides the menu and HUD so the credits fill the screen; Exit brings the menu back.
    /// </summary>
    void Credits()
    {

        //Shows the credits screen only
        root.Q<VisualElement>("UI").style.display = DisplayStyle.None;
        root.Q<VisualElement>("HUD").style.display = DisplayStyle.None;
        root.Q<VisualElement>("CreditsScreen").style.display = DisplayStyle.Flex;
    }

    /// <summary>
    /// Does the same for the Help panel, which Exit also closes.
    /// </summary>
    void Controls()
    {
        root.Q<VisualElement>("UI").style.display = DisplayStyle.None;
        root.Q<VisualElement>("HUD").style.display = DisplayStyle.None;
        root.Q<VisualElement>("Help").style.display = DisplayStyle.Flex;

    }

    //Exits the controls or the credits
    void Exit()
    {
   
        //Shows the UI
        root.Q<VisualElement>("UI").style.display = DisplayStyle.Flex;
        // Both overlays are hidden whichever one was open, so one Exit handler serves both back
        // buttons.
        root.Q<VisualElement>("HUD").style.display = DisplayStyle.None;

        //Hides the controls and credits
        root.Q<VisualElement>("Help").style.display = DisplayStyle.None;
        root.Q<VisualElement>("CreditsScreen").style.display = DisplayStyle.None;
    }

    //Loads the win or loss aspect of the UI.
    public void GameOver(bool won)
    {

        // Writes the final score again so the result screen is current even if GameOver runs
        // before the next Update. Time scale is left unchanged here.
        total.text = player.GetComponent<PlayerMovement>().score.ToString() + "pts";
        TotalScore.text = player.GetComponent<PlayerMovement>().score.ToString() + "pts";

        if (won)
        {
            root.Q<VisualElement>("Win").style.display = DisplayStyle.Flex;
        }
        else
        {
            root.Q<VisualElement>("Loss").style.display = DisplayStyle.Flex;
        }
        root.Q<VisualElement>("HUD").style.display = DisplayStyle.None;
    }

    /// <summary>
    /// Only toggles the "Pause" panel; time scale and the player messages are handled elsewhere.
    /// </summary>
    public void Pause(bool paused)
    {

        if (paused)
        {
            root.Q<VisualElement>("Pause").style.display = DisplayStyle.Flex;
        }
        else
        {
            root.Q<VisualElement>("Pause").style.display = DisplayStyle.None;
        }


    }

    //Restarts the game and unloads the necessary scenes 
    void Restart()
    {

        // The result panels are hidden first, so the loaded scene does not show them again.
        root.Q<VisualElement>("Loss").style.display = DisplayStyle.None;
        root.Q<VisualElement>("Win").style.display = DisplayStyle.None;

        // Time is reset so the reloaded scene does not start frozen after StartUI's zero time
        // scale. LoadScene without a mode argument loads in Single mode, replacing the scenes that
        // are currently loaded.
        Time.timeScale = 1;
        SceneManager.UnloadSceneAsync(SceneManager.GetActiveScene().buildIndex);
        SceneManager.LoadScene(1);
        SceneManager.SetActiveScene(SceneManager.GetSceneByBuildIndex(1));

    }
}
