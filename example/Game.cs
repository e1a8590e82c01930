// Does the engine's part: builds what the two scenes hold, runs the frames, feeds typed input and prints
// what the screen shows.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Reflection;
using System.Text;
using UnityEngine;
using UnityEngine.InputSystem;
using UnityEngine.SceneManagement;
using UnityEngine.UIElements;

/// <summary>
/// Builds and runs the game's scenes without a renderer. Typed lines become input, waits run
/// frames, and the visible UI, the root objects and the log are printed as text.
/// </summary>
public static class Game {
    /// <summary>
    /// Layer of the ground object. BuildGame turns it into the mask 1 &lt;&lt; 8 = 256 for the
    /// player's ground check, so the two values must stay in step.
    /// </summary>
    public const int GroundLayer = 8;
    /// <summary>
    /// Holds every message logged through Application.logMessageReceived, in order. Screen prints
    /// the list and then empties it.
    /// </summary>
    static readonly List<string> log = new List<string>();

    // Prefabs: made before any scene is loaded.
    static readonly GameObject enemy = Enemy("Enemy", 3, 300), enemy2 = Enemy("Enemy2", 4, 600);
    /// <summary>
    /// Field initializers run before the static constructor's body, so these templates exist before
    /// any scene builder is registered.
    /// </summary>
    static readonly GameObject crystal = Crystal(), trail = Trail();
    /// <summary>
    /// Order matters: BuildGame hands items 0 to 3 to holyFire, taintedFire, cursedFire and
    /// unholyFire, with damage 50, 75, 100 and 150.
    /// </summary>
    static readonly GameObject[] fires = {
        Fire("HolyFire", 50), Fire("TaintedFire", 75), Fire("CursedFire", 100), Fire("UnholyFire", 150)
    };

    /// <summary>
    /// Set by Application.quitting and cleared by Load. Main's loop and the wait command stop once
    /// it is true.
    /// </summary>
    public static bool Ended { get; private set; }

    /// <summary>
    /// The invariant culture makes float.Parse read "0.5", and number formatting write a dot, on
    /// any machine. Builders are added in order, so BuildGame is scene 0, the one Load asks for,
    /// and the Restart object is the next.
    /// </summary>
    static Game() {
        CultureInfo.DefaultThreadCurrentCulture = CultureInfo.CurrentCulture = CultureInfo.InvariantCulture;
        SceneManager.buildList.Add(BuildGame);
        SceneManager.buildList.Add(() => new GameObject("Restart").AddComponent<Restart>());
        // Only the message is kept; the stack trace and the log type are dropped.
        Application.logMessageReceived += (message, stackTrace, type) => log.Add(message);
        Application.quitting += () => Ended = true;
    }

    /// <summary>
    /// Prints the first screen, then answers each input line until the game quits or input ends.
    /// </summary>
    static void Main() {
        Console.Write(Load());
        string line;
        while (!Ended && (line = Console.ReadLine()) != null) {
            Console.Write(Run(line));
        }
    }

    // Starts the program: scene 0 is loaded at the end of a frame, and the next frame brings up the main menu.
    public static string Load() {
        Ended = false;
        SceneManager.LoadScene(0);
        Engine.Frame();
        // Frame multiplies its step by timeScale, so the second frame advances a full 1/60 s
        // whatever value the first frame's scripts left.
        Time.timeScale = 1;
        Engine.Frame();
        return Screen();
    }

    /// <summary>
    /// Commands are words split on spaces. press and hold only queue or set input and print
    /// nothing, while wait runs frames and prints the screen. A command missing its arguments
    /// throws, and a bad number makes float.Parse throw.
    /// </summary>
    public static string Run(string line) {
        // A blank or all-space line gives no words, so FirstOrDefault is null and the null case
        // returns an empty answer.
        string[] words = line.Split(' ', StringSplitOptions.RemoveEmptyEntries);
        switch (words.FirstOrDefault()) {
            case "press":
                Engine.Press(words[1]);
                return "";
            case "hold":
                Engine.Hold(words[1], float.Parse(words[2]), float.Parse(words[3]));
                return "";
            case "click":
                Engine.Click(words[1]);
                return "";
            case "wait":
                // Seconds become frames at 60 per second, rounded: wait 0.5 runs 30 frames, and
                // wait 0.001 runs none and just prints. A quit during the loop stops it early.
                for (int i = 0; i < Math.Round(float.Parse(words[1]) * 60) && !Ended; i++) {
                    Engine.Frame();
                }
                return Screen();
            case null:
                return "";
        }
        return "unknown command: " + line + "\n";
    }

    // The renderer's plain stand-in: displayed texts, bars and images, root objects, then the log, with repeats counted.
    static string Screen() {
        StringBuilder screen = new StringBuilder();
        foreach (UIDocument document in UnityEngine.Object.FindObjectsOfType<UIDocument>()) {
            Show(document.rootVisualElement, screen);
        }
        // Only root objects are listed, each with its world position to two decimals.
        foreach (Transform t in UnityEngine.Object.FindObjectsOfType<Transform>().Where(t => t.parent == null)) {
            screen.AppendLine(t.gameObject.name + " " + t.position);
        }
        // Consecutive repeats are merged: a, a, b prints as "a (x2)" then "b". The same message
        // appearing again later is counted separately.
        for (int i = 0, n; i < log.Count; i += n) {
            for (n = 1; i + n < log.Count && log[i + n] == log[i]; n++) { }
            screen.AppendLine(n > 1 ? log[i] + " (x" + n + ")" : log[i]);
        }
        log.Clear();
        // The blank line marks the end of each screen.
        return screen.AppendLine().ToString();
    }

