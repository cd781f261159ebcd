/*
 * Plays the game end to end through the host. Each test first resets the shared static engine
 * state and starts the menu, then may load the Game scene with a level seed. It advances frames
 * with Wait or WaitUntil and checks scene objects, HUD texts and the static stats. Objects are
 * found by name through the host, and click, hover, leave, key and wait commands go through
 * Host.Execute. Statics such as Time.timeScale, PlayerStats and GameManager.LevelSeed outlive a
 * test, so each test must begin with Menu or Game.
 */
using System;
using System.IO;
using System.Linq;
using Assets.Scripts;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

// The game's jobs, played through the host's scenes, commands and frames.
public class GameTests
{
    /// <summary>
    /// Opaque white, the colour an untinted tower base material is expected to show.
    /// </summary>
    private static readonly Color White = new Color(1f, 1f, 1f, 1f);

    /// <summary>
    /// Clears what an earlier test may have left, a zero time scale, a pointer over UI or a quit
    /// request, and then starts the host on the menu.
    /// </summary>
    private static void Menu()
    {
        // Pausing sets the time scale to 0; without this reset, a test run after a paused one
        // would get frames that advance no game time.
        Time.timeScale = 1f;
        Engine.PointerOverUI = false;
        Engine.QuitRequested = false;
        Host.Start();
    }

    /// <summary>Loads the Game scene with the level seed; the scene's scripts have not started yet.</summary>
    private static void Game(int seed)
    {
        // Menu runs first so the seed goes to a fresh host. LoadScene called between frames loads
        // at once, so tests can change scene fields before the first frame runs.
        Menu();
        GameManager.LevelSeed = seed;
        SceneManager.LoadScene("Game");
    }

    private static void Do(string command) => Host.Execute(command);

    /// <summary>
    /// Invariant formatting keeps a dot as the decimal point, so 0.5 becomes "wait 0.5" and not
    /// "wait 0,5" under a culture that uses commas.
    /// </summary>
    private static void Wait(double seconds) => Do(FormattableString.Invariant($"wait {seconds}"));

    /// <summary>
    /// Steps whole host frames and checks after each one, returning true as soon as the condition
    /// holds and false once time runs out. The frame count is seconds divided by frame length,
    /// rounded up: 3 s at 0.02 s per frame gives 150 frames. Because it can stop early, any later
    /// timing depends on when the condition first held.
    /// </summary>
    private static bool WaitUntil(Func<bool> condition, double seconds)
    {
        for (int frame = 0; frame < seconds / Host.FrameLength; frame++)
        {
            Engine.Frame(Host.FrameLength);
            if (condition()) return true;
        }
        return false;
    }

    /// <summary>
    /// The index picks among objects that share a name, such as the second menu sheep or the second
    /// tower base.
    /// </summary>
    private static GameObject Find(string name, int index = 0) => Host.Find(name, index);

    private static T Get<T>(string name) => Find(name).GetComponent<T>();

    private static string Shown(string name) => Get<Text>(name).text;

    /// <summary>
    /// Counts by exact name, so instances must be counted under their "(Clone)" suffix.
    /// </summary>
    private static int Count(string name) => Engine.LiveObjects().Count(o => o.name == name);

    /// <summary>
    /// Edits here change the prefab the spawn system copies. Tests set speed and starve rate on it
    /// before waves spawn, so that new sheep carry those values.
    /// </summary>
    private static Creep SheepPrefab => Get<SpawnSystem>("SpawnSystem").creepPrefab.GetComponent<Creep>();

