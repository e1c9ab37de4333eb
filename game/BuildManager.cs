/*
 * Each frame, pressing F1 loads the first scene in the build settings.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

public class BuildManager : MonoBehaviour
{
    public GameObject WebGLCanvas;
    public GameObject WarningPanel;

    void Awake()
    {
    }

    void Update()
    {
        if (Input.GetKeyDown(KeyCode.F1))
        {
            // The default single mode replaces all loaded scenes with scene 0.
            SceneManager.LoadScene(0);
        }
    }
}
