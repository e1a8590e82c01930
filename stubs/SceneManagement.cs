// Stand-in for the engine's scene management: one scene loaded at a time, built by the host's build list.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine.SceneManagement {
    public struct Scene {
        public int buildIndex { get; internal set; }
        public bool isLoaded => buildIndex >= 0 && buildIndex == SceneManager.active;
    }

    // Every call takes effect at the end of the frame, in the order made.
    public static class SceneManager {
        public static readonly List<Action> buildList = new List<Action>();
        internal static int active = -1;
        static readonly List<Action> pending = new List<Action>();

        public static Scene GetActiveScene() => new Scene { buildIndex = active };
        public static Scene GetSceneByBuildIndex(int buildIndex) => new Scene { buildIndex = buildIndex };

        public static void LoadScene(int sceneBuildIndex) {
            pending.Add(() => {
                Unload(active);
                active = sceneBuildIndex;
                buildList[sceneBuildIndex]();
            });
        }

        public static void UnloadSceneAsync(int sceneBuildIndex) {
            pending.Add(() => Unload(sceneBuildIndex));
        }

        public static void UnloadSceneAsync(Scene scene) {
            UnloadSceneAsync(scene.buildIndex);
        }

        public static void SetActiveScene(Scene scene) {
            pending.Add(() => active = scene.buildIndex);
        }

        /// <summary>
        /// Unloading a scene that is not active does nothing here, and unloading the active one
        /// destroys every live object, whereas Unity removes only that scene's objects.
        /// </summary>
        static void Unload(int buildIndex) {
            if (buildIndex == active) {
                Engine.live.ToList().ForEach(Engine.Kill);
                active = -1;
            }
        }

        internal static void Apply() {
            Action[] ops = pending.ToArray();
            pending.Clear();
            foreach (Action op in ops) {
                op();
            }
        }
    }
}