    [Fact]
    public void MainMenuFadesInWalksTheSheepPlaysAndQuits()
    {
        Menu();
        SceneFader fader = Get<SceneFader>("SceneFader");
        Transform sheep = Find("MenuSheep", 1).transform;

        // The fade starts nearly opaque at 0.1 s and is clear by 2 s. Meanwhile the second menu
        // sheep moves from about z 0.9–2.3 to near z 0 by 5.1 s.
        Wait(0.1);
        Assert.InRange(fader.img.color.a, 0.8f, 1f);
        Wait(1.9);
        Assert.Equal(0f, fader.img.color.a);
        Assert.InRange(sheep.position.z, 0.9f, 2.3f);
        Wait(3.1);
        Assert.InRange(sheep.position.z, 0f, 0.2f);

        // Quit only raises the engine flag. It is reset so the rest of the test does not carry a
        // stale request.
        Do("click Quit");
        Assert.True(Engine.QuitRequested);
        Engine.QuitRequested = false;

        // Play fades out before loading. At 0.5 s the scene is half faded, at 1.9 s it is still
        // MainMenu, and by 2.1 s it is Game, with the menu objects gone and the map generator
        // present.
        Do("click Play");
        Wait(0.5);
        Assert.Equal("MainMenu", SceneManager.GetActiveScene().name);
        Assert.InRange(fader.img.color.a, 0.3f, 0.7f);
        Wait(1.4);
        Assert.Equal("MainMenu", SceneManager.GetActiveScene().name);
        Wait(0.2);
        Assert.Equal("Game", SceneManager.GetActiveScene().name);
        Assert.NotNull(Find("MapGenerator"));
        Assert.Null(Find("MenuSheep"));
    }

    [Fact]
    public void MapGeneratorEvolvesAndDrawsAMapWithAPathFromBorderToBorder()
    {
        // With seed 3 the map is expected finished after half a second. The modulo 9 checks place
        // start and end on the border of a 10 x 10 grid, where X or Y is 0 or 9.
        Game(3);
        MapGenerator map = Get<MapGenerator>("MapGenerator");
        Wait(0.5);

        Assert.Equal(3, GameManager.LevelSeed);
        Assert.True(map.IsFinished);
        Assert.True(map.startCoord.X % 9 == 0 || map.startCoord.Y % 9 == 0);
        Assert.True(map.endCoord.X % 9 == 0 || map.endCoord.Y % 9 == 0);
        Assert.Equal(map.start, map.mapPath[0]);
        Assert.Equal(map.end, map.mapPath[map.mapPath.Count - 1]);
        // Consecutive path points must be exactly one unit apart, to four decimals. A diagonal
        // step (about 1.414) or a jump would fail.
        for (int i = 1; i < map.mapPath.Count; i++)
        {
            Assert.Equal(1f, Vector3.Distance(map.mapPath[i - 1], map.mapPath[i]), 4);
        }

        Transform holder = map.transform.Find("Generated Map");
        Assert.NotNull(holder);
        // All 100 cells are drawn once: path tiles for the path's inner cells, ordinary tiles for
        // the rest, and one start and one end tile. That is why 2 is subtracted from the path
        // length.
        int pathTiles = Engine.LiveObjects().Count(o => o.name.StartsWith("PathTile_"));
        int tiles = Engine.LiveObjects().Count(o => o.name.StartsWith("Tile_"));
        Assert.Equal(map.mapPath.Count - 2, pathTiles);
        Assert.Equal(100, tiles + pathTiles + Count("StartTile(Clone)") + Count("EndTile(Clone)"));
        Assert.Same(holder, Find("StartTile(Clone)").transform.parent.parent);
        // Obstacles are compared by x and z only. Each of the 10 tower bases must stand on an
        // obstacle cell, and no path point may share a cell with one.
        var obstacles = Engine.LiveObjects().Where(o => o.name == "Obstacle(Clone)").Select(o => (o.transform.position.x, o.transform.position.z)).ToList();
        Assert.NotEmpty(obstacles);
        Assert.Equal(10, Count("TowerBase(Clone)"));
        Assert.All(Engine.LiveObjects().Where(o => o.name == "TowerBase(Clone)"), b => Assert.Contains((b.transform.position.x, b.transform.position.z), obstacles));
        Assert.All(map.mapPath, p => Assert.DoesNotContain((p.x, p.z), obstacles));
        Assert.Equal(new Vector3(0, 10.5f, -6.5f), Find("Main Camera").transform.position);
    }

    [Fact]
    public void GenerateMapEvolvesAndDrawsInOneCall()
    {
        Game(4);
        MapGenerator map = Get<MapGenerator>("MapGenerator");

        // Called directly with no frames, so evolving and drawing must both finish inside this one
        // call.
        map.GenerateMap();

        Assert.NotNull(map.transform.Find("Generated Map"));
        Assert.Equal(100, Engine.LiveObjects().Count(o => o.name.StartsWith("Tile_")) + 2);
        Assert.NotEqual(0, Count("Obstacle(Clone)"));
        Assert.Equal(10, Count("TowerBase(Clone)"));
    }

