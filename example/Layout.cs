// The host's part of the scenes: the smallest placement of the game's scripts and the inspector
// values they read. Every other object is a blank lookup that the engine stand-in makes.
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Builds each scene in code and registers the prefabs that Instantiate can copy; nothing else can
/// be instantiated.
/// </summary>
public static class Layout
{
    public static void Register()
    {
        Host.RegisterScene("Loading", Loading);
        Host.RegisterScene("Title", Title);
        Host.RegisterScene("Level", Level);
        Host.RegisterScene("SelectBall", SelectBall);

        Host.RegisterPrefab("Title/btnCell", go =>
        {
            go.AddComponent<Button>();
            go.AddComponent<StageCellButton>();
        });
        Host.RegisterPrefab("Title/SelectBallCell", go =>
        {
            Child(go, "player").AddComponent<MeshRenderer>();
            go.AddComponent<SelectBallCell>();
        });
        // All 30 levels share one layout; {0:D2} pads the number, so i = 7 gives Stage/Level07 and
        // Stage/LevelConfig07.
        for (int i = 1; i <= 30; i++)
        {
            Host.RegisterPrefab(string.Format("Stage/Level{0:D2}", i), Stage);
            Host.RegisterPrefab(string.Format("Stage/LevelConfig{0:D2}", i), StageConfig);
        }
    }

    // A path below go: the engine stand-in makes the objects that are not there yet.
    public static GameObject Child(GameObject go, string path)
    {
        return go.transform.Find(path).gameObject;
    }

    /// <summary>
    /// The tag lets FindWithTag find this object; with no match, FindWithTag would make a new blank
    /// one instead.
    /// </summary>
    private static GameObject Tagged(string name, string tag)
    {
        return new GameObject(name) { tag = tag };
    }

    /// <summary>
    /// Called first by every scene builder: AddComponent awakes a script at once, so
    /// SingletonManager is awoken before the rest of the scene.
    /// </summary>
    private static void Singleton()
    {
        new GameObject("SingletonManager").AddComponent<SingletonManager>();
    }

    private static void Loading()
    {
        Singleton();
        new GameObject("LoadingManager").AddComponent<LoadingManager>();
        new GameObject("Orientation").AddComponent<Orientation>();
    }

    private static void Title()
    {
        Singleton();
        // The RectTransform cast below holds because every GameObject here carries one.
        var canvas = new GameObject("Canvas");
        ((RectTransform)canvas.transform).sizeDelta = new Vector2(1136f, 640f);
        canvas.AddComponent<Animator>();
        canvas.AddComponent<TitleManager>().bgm = new AudioClip { name = "bgm" };
        Child(canvas, "TitleView/MessageDialog").AddComponent<MessageDialog>();
        var stageSelect = Child(canvas, "TitleView/StageSelect").AddComponent<StageSelect>();
        stageSelect.m_NormalColor = new ColorBlock { normalColor = new Color(0.4f, 0.7f, 0.8f) };
        stageSelect.m_HardColor = new ColorBlock { normalColor = new Color(0.9f, 0.6f, 0.2f) };
        stageSelect.m_ExpertColor = new ColorBlock { normalColor = new Color(0.8f, 0.2f, 0.3f) };
        var cart = Child(canvas, "CartView");
        cart.AddComponent<CartControl>();
        Child(cart, "MessageDialog").AddComponent<MessageDialog>();
        new GameObject("Star").AddComponent<Star>();
    }

    private static void Level()
    {
        Singleton();
        Tagged("Result", "Result").AddComponent<ResultControl>();
        Tagged("TrophyProgress", "TrophyProgress").AddComponent<TrophyControl>();
        Tagged("Hud", "Hud").AddComponent<Hud>();

        var player = Tagged("Player", "Player");
        // The ball rests on the floor: the sphere's default radius is 0.5 and the floor spans y
        // -1..0, so a centre at y 0.5 touches y 0.
        player.transform.position = new Vector3(0f, 0.5f, 0f);
        player.AddComponent<Rigidbody>();
        player.AddComponent<SphereCollider>();
        player.AddComponent<MeshRenderer>();
        player.AddComponent<PlayerControl>();

        // Camera.main looks for the active object tagged MainCamera, so the tag is needed.
        var camera = Tagged("Main Camera", "MainCamera");
        camera.AddComponent<Camera>();
        camera.AddComponent<CameraControl>();

        // A 60-unit cube at the origin, reaching 30 units out on each axis.
        Tagged("DeadBox", "DeadBox").AddComponent<BoxCollider>().size = new Vector3(60f, 60f, 60f);

        var manager = new GameObject("GameManager");
        var gameManager = manager.AddComponent<GameManager>();
        gameManager.m_NormalBgm = new AudioClip { name = "m_NormalBgm" };
        gameManager.m_HardBgm = new AudioClip { name = "m_HardBgm" };
        gameManager.m_ExpertBgm = new AudioClip { name = "m_ExpertBgm" };
        gameManager.m_ClearBgm = new AudioClip { name = "m_ClearBgm" };
        manager.AddComponent<InputManager>();
        manager.AddComponent<RecordingManager>();
    }

    private static void SelectBall()
    {
        Singleton();
        new GameObject("SelectBall").AddComponent<SelectBall>();
    }

    // Stage/LevelNN: a container of meshes in the Normal materials, the floor under the ball and
    // the goal trigger.
    private static void Stage(GameObject stage)
    {
        var container = Child(stage, "container");
        string[] materials = { "Normal", "NormalSimple", "NormalObject", "NormalFlat" };
        foreach (var material in materials)
        {
            Child(container, "Mesh" + material).AddComponent<MeshRenderer>().material = Resources.Load<Material>("Material/" + material);
        }
        // Centre -0.5 and height 1 span y -1..0; 20 by 20 spans -10..10 on x and z.
        var floor = Child(container, "MeshNormal").AddComponent<BoxCollider>();
        floor.center = new Vector3(0f, -0.5f, 0f);
        floor.size = new Vector3(20f, 1f, 20f);

        var goal = Child(container, "Goal");
        goal.tag = "Goal";
        // Inside the floor's -10..10 span; y 0.5 lifts the trigger to the ball's height.
        goal.transform.localPosition = new Vector3(6f, 0.5f, 6f);
        goal.AddComponent<BoxCollider>().isTrigger = true;
        goal.AddComponent<Goal>();
    }

    // Stage/LevelConfigNN: the camera's rail of three points and the point it looks at.
    private static void StageConfig(GameObject config)
    {
        // Tagged so FindWithTag finds this copy rather than making a blank one.
        config.tag = "StageConfig";
        var stageConfig = config.AddComponent<StageConfig>();
        stageConfig.lookPath = new[]
        {
            Point(config, "Rail1", new Vector3(0f, 12f, -20f)),
            Point(config, "Rail2", new Vector3(12f, 10f, -12f)),
            Point(config, "Rail3", new Vector3(0f, 9f, -10f)),
        };
        stageConfig.lookTarget = Point(config, "Target", Vector3.zero);
    }

    private static Transform Point(GameObject parent, string name, Vector3 localPosition)
    {
        var point = Child(parent, name).transform;
        point.localPosition = localPosition;
        return point;
    }
}
