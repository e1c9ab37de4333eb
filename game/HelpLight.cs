/*
 * Turns on a Light for Player.HelpActiveSeconds when H is held and keeps the light at the main
 * camera's position while it is lit. Each frame that H is held restarts the countdown, so the
 * light stays on until that many seconds after the key is released.
 */
using UnityEngine;

public class  HelpLight : MonoBehaviour
{
    private Light light;
    private float activeTimeLeft;
    
    void Start()
    {
        light = GetComponent<Light>();
        light.enabled = false;
    }

    void Update()
    {
        if (light.enabled)
        {
            transform.position = Camera.main.transform.position;
            activeTimeLeft -= Time.deltaTime;
            if (activeTimeLeft <= 0f)
            {
                light.enabled = false;
            }
        }
        
        if (Input.GetKey(KeyCode.H))
        {
            light.enabled = true;
            activeTimeLeft = Player.HelpActiveSeconds;
        }
    }
}