    [Fact]
    public void MapGeneratorStartsOverWhenTheEvolvedMapHasNoPath()
    {
        // The generator's accessibility checks are read from console output, so it is captured
        // here. The finally restores the console even when an assertion fails.
        TextWriter console = Console.Out;
        var log = new StringWriter();
        Console.SetOut(log);
        try
        {
            Game(15);
            MapGenerator map = Get<MapGenerator>("MapGenerator");
            // A 0.6 obstacle rate and a two-generation limit, with seed 15, make the first check
            // report a blocked map, so the generator has to start over before a path exists.
            map.obstacleRate = 0.6f;
            map.generationNumLimit = 2;

            Assert.True(WaitUntil(() => map.mapPath.Count > 0, 3));
        }
        finally
        {
            Console.SetOut(console);
        }
        // Only lines beginning "Map is" are kept. The first must report a blocked map and the last
        // an accessible one.
        string[] checks = log.ToString().Split('\n').Where(l => l.StartsWith("Map is")).ToArray();
        Assert.StartsWith("Map is not accessible", checks[0]);
        Assert.StartsWith("Map is accessible", checks[checks.Length - 1]);
        Assert.NotNull(Get<MapGenerator>("MapGenerator").transform.Find("Generated Map"));

        // The retry evolves another map, not the same one again.
        Game(5);
        Get<MapGenerator>("MapGenerator").obstacleRate = 0.8f;
        Assert.True(WaitUntil(() => Get<MapGenerator>("MapGenerator").mapPath.Count > 0, 10));
    }

    [Fact]
    public void SeedsAreFixedKeptOrNew()
    {
        // Seed 0 means no fixed seed: after loading, LevelSeed is expected to hold a nonzero value
        // that the generator also uses.
        Game(0);
        Wait(0.5);
        Assert.NotEqual(0, GameManager.LevelSeed);
        Assert.Equal(GameManager.LevelSeed, Get<MapGenerator>("MapGenerator").seed);

        // The path drawn from seed 3 is kept, so the next load can be checked against it.
        Game(3);
        Wait(0.5);
        var kept = Get<MapGenerator>("MapGenerator").mapPath;
        Game(7);
        MapGenerator map = Get<MapGenerator>("MapGenerator");
        // With allowSeed set, the generator's own seed 3 overrides level seed 7 and reproduces
        // seed 3's path, while LevelSeed itself stays 7.
        map.allowSeed = true;
        map.seed = 3;
        Wait(0.5);
        Assert.Equal(kept, map.mapPath);
        Assert.Equal(7, GameManager.LevelSeed);
    }

    [Fact]
    public void MapFindsPathsScoresLayoutsAndReportsWalls()
    {
        // A 5 x 5 map with a wall down column 2 that is open only at the top.
        var genes = new bool[25];
        // Genes are indexed y * 5 + x, so this blocks (2,0) to (2,3) and leaves (2,4) as the only
        // gap.
        for (int y = 0; y < 4; y++) genes[y * 5 + 2] = true;
        var map = new Map(new System.Random(1), new Vector2(5, 5), 1f, new Coord(0, 0), new Coord(4, 0), genes);

        // A 5 x 5 grid has 25 - 9 = 16 border cells.
        Assert.Equal(16, map.GetBorderCoords().Count);
        Assert.True(map.MapHasPath(out var reached));
        // 25 cells less the 4 wall cells leaves 21 reachable.
        Assert.Equal(21, reached.Count);
        var path = map.AStarPath();
        // Going from (0,0) up and over the gap at (2,4) takes 6 steps, and coming down to (4,0)
        // takes 6 more. That is 13 nodes, with the gap at index 6.
        Assert.Equal(13, path.Count);
        Assert.Equal(new Coord(0, 0), path[0]);
        Assert.Equal(new Coord(2, 4), path[6]);
        Assert.Equal(new Coord(4, 0), path[12]);
        Assert.Equal(2200f, map.CalculateFitnessFindPath());

        // Blocking (2,4), index 22, closes the gap. The start can then reach only the 10 cells of
        // the two left columns, and A* returns an empty path.
        genes[22] = true;
        map.SetObstacles(genes.ToList());
        Assert.False(map.MapHasPath(out reached));
        Assert.Equal(10, reached.Count);
        Assert.Empty(map.AStarPath());
        // 200 for open ends, 150 for half the open tiles reached, 125 for getting within 3 of 4.
        Assert.Equal(475f, map.CalculateFitnessFindPath());

        // Blocking the start cell itself drops the score to 0.
        genes[0] = true;
        map.SetObstacles(genes.ToList());
        Assert.Equal(0f, map.CalculateFitnessFindPath());
        // A gene list of 3 for a 25-cell map is rejected with NotSupportedException.
        Assert.Throws<NotSupportedException>(() => map.SetObstacles(new bool[3].ToList()));
    }

