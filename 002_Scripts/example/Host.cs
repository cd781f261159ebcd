/*
 * Runs the game without the Unity editor. Start hooks Build to scene loads and loads MainMenu;
 * Main then passes each line of standard input to Execute until input ends or Application.Quit
 * sets Engine.QuitRequested. Build wires each scene by hand. It sets the fields the scripts read
 * and makes prefabs through Engine.Prefab so that Instantiate can copy them. Execute turns text
 * commands into engine frames and key presses, and into messages sent to objects it finds by name
 * and index among the live objects.
 */
using System;
using System.Globalization;
using System.Linq;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

/// <summary>
/// The game's start: does Unity's part for the scripts. It builds the MainMenu and Game scenes from
/// blank placeholder objects when they load, runs frames, and reads commands from standard input:
/// wait S, key K, click NAME [I], hover NAME [I], leave NAME [I], show, show NAME.
/// </summary>
public static class Host
{
    /// <summary>
    /// A wait of 1 second therefore runs 50 frames.
    /// </summary>
    public const float FrameLength = 0.02f;

    public static void Main()
    {
        Start();
        string line;
        while (!Engine.QuitRequested && (line = Console.ReadLine()) != null)
        {
            Execute(line);
        }
    }

    public static void Start()
    {
        // Removing the handler before adding it keeps a second call to Start from subscribing
        // Build twice, which would build every scene twice.
        SceneManager.sceneLoaded -= Build;
        SceneManager.sceneLoaded += Build;
        SceneManager.LoadScene("MainMenu");
    }

    public static void Execute(string line)
    {
        // The second word is taken as the name and the third as the index, so objects whose names
        // contain a space, such as Main Camera, cannot be addressed.
        string[] words = line.Split(' ', StringSplitOptions.RemoveEmptyEntries);
        if (words.Length == 0) return;
        string name = words.Length > 1 ? words[1] : null;
        // A missing or non-numeric index falls back to 0, the first match.
        int index = words.Length > 2 && int.TryParse(words[2], out int i) ? i : 0;
        switch (words[0])
        {
            // Invariant culture makes "0.5" parse in any locale; a wait with a missing or
            // unparsable number falls through to the unknown-command message.
            case "wait" when name != null && float.TryParse(name, NumberStyles.Float, CultureInfo.InvariantCulture, out float seconds):
                // Math.Round rounds halves to even: wait 0.05 gives 2.5 and runs 2 frames, while
                // wait 0.03 gives 1.5 and also runs 2. A frame that requests quit ends the wait
                // early.
                for (int frame = 0; frame < Math.Round(seconds / FrameLength) && !Engine.QuitRequested; frame++)
                {
                    Engine.Frame(FrameLength);
                }
                break;
            // The key is only queued here; Input.GetKeyDown sees it during the next frame, so a
            // following wait is needed for it to take effect.
            case "key" when name != null:
                if (Enum.TryParse(name, out KeyCode key)) Engine.Press(key);
                else Console.WriteLine($"unknown key: {name}");
                break;
            case "click" when name != null:
                // A Button has its onClick invoked. Any other object gets OnMouseDown, which
                // reaches only those of its scripts that define that method.
                Act(name, index, target =>
                {
                    Button button = target.GetComponent<Button>();
                    if (button != null) button.onClick?.Invoke();
                    else target.SendMessage("OnMouseDown");
                });
                break;
            case "hover" when name != null:
                Act(name, index, target =>
                {
                    // PointerOverUI is set before the messages go out, so a pointer-over-UI check
                    // made inside these handlers already sees the hovered object.
                    Engine.PointerOverUI = IsUI(target);
                    target.SendMessage("OnMouseEnter");
                    // Both the mouse form and the pointer-event form are sent, so scripts written
                    // for either one respond.
                    target.SendMessage("OnPointerEnter", new PointerEventData(EventSystem.current));
                });
                break;
            case "leave" when name != null:
                Act(name, index, target =>
                {
                    // Leaving clears the flag whatever was hovered before.
                    Engine.PointerOverUI = false;
                    target.SendMessage("OnMouseExit");
                    target.SendMessage("OnPointerExit", new PointerEventData(EventSystem.current));
                });
                break;
            case "show" when name == null:
                Console.WriteLine($"scene: {SceneManager.GetActiveScene().name}");
                // Only live, active objects are listed, so texts under a hidden panel do not
                // appear until that panel is activated.
                foreach (GameObject shown in Engine.LiveObjects().Where(o => o.GetComponent<Text>() != null))
                {
                    Console.WriteLine($"{shown.name}: {shown.GetComponent<Text>().text}");
                }
                break;
            case "show":
                // The bracketed numbers printed here are the indexes that click, hover and leave
                // accept.
                var found = Engine.LiveObjects().Where(o => o.name == name).ToList();
                if (found.Count == 0) Console.WriteLine($"no object named {name}");
                for (int n = 0; n < found.Count; n++)
                {
                    Vector3 p = found[n].transform.position;
                    Console.WriteLine(string.Format(CultureInfo.InvariantCulture, "{0} [{1}] ({2:0.00}, {3:0.00}, {4:0.00})", name, n, p.x, p.y, p.z));
                }
                break;
            default:
                Console.WriteLine($"unknown command: {line}");
                break;
        }
    }

