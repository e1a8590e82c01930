using UnityEngine;
using UnityEngine.SceneManagement;

/// <summary>
/// As soon as its object starts, it loads build index 0 and unloads index 1.
/// </summary>
public class Restart : MonoBehaviour
{
    // Start is called before the first frame update
    void Start()
    {
       //Starts the game entirely again with all scenes again.
        SceneManager.LoadScene(0);
        SceneManager.SetActiveScene(SceneManager.GetSceneByBuildIndex(0));
        SceneManager.UnloadSceneAsync(SceneManager.GetSceneByBuildIndex(1));
      

    }

    // Update is called once per frame
    void Update()
    {
        
    }
}