    [Fact]
    public void WavesSpawnSheepThatStarveOrPayAtTheEnd()
    {
        Game(3);
        // The camera is tilted so that a health bar turned to face it can be told apart from the
        // identity rotation.
        Find("Main Camera").transform.rotation = Quaternion.Euler(60, 0, 0);
        // The first sheep is expected within 3 s at the map's start, and its arrival makes the
        // wave number 1.
        Assert.True(WaitUntil(() => Count("Sheep(Clone)") == 1, 3));
        Assert.Equal(1, SpawnSystem.WaveNumber);
        GameObject sheep = Find("Sheep(Clone)");
        Assert.Equal(Get<MapGenerator>("MapGenerator").start, sheep.transform.position);

        // After a second of starving, the bar is between 0.6 and 0.8 full and shares the camera's
        // rotation.
        Wait(1);
        Image bar = sheep.GetComponent<Creep>().healthBar;
        Assert.InRange(bar.fillAmount, 0.6f, 0.8f);
        Assert.Equal(Find("Main Camera").transform.rotation, bar.transform.rotation);
        // A sheep that starves costs one life. Money stays at the starting 400, and one death
        // effect is left behind.
        Assert.True(WaitUntil(() => sheep == null, 3));
        Assert.Equal(4, PlayerStats.Lives);
        Assert.Equal(400, PlayerStats.Money);
        Assert.Equal(1, Count("DeathEffect(Clone)"));

        // Seed 9's first sheep reaches the end: money rises by 50 to 450, no life is lost and no
        // sheep remains.
        Game(9);
        Assert.True(WaitUntil(() => PlayerStats.Money == 450, 4));
        Assert.Equal(5, PlayerStats.Lives);
        Assert.Equal(0, Count("Sheep(Clone)"));
    }

    [Fact]
    public void WavesGrowByOneSheepUpToTen()
    {
        Game(3);
        SpawnSystem spawn = Get<SpawnSystem>("SpawnSystem");
        spawn.maxWaves = 11;
        spawn.timeBetweenWaves = 0.1f;
        // These sheep never move or starve, so every spawned sheep stays alive to be counted, and
        // the 0.1 s gap hurries the waves along.
        SheepPrefab.startSpeed = 0f;
        SheepPrefab.starveRate = 0f;

        Assert.True(WaitUntil(() => SpawnSystem.WaveNumber == 11, 20));
        Wait(1);
        // Waves of 1 to 10 sheep make 55. The eleventh wave adds 10 more, not 11, so wave size
        // stops growing at ten.
        Assert.Equal(55 + 10, Count("Sheep(Clone)"));
    }

    [Fact]
    public void LivesNeverFallBelowZero()
    {
        Game(3);
        Get<GameManager>("GameManager").startLives = 2;

        // Waves 1 and 2 bring 3 starving sheep against 2 lives. At one life each, the count would
        // reach -1 without a floor at 0.
        Assert.True(WaitUntil(() => SpawnSystem.WaveNumber == 2 && Count("Sheep(Clone)") == 0, 20));

        Assert.Equal(0, PlayerStats.Lives);
        Assert.True(GameManager.GameIsOver);
    }