    /// <summary>The index-th live, active object of that name, or null.</summary>
    public static GameObject Find(string name, int index = 0)
    {
        // The index counts only live, active matches in creation order; a negative index makes
        // Skip keep all matches, so it acts as 0.
        return Engine.LiveObjects().Where(o => o.name == name).Skip(index).FirstOrDefault();
    }

    private static void Act(string name, int index, Action<GameObject> action)
    {
        GameObject target = Find(name, index);
        // A missing target only prints a message, so a script of commands keeps running.
        if (target == null) Console.WriteLine($"no object named {name} [{index}]");
        else action(target);
    }

    private static bool IsUI(GameObject target)
    {
        // An object counts as UI if it has a Text, an Image, or any component that implements
        // IPointerEnterHandler.
        return target.GetComponent<Text>() != null || target.GetComponent<Image>() != null || target.GetComponent<IPointerEnterHandler>() != null;
    }

    private static void Build(Scene scene)
    {
        // Scenes with other names are loaded with nothing built.
        if (scene.name == "MainMenu") BuildMainMenu();
        else if (scene.name == "Game") BuildGame();
    }

    private static void BuildMainMenu()
    {
        Make("Main Camera").AddComponent<Camera>();
        SceneFader fader = Fader();
        MainMenu menu = Make("MainMenu", null, "MAIN MENU").AddComponent<MainMenu>();
        menu.sceneFader = fader;
        // Each button is a child named after its label, so "click Play" finds it.
        MakeButton("Play", menu.transform, menu.Play);
        MakeButton("Quit", menu.transform, menu.Quit);
        for (int i = 0; i < 2; i++)
        {
            GameObject sheep = Make("MenuSheep");
            // i = 0 puts the first sheep at x = -1 and i = 1 puts the second at x = 1; only the
            // second one runs.
            sheep.transform.position = new Vector3(i * 2 - 1, 0, 0);
            // The Animator goes on first because AddComponent runs Awake at once on a scene
            // object, so it is already present if the script looks for it in Awake.
            sheep.AddComponent<Animator>();
            sheep.AddComponent<SheepWalkMainMenu>().isRunning = i == 1;
        }
    }