    static void Show(VisualElement element, StringBuilder screen) {
        // Returning here skips the whole subtree, because the children are never visited.
        if (element.style.display == DisplayStyle.None) {
            return;
        }
        // Arms are tried in order, so an element matching several takes the first. An element with
        // no background image gives null and prints no line of its own.
        string shown = element switch {
            Button button => "[" + button.text + "]",
            TextElement text => text.text,
            ProgressBar bar => bar.value.ToString("F0"),
            _ => element.style.backgroundImage.sprite?.name
        };
        if (shown != null) {
            // A named element prints as "name: value".
            screen.AppendLine(element.name == null ? shown : element.name + ": " + shown);
        }
        foreach (VisualElement child in element.Children()) {
            Show(child, screen);
        }
    }

    static void BuildGame() {
        GameObject ground = new GameObject("Ground") { layer = GroundLayer };
        ground.transform.position = new Vector3(0, -0.5f, 0);
        // The box is centred at y = -0.5 and is 1 tall, so it spans y -1 to 0 and the ground's top
        // is at y = 0.
        ground.AddComponent<BoxCollider>().size = new Vector3(1000, 1, 1000);

        GameObject player = new GameObject("Player") { tag = "Player" };
        // With radius 1, the player's sphere starting at y = 1 touches the ground's top. The
        // GroundCheck child at local y -1 then sits at world y 0, the sphere's lowest point.
        player.transform.position = new Vector3(0, 1, 0);
        player.AddComponent<Rigidbody>().drag = 2;
        player.AddComponent<PlayerInput>();
        player.AddComponent<SphereCollider>().radius = 1;
        Child(player, "Model").AddComponent<Animator>();
        Child(player, "SinBlast").AddComponent<ParticleSystem>();
        GameObject feet = Child(player, "GroundCheck");
        feet.transform.localPosition = new Vector3(0, -1, 0);

        GameObject camera = new GameObject("Main Camera");
        camera.AddComponent<CameraFollow>().target = player.transform;

        PlayerMovement movement = player.AddComponent<PlayerMovement>();
        movement.cam = camera;
        movement.DashRadius = trail;
        // Set reaches private fields by name.
        Set(movement, "groundCheck", feet.transform);
        Set(movement, "ground", (LayerMask)(1 << GroundLayer));
        Set(movement, "holyFire", fires[0]);
        Set(movement, "taintedFire", fires[1]);
        Set(movement, "cursedFire", fires[2]);
        Set(movement, "unholyFire", fires[3]);

        GameObject controller = new GameObject("GameController");
        GameController game = controller.AddComponent<GameController>();
        game.player = player;
        // The controller receives the templates' transforms, not live scene objects.
        game.crystal = crystal.transform;
        game.enemy = enemy.transform;
        game.enemy2 = enemy2.transform;
        controller.AddComponent<UiHandler>();
        // If no UI file is found, Resources.Load returns null.
        controller.AddComponent<UIDocument>().visualTreeAsset = Resources.Load<VisualTreeAsset>("UI");
    }

    static GameObject Enemy(string name, float speed, float health) {
        GameObject o = new GameObject(name) { tag = "Enemy" };
        EnemyFollow follow = o.AddComponent<EnemyFollow>();
        follow.speed = speed;
        follow.attackRange = 3;
        follow.health = health;
        o.AddComponent<Animator>();
        o.AddComponent<SphereCollider>().radius = 1;
        GameObject rage = Child(o, "RageParticles");
        rage.tag = "Enemy";
        // When played, the rage particles hit colliders within 5 units.
        rage.AddComponent<ParticleSystem>().reach = 5;
        return o;
    }

    static GameObject Crystal() {
        GameObject o = new GameObject("Crystal");
        o.AddComponent<Score>().score = 50;
        o.AddComponent<Rigidbody>();
        SphereCollider c = o.AddComponent<SphereCollider>();
        c.isTrigger = true;
        return o;
    }

    static GameObject Fire(string name, float damage) {
        GameObject o = new GameObject(name) { tag = "Friendly" };
        projectile shot = o.AddComponent<projectile>();
        Set(shot, "speed", 15f);
        Set(shot, "rotationSpeed", 2f);
        Set(shot, "focusDistance", 10f);
        Set(shot, "damage", damage);
        o.AddComponent<Rigidbody>().useGravity = false;
        SphereCollider c = o.AddComponent<SphereCollider>();
        c.isTrigger = true;
        c.radius = 0.25f;
        return o;
    }

    // A piece of the dash's fire trail, raised off the ground so that the ground is not what it touches first.
    static GameObject Trail() {
        GameObject o = new GameObject("FireTrail") { tag = "Friendly" };
        o.AddComponent<TimeDamage>();
        BoxCollider c = o.AddComponent<BoxCollider>();
        c.isTrigger = true;
        c.size = new Vector3(2, 2, 2);
        // The box spans y 0.05 to 2.05 above its origin, so when placed at ground level its bottom
        // stays 0.05 above the ground's top.
        c.center = new Vector3(0, 1.05f, 0);
        return o;
    }

    static GameObject Child(GameObject parent, string name) {
        GameObject child = new GameObject(name);
        child.transform.parent = parent.transform;
        // A zero local position puts the child at its parent's world position.
        child.transform.localPosition = Vector3.zero;
        return child;
    }

    /// <summary>
    /// GetField finds only a non-public instance field declared on the target's own type. A wrong
    /// name leaves it null, so the call throws NullReferenceException, and a value of the wrong
    /// type makes SetValue throw ArgumentException.
    /// </summary>
    static void Set(object target, string field, object value) {
        target.GetType().GetField(field, BindingFlags.Instance | BindingFlags.NonPublic).SetValue(target, value);
    }
}