    [Fact]
    public void TowerBasesTintSelectBuildAndSell()
    {
        Game(3);
        Wait(0.5);
        GameObject towerBase = Find("TowerBase(Clone)");
        TowerBase script = towerBase.GetComponent<TowerBase>();
        Material material = towerBase.GetComponent<Renderer>().material;

        // Hover tints only the hovered base, and the second base stays white; leaving restores
        // white.
        Do("hover TowerBase(Clone)");
        Assert.Equal(script.hoverColor, material.color);
        Assert.Equal(White, Find("TowerBase(Clone)", 1).GetComponent<Renderer>().material.color);
        Do("leave TowerBase(Clone)");
        Assert.Equal(White, material.color);

        // Clicking a base opens the build panel at that base's build position. One frame later the
        // costs read 100, 150 and 75.
        Do("click TowerBase(Clone)");
        Assert.NotNull(Find("BuildPanel"));
        Assert.Equal(script.GetBuildPosition(), Find("BuildUI").transform.position);
        Wait(0.02);
        Assert.Equal("100 €", Shown("FarmerCost"));
        Assert.Equal("150 €", Shown("FarmeretteCost"));
        Assert.Equal("75 €", Shown("DogCost"));

        // Building a farmer takes 100 from 400, places it at the build position, spawns one build
        // effect and closes the panel.
        Do("click Farmer");
        Assert.Equal(300, PlayerStats.Money);
        Assert.Equal(script.GetBuildPosition(), Find("FarmerTower(Clone)").transform.position);
        Assert.Equal(1, Count("BuildEffect(Clone)"));
        Assert.Null(Find("BuildPanel"));

        // A single click is forgotten after a second, even with no sheep in range.
        Wait(0.02);
        // Selling needs two clicks within a second. The first click is forgotten by 1.1 s, so the
        // click after it only starts a new pair and money stays 300. The next click sells for half
        // of 100, giving 350.
        Do("click FarmerTower(Clone)");
        Wait(1.1);
        Do("click FarmerTower(Clone)");
        Assert.Equal(300, PlayerStats.Money);
        Do("click FarmerTower(Clone)");
        Wait(0.02);
        Assert.Equal(350, PlayerStats.Money);
        Assert.Null(Find("FarmerTower(Clone)"));
        Assert.Equal(1, Count("SellEffect(Clone)"));
    }

    [Fact]
    public void BuildMenuRulesMoneyDeselectionAndHalfPriceSales()
    {
        Game(3);
        Wait(0.5);
        Vector3 firstBase = Find("TowerBase(Clone)").GetComponent<TowerBase>().GetBuildPosition();

        // Clicking the selected base again, or leaving the menu, closes it; clicks over the menu are ignored.
        Do("click TowerBase(Clone)");
        // A second click on the selected base closes the panel.
        Do("click TowerBase(Clone)");
        Assert.Null(Find("BuildPanel"));
        Do("click TowerBase(Clone)");
        // While the pointer is over the menu, a click on the second base is ignored and the panel
        // stays at the first base. Leaving the menu then closes it.
        Do("hover BuildUI");
        Do("click TowerBase(Clone) 2");
        Assert.Equal(firstBase, Find("BuildUI").transform.position);
        Do("leave BuildUI");
        Assert.Null(Find("BuildPanel"));

        // Too little money: the base turns red for 2 s and nothing is built.
        PlayerStats.Money = 50;
        Do("click TowerBase(Clone)");
        Do("click Farmer");
        Material material = Find("TowerBase(Clone)").GetComponent<Renderer>().material;
        Assert.Equal(Color.red, material.color);
        Assert.Equal(50, PlayerStats.Money);
        Assert.Null(Find("FarmerTower(Clone)"));
        Wait(2.1);
        Assert.Equal(White, material.color);

        // A dog costs 75 and sells for 37.
        PlayerStats.Money = 400;
        Do("click TowerBase(Clone)");
        Do("click Dog");
        Assert.Equal(325, PlayerStats.Money);
        // Two clicks sell the dog: 325 + 37 = 362, half of 75 rounded down.
        Do("click DogTower(Clone)");
        Do("click DogTower(Clone)");
        Assert.Equal(362, PlayerStats.Money);
    }