    private static void BuildGame()
    {
        Make("Main Camera").AddComponent<Camera>().gameObject.AddComponent<CameraController>();

        MapGenerator map = Make("MapGenerator").AddComponent<MapGenerator>();
        map.tilePrefab = Prefab("Tile").transform;
        map.pathTilePrefab = Prefab("PathTile").transform;
        map.startTilePrefab = Prefab("StartTile").transform;
        map.endTilePrefab = Prefab("EndTile").transform;
        map.obstaclePrefab = Prefab("Obstacle").transform;
        GameObject towerBase = Prefab("TowerBase");
        towerBase.transform.position = new Vector3(0, 0.5f, 0);
        towerBase.AddComponent<Collider>();
        TowerBase baseScript = towerBase.AddComponent<TowerBase>();
        baseScript.hoverColor = new Color(0.8f, 0.8f, 0.8f, 1f);
        baseScript.notEnoughMoneyColor = new Color(1f, 0f, 0f, 1f);
        baseScript.positionOffset = new Vector3(0, 0.5f, 0);
        map.towerBasePrefab = towerBase.transform;
        map.mapSize = new Vector2(10, 10);
        map.tileOffset = 0.1f;
        map.timeToWait = 0f;

        GameManager gameManager = Make("GameManager").AddComponent<GameManager>();
        SceneFader fader = Fader();

        GameObject gameOverPanel = Make("GameOverPanel", null, "GAME OVER");
        GameOver gameOver = gameOverPanel.AddComponent<GameOver>();
        gameOver.sceneFader = fader;
        gameOver.gameManager = gameManager;
        MakeButton("Retry", gameOverPanel.transform, gameOver.Retry);
        MakeButton("Menu", gameOverPanel.transform, gameOver.Menu);
        GameObject completePanel = Make("LevelCompletePanel", null, "LEVEL COMPLETE");
        GameCompleted completed = completePanel.AddComponent<GameCompleted>();
        completed.sceneFader = fader;
        completed.gameManager = gameManager;
        MakeButton("Menu", completePanel.transform, completed.Menu);
        gameManager.gameOverUI = gameOverPanel;
        gameManager.completeLevelUI = completePanel;

        SpawnSystem spawn = Make("SpawnSystem").AddComponent<SpawnSystem>();
        spawn.mapGenerator = map;
        spawn.gameManager = gameManager;
        spawn.wavesSurvivedText = Make("WavesSurvived", gameOverPanel.transform, "").GetComponent<Text>();
        spawn.creepsSurvivedText = Make("SheepSurvived", gameOverPanel.transform, "").GetComponent<Text>();
        GameObject sheep = Prefab("Sheep");
        // Instantiate copies the tag, so every spawned sheep carries "Creep" as well.
        sheep.tag = "Creep";
        sheep.AddComponent<Animator>();
        sheep.AddComponent<Collider>();
        Creep creep = sheep.AddComponent<Creep>();
        // An unfed sheep lasts 3.3 s, under seven tiles: one that nobody feeds starves on the way
        // across a 10 x 10 map, one fed now and then gets there.
        creep.starveRate = 30f;
        creep.deathEffect = Prefab("DeathEffect");
        // Parenting to a prefab makes the child a prefab too. Because the sheep prefab sits at the
        // origin, the world position (0, 1, 0) becomes an offset one unit above every clone.
        GameObject healthBar = Make("HealthBar", sheep.transform);
        healthBar.transform.position = new Vector3(0, 1, 0);
        // Instantiate redirects this field to each clone's own Image, because it points into the
        // prefab's hierarchy.
        creep.healthBar = healthBar.AddComponent<Image>();
        healthBar.AddComponent<AlignToCamera>();
        spawn.creepPrefab = sheep;
        // The panels stay active while their children and scripts are added and are hidden only
        // here; their child texts then drop out of the live objects as well.
        gameOverPanel.SetActive(false);
        completePanel.SetActive(false);

        TowerBuildingManager buildManager = Make("TowerBuildingManager").AddComponent<TowerBuildingManager>();
        buildManager.buildEffect = Prefab("BuildEffect");
        buildManager.sellEffect = Prefab("SellEffect");

        BuildUI buildUI = Make("BuildUI").AddComponent<BuildUI>();
        buildManager.buildUI = buildUI;
        buildUI.ui = Make("BuildPanel", buildUI.transform, "BUILD");
        buildUI.buildCostFarmer = Make("FarmerCost", buildUI.ui.transform, "").GetComponent<Text>();
        buildUI.buildButtonFarmer = MakeButton("Farmer", buildUI.ui.transform, buildUI.SelectFarmerTower);
        buildUI.buildCostFarmerette = Make("FarmeretteCost", buildUI.ui.transform, "").GetComponent<Text>();
        buildUI.buildButtonFarmerette = MakeButton("Farmerette", buildUI.ui.transform, buildUI.SelectFarmeretteTower);
        buildUI.buildCostDog = Make("DogCost", buildUI.ui.transform, "").GetComponent<Text>();
        buildUI.buildButtonDog = MakeButton("Dog", buildUI.ui.transform, buildUI.SelectDogTower);
        GameObject food = Prefab("Food");
        food.AddComponent<Food>().impactEffect = Prefab("ImpactEffect");
        // The towers cost 100, 150 and 75; all farmer towers share the one Food prefab.
        buildUI.farmerTower = Blueprint("FarmerTower", 100, tower => tower.foodPrefab = food);
        buildUI.farmeretteTower = Blueprint("FarmeretteTower", 150, tower =>
        {
            tower.useWater = true;
            tower.waterSprayEffect = Prefab("WaterSpray");
        });
        buildUI.dogTower = Blueprint("DogTower", 75, tower =>
        {
            tower.bark = true;
            tower.barkEffect = Prefab("BarkEffect");
        });
        buildUI.ui.SetActive(false);

        GameInfo info = Make("GameInfo").AddComponent<GameInfo>();
        info.moneyText = Make("Money", info.transform, "").GetComponent<Text>();
        info.waveCountdownText = Make("WaveCountdown", info.transform, "").GetComponent<Text>();
        info.waveNumberText = Make("WaveNumber", info.transform, "").GetComponent<Text>();
        info.livesText = Make("Lives", info.transform, "").GetComponent<Text>();

        PauseMenu pause = Make("PauseMenu").AddComponent<PauseMenu>();
        pause.menuSceneName = "MainMenu";
        pause.sceneFader = fader;
        pause.gameManager = gameManager;
        pause.UI = Make("PausePanel", pause.transform, "PAUSED");
        MakeButton("Continue", pause.UI.transform, pause.Toggle);
        MakeButton("Retry", pause.UI.transform, pause.Retry);
        MakeButton("Menu", pause.UI.transform, pause.Menu);
        pause.UI.SetActive(false);

        Make("EventSystem").AddComponent<EventSystem>();
    }

