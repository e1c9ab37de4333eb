/*
 * Main-menu script that records a start mode in the static MainMenuSettings and then loads
 * MainScene. Headless batch-mode runs pick Server and load at once, skipping the UI; otherwise the
 * two button handlers set Client or HostSingleplayer and share a guarded, briefly delayed load.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UIElements;

public class MainMenuController : MonoBehaviour
{
    private bool moveToGame = false;

    UIDocument _ui;

    void Start()
    {
        // Reset so a fresh menu accepts a click.
        moveToGame = false;

        // Detect batch mode (headless) environment
        // If we're in batch mode, we're definitely a headless server
        if (Application.isBatchMode)
        {
            Debug.Log("Detecting batch mode in main menu - loading game scene with StartMode.Server");
            MainMenuSettings.Mode = StartMode.Server;
            SceneManager.LoadScene("MainScene");
            return;
        }
        
        _ui = GetComponent<UIDocument>();
        _ui.rootVisualElement.Q<UnityEngine.UIElements.Button>("BtnStartClient").clicked += OnStartClientClicked;
        _ui.rootVisualElement.Q<UnityEngine.UIElements.Button>("BtnStartHost").clicked += OnStartHostClicked;
    }

    // Update is called once per frame
    void Update()
    {

    }

    void OnStartClientClicked()
    {
        MainMenuSettings.Mode = StartMode.Client;
        StartGame();
    }
    void OnStartHostClicked()
    {
        MainMenuSettings.Mode = StartMode.HostSingleplayer;
        StartGame();
    }
    void StartGame()
    {
        // Guard stops a second click from starting another coroutine and load.
        if (moveToGame) return;
        
        moveToGame = true;
        _ui.rootVisualElement.Q<UnityEngine.UIElements.Button>("btnWait").visible = true;
        
        // Delay slightly to let UI update before scene load
        StartCoroutine(LoadMainSceneDelayed());
    }
    private IEnumerator LoadMainSceneDelayed()
    {
        // One tenth of a second lets the revealed wait button render before the synchronous load.
        yield return new WaitForSeconds(0.1f);
        SceneManager.LoadScene("MainScene");
    }
}