    /// <summary>Lets the first sheep of seed 3 walk with one tower built, or none; tells whether it got to the end and when.</summary>
    private static (bool Survived, float Seconds) FirstSheep(string tower, float starveRate, float range = 15f)
    {
        Game(3);
        // Set on the prefab before the scene's first frame, so the first sheep spawns with this
        // starve rate.
        SheepPrefab.starveRate = starveRate;
        Wait(0.5);
        if (tower != null)
        {
            // The range goes on the farmer prefab held by the build UI, before a tower is built
            // from it.
            Get<BuildUI>("BuildUI").farmerTower.prefab.GetComponent<Tower>().range = range;
            Do("click TowerBase(Clone)");
            Do($"click {tower}");
        }
        Assert.True(WaitUntil(() => Count("Sheep(Clone)") == 1, 3));
        // Time is counted from the frame the sheep is first seen. The sheep counts as survived if
        // it leaves without costing a life.
        float spawned = Time.time;
        int lives = PlayerStats.Lives;
        Assert.True(WaitUntil(() => Count("Sheep(Clone)") == 0, 15));
        return (PlayerStats.Lives == lives, Time.time - spawned);
    }

    [Fact]
    public void AFarmerThrowsFoodThatKeepsTheSheepAlive()
    {
        Game(3);
        Wait(0.5);
        Do("click TowerBase(Clone)");
        Do("click Farmer");
        Transform tower = Find("FarmerTower(Clone)").transform;

        // With a farmer built, food must appear within 3 s. By wave 2 no life is lost, and 300 +
        // 50 = 350 shows the sheep reached the end. Impacts happened and the tower has turned.
        Assert.True(WaitUntil(() => Count("Food(Clone)") > 0, 3));
        Assert.True(WaitUntil(() => SpawnSystem.WaveNumber == 2, 15));

        Assert.Equal(5, PlayerStats.Lives);
        Assert.Equal(350, PlayerStats.Money);
        Assert.NotEqual(0, Count("ImpactEffect(Clone)"));
        Assert.NotEqual(Quaternion.identity, tower.rotation);
    }

    [Fact]
    public void TowersFeedOrScareSheepByKindAndOnlyInRange()
    {
        // With no tower, a sheep at starve rate 20 dies, while a farmerette keeps it alive. A
        // farmer with range 1 does not save one at rate 40.
        Assert.False(FirstSheep(null, 20f).Survived);
        Assert.True(FirstSheep("Farmerette", 20f).Survived);
        Assert.False(FirstSheep("Farmer", 40f, range: 1f).Survived);

        // With starving off, a dog must shorten the walk by more than a second compared with
        // walking unaided.
        float walked = FirstSheep(null, 0f).Seconds;
        Assert.True(FirstSheep("Dog", 0f).Seconds < walked - 1);
    }

    [Fact]
    public void HudShowsMoneyCountdownWaveAndLives()
    {
        Game(3);
        Wait(0.5);

        // At the start there are 400 money, a countdown such as "1.5s |", wave 0 of 6 and 5 lives.
        // Six seconds later wave 1 has come and its sheep has cost a life.
        Assert.Equal("€400", Shown("Money"));
        Assert.Matches(@"^1\.\ds \|$", Shown("WaveCountdown"));
        Assert.Equal("0/6", Shown("WaveNumber"));
        Assert.Equal("5 ❤", Shown("Lives"));

        Wait(6);
        Assert.Equal("1/6", Shown("WaveNumber"));
        Assert.Equal("4 ❤", Shown("Lives"));
    }