    /// <summary>
    /// Builds a tower prefab with an Animator, a Collider, a Tower and a FeedPoint child one unit
    /// up, then lets setup fill in the fields of that tower type.
    /// </summary>
    private static TowerBlueprint Blueprint(string name, int cost, Action<Tower> setup)
    {
        GameObject prefab = Prefab(name);
        prefab.AddComponent<Animator>();
        prefab.AddComponent<Collider>();
        Tower tower = prefab.AddComponent<Tower>();
        // Because FeedPoint is a child of the prefab, each clone's feedPoint is redirected to that
        // clone's own child.
        tower.feedPoint = Make("FeedPoint", prefab.transform).transform;
        tower.feedPoint.position = new Vector3(0, 1, 0);
        setup(tower);
        return new TowerBlueprint { prefab = prefab, cost = cost };
    }

    private static SceneFader Fader()
    {
        SceneFader fader = Make("SceneFader").AddComponent<SceneFader>();
        fader.img = fader.gameObject.AddComponent<Image>();
        // The curve runs straight from (0, 0) to (1, 1) and holds its end values outside that
        // range, so Evaluate(0.5) gives 0.5 and Evaluate(2) gives 1.
        fader.curve = new AnimationCurve(new Keyframe(0, 0), new Keyframe(1, 1));
        return fader;
    }

    /// <summary>A blank placeholder with a renderer, kept out of the scene for Instantiate.</summary>
    private static GameObject Prefab(string name)
    {
        GameObject prefab = Engine.Prefab(name);
        // Each clone gets its own copy of the Renderer's Material, so changing one clone's colour
        // leaves the others unchanged.
        prefab.AddComponent<Renderer>();
        return prefab;
    }

    private static GameObject Make(string name, Transform parent = null, string label = null)
    {
        var made = new GameObject(name);
        // The parent setter keeps the new object's world position at the origin, so a child sits
        // at its parent's position only when the parent is at the origin.
        if (parent != null) made.transform.parent = parent;
        if (label != null) made.AddComponent<Text>().text = label;
        return made;
    }

    private static Button MakeButton(string name, Transform parent, Action onClick)
    {
        Button button = Make(name, parent, name).AddComponent<Button>();
        button.onClick = onClick;
        return button;
    }
}
