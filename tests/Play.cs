/*
 * Shared helpers for both test classes. Start loads the game and clicks Start. Run joins the
 * screen text that Game.Run returns for each line. The lookups search again on each call, so they
 * still find the new objects after a reload. Tests run one at a time because they share static
 * game and engine state.
 */
using System.Linq;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

// Starts the game and drives it through the example, as a player does.
static class Play {
    public static string Start() {
        Game.Load();
        return Run("click Start", "wait 0.1");
    }

    public static string Run(params string[] lines) => string.Concat(lines.Select(Game.Run));
    public static GameObject Player => GameObject.FindWithTag("Player");
    public static PlayerMovement Movement => Player.GetComponent<PlayerMovement>();
    public static GameController Controller => GameObject.Find("GameController").GetComponent<GameController>();
    public static GameObject[] Named(string name) =>
        Object.FindObjectsOfType<Transform>().Select(t => t.gameObject).Where(o => o.name == name).ToArray();

    public static EnemyFollow Enemy(float x, float z) =>
        Object.Instantiate(Controller.enemy, new Vector3(x, 1, z), Quaternion.identity).GetComponent<EnemyFollow>();

    /// <summary>
    /// Distance in the ground plane, with height ignored.
    /// </summary>
    public static float Flat(Vector3 a, Vector3 b) => Vector3.Distance(new Vector3(a.x, 0, a.z), new Vector3(b.x, 0, b.z));
}