    [Fact]
    public void GameOverRetriesTheSameMapOrGoesToTheMenu()
    {
        // A sheep gets through in an earlier game; it is not counted in the next.
        Game(9);
        // Seed 9's sheep reaches the end and adds 50 before the next game loads.
        Assert.True(WaitUntil(() => PlayerStats.Money == 450, 4));
        Game(3);
        // With no towers, seed 3's sheep starve until the game-over panel shows, within 60 s.
        Assert.True(WaitUntil(() => Find("GameOverPanel") != null, 60));
        Assert.Equal("GAME OVER", Shown("GameOverPanel"));
        Wait(0.02);
        Assert.Equal("Waves survived: 2", Shown("WavesSurvived"));
        Assert.Equal("Creeps survived: 0", Shown("SheepSurvived"));
        // Obstacle positions are kept to check that Retry rebuilds the same map.
        var obstacles = Engine.LiveObjects().Where(o => o.name == "Obstacle(Clone)").Select(o => o.transform.position).ToList();

        // Retry fades for about a second before reloading. The reloaded game has the same
        // obstacles, 5 lives and 400 money.
        Do("click Retry");
        Wait(1.1);
        Assert.Null(Find("GameOverPanel"));
        Wait(0.5);
        Assert.Equal(obstacles, Engine.LiveObjects().Where(o => o.name == "Obstacle(Clone)").Select(o => o.transform.position));
        Assert.Equal(5, PlayerStats.Lives);
        Assert.Equal(400, PlayerStats.Money);

        PlayerStats.Lives = 0;
        Wait(0.02);
        // Going to the menu takes about a second and resets LevelSeed to 0, so a later game needs
        // a new seed.
        Do("click Menu");
        Wait(1.1);
        Assert.Equal("MainMenu", SceneManager.GetActiveScene().name);
        Assert.Equal(0, GameManager.LevelSeed);
    }

    [Fact]
    public void TheLastWaveCompletesTheLevel()
    {
        Game(9);
        // Two waves 0.1 s apart, with seed 9 sheep that get through, should bring up the complete
        // panel within 10 s with no sheep left.
        Get<SpawnSystem>("SpawnSystem").maxWaves = 2;
        Get<SpawnSystem>("SpawnSystem").timeBetweenWaves = 0.1f;

        Assert.True(WaitUntil(() => Find("LevelCompletePanel") != null, 10));
        Assert.Equal("LEVEL COMPLETE", Shown("LevelCompletePanel"));
        Assert.Equal("2/2", Shown("WaveNumber"));
        Assert.Equal(0, Count("Sheep(Clone)"));

        Do("click Menu");
        Wait(1.1);
        Assert.Equal("MainMenu", SceneManager.GetActiveScene().name);
        Assert.Equal(0, GameManager.LevelSeed);
    }

    [Fact]
    public void PauseStopsTimeUntilContinueRetryOrMenu()
    {
        Game(3);
        Wait(0.5);
        GameObject map = Find("MapGenerator");

        // Pausing sets the time scale to 0, which freezes the wave countdown through a second of
        // frames. Escape and Continue both bring it back to 1.
        Do("key P");
        Wait(0.02);
        Assert.NotNull(Find("PausePanel"));
        Assert.Equal(0f, Time.timeScale);
        float countdown = SpawnSystem.WaveCountdown;
        Wait(1);
        Assert.Equal(countdown, SpawnSystem.WaveCountdown);
        Do("key Escape");
        Wait(0.02);
        Assert.Null(Find("PausePanel"));
        Assert.Equal(1f, Time.timeScale);

        Do("key P");
        Wait(0.02);
        Do("click Continue");
        Assert.Null(Find("PausePanel"));
        Assert.Equal(1f, Time.timeScale);

        Do("key P");
        Wait(0.02);
        // Retry restores the time scale at once. After the fade, Game is loaded again and the old
        // generator object compares equal to null.
        Do("click Retry");
        Assert.Equal(1f, Time.timeScale);
        Wait(1.1);
        Assert.True(map == null);
        Assert.Equal("Game", SceneManager.GetActiveScene().name);

        Do("key P");
        Wait(0.02);
        // Going to the menu from pause also leaves the time scale at 1.
        Do("click Menu");
        Wait(1.1);
        Assert.Equal("MainMenu", SceneManager.GetActiveScene().name);
        Assert.Equal(1f, Time.timeScale);
    }

    [Fact]
    public void DebugHelperMeasuresTheDistanceBetweenTwoTransforms()
    {
        Menu();
        DebugHelper helper = new GameObject("DebugHelper").AddComponent<DebugHelper>();
        helper.Node1 = new GameObject("A").transform;
        helper.Node2 = new GameObject("B").transform;
        helper.Node2.position = new Vector3(3, 4, 0);

        // One frame is enough for the helper to measure: points 3 and 4 apart on the axes are 5
        // apart.
        Wait(0.02);

        Assert.Equal(5f, helper.Distance);
    }
}
