/*
 * Handles main-menu buttons: loading the game or tutorial scene, swapping the main and options
 * panels, and quitting. Both scene loads first reset Time.timeScale. If the scene is not in the
 * build list, they log an error instead of loading, but each checks this in its own way.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

public class MenuController : MonoBehaviour
{
    [Header("Scene Names")]
    [SerializeField] private string gameSceneName = "MainScene";
    [SerializeField] private string tutorialSceneName = "TutorialScene";

    [Header("UI Panels (optional)")]
    public GameObject mainPanel;
    public GameObject optionsPanel;

    public void PlayGame()
    {
        // timeScale persists across scene loads, so a menu reached from a paused game would
        // otherwise start the next scene frozen.
        Time.timeScale = 1f;
        if (string.IsNullOrEmpty(gameSceneName))
        {
            Debug.LogError("Game scene name is not set in MenuController!");
            return;
        }

        int buildIndex = -1;
        // Build Settings paths are matched by substring, so "MainScene" finds
        // "Assets/Scenes/MainScene.unity"; the first path that contains the name wins.
        for (int i = 0; i < SceneManager.sceneCountInBuildSettings; i++)
        {
            var path = SceneUtility.GetScenePathByBuildIndex(i);
            if (path.Contains(gameSceneName))
            {
                buildIndex = i;
                break;
            }
        }

        if (buildIndex != -1)
        {
            try
            {
                SceneManager.LoadScene(gameSceneName);
                Debug.Log("Loading game scene: " + gameSceneName);
            }
            catch (System.Exception e)
            {
                Debug.LogError("Failed to load scene '" + gameSceneName + "': " + e.Message);
            }
        }
        else
        {
            Debug.LogError("Scene '" + gameSceneName + "' is not added to Build Settings! Add it in File -> Build Settings.");
        }
    }

    public void OpenTutorial()
    {
        Time.timeScale = 1f;

        // This check goes by scene name through CanStreamedLevelBeLoaded rather than scanning the
        // build paths.
        if (Application.CanStreamedLevelBeLoaded(tutorialSceneName))
        {
            SceneManager.LoadScene(tutorialSceneName);
            Debug.Log("Načítám scénu s tutoriálem: " + tutorialSceneName);
        }
        else
        {
            Debug.LogError("Scéna '" + tutorialSceneName + "' není přidána do Build Settings!");
        }
    }

    public void OpenOptions()
    {
        // Either panel may be left unassigned; each one is switched only if it is present.
        if (mainPanel != null)
        {
            mainPanel.SetActive(false);
        }
        if (optionsPanel != null)
        {
            optionsPanel.SetActive(true);
        }
    }

    public void BackToMain()
    {
        if (optionsPanel != null)
        {
            optionsPanel.SetActive(false);
        }
        if (mainPanel != null)
        {
            mainPanel.SetActive(true);
        }
    }

    public void QuitGame()
    {
        // Application.Quit does nothing in the Editor, so there the log is the only visible
        // result.
        Application.Quit();
        Debug.Log("Hra ukončena (v editoru Unity se aplikace neukončí).");
    }
}
