/*
 * Drives the local player's HUD from a UI Toolkit document: a health bar, a stamina bar and a help
 * marker. When a connection event reports the local client's own join, it reads the player's
 * current values and subscribes to its change events, which only store new targets. Update then
 * eases each bar toward its target every frame. Holding H shows the marker, and while it is shown
 * it turns each frame toward the level's current enemy, as seen from the camera.
 */
using Unity.Netcode;
using UnityEngine;
using UnityEngine.UIElements;

public class MainOverlayController : MonoBehaviour
{
	ProgressBar hpBar;
    float visualHp;
    float targetHp;

	ProgressBar staminaBar;
	float visualStamina;
	float targetStamina;

	Player player;
	VisualElement pizza;
	float helpVisibleLeft;
	void Start()
	{
		var uiDocument = GetComponent<UIDocument>();
		hpBar = uiDocument.rootVisualElement.Q<ProgressBar>("pb_health");
		staminaBar = uiDocument.rootVisualElement.Q<ProgressBar>("pb_stamina");
		pizza = uiDocument.rootVisualElement.Q<VisualElement>("vePizza");
		pizza.visible = false;
        // The player object may not exist yet at Start, so the bars are set up later, when the
        // connection event arrives.
        NetworkManager.Singleton.OnConnectionEvent += ClientStart;
    }

    void ClientStart(NetworkManager nm, ConnectionEventData data)
    {
        if (NetworkManager.Singleton.LocalClient == null ||
            NetworkManager.Singleton.LocalClient.PlayerObject == null)
            return;

        // Only react to *our* join
        var localId = NetworkManager.Singleton.LocalClient.ClientId;
        if (localId != data.ClientId) return;

		// assign player
		player = NetworkManager.Singleton.LocalClient.PlayerObject.GetComponent<Player>();
		Debug.Log("Self connected start:  player= " + player);
		if (player != null)
		{
			// Visual and target values start equal, so the bars open at the real value instead of
			// easing up from zero.
			visualHp = targetHp = player.Health;
            visualStamina = targetStamina = player.Stamina;
			hpBar.value = visualHp;
            staminaBar.value = visualStamina;
			player.OnHealthChanged.AddListener(OnHpChanged);
			player.OnStaminaChanged.AddListener(OnStaminaChanged);
		}
    }

    void OnHpChanged(float hp)
	{
		targetHp = hp;
	}

	void OnStaminaChanged(float stamina)
	{
		targetStamina = stamina;
	}

    void Update()
    {
        if (!Mathf.Approximately(visualHp, targetHp))
        {
            // With Util's decay rate of 16, a drop from 100 to 50 at 60 fps moves the bar to about
            // 88.3 on the first frame. The Approximately check stops the writes once the bar has
            // converged.
            visualHp = Util.ExpDecay(visualHp, targetHp, Time.deltaTime);
            hpBar.value = visualHp;
        }

		if (!Mathf.Approximately(visualStamina, targetStamina))
		{
			visualStamina = Util.ExpDecay(visualStamina, targetStamina, Time.deltaTime);
			staminaBar.value = visualStamina;
		}

        if (pizza.visible)
        {
            helpVisibleLeft -= Time.deltaTime;
            if (helpVisibleLeft <= 0f)
            {
                helpVisibleLeft = 0f;
                pizza.visible = false;
			}
        }

        // This check comes after the countdown, so holding H keeps resetting the timer and the
        // marker hides HelpActiveSeconds after release.
        if (Input.GetKey(KeyCode.H))
        {
            pizza.visible = true;
            helpVisibleLeft = Player.HelpActiveSeconds;
        }

        UpdateHelpRotation();
    }

    void UpdateHelpRotation()
	{
        if (!pizza.visible)
            return;

		var target = LevelManager.Instance.GetCurrentEnemyOrNull();
		if (target == null)
			return;

        Vector3 forward = Camera.main.transform.forward;
        Vector3 toTarget =
            target.position - Camera.main.transform.position;

        Vector3 forwardH = new Vector3(forward.x, 0f, forward.z).normalized;
        Vector3 toTargetH = new Vector3(toTarget.x, 0f, toTarget.z).normalized;

        // Both vectors are flattened onto the ground plane, so only heading counts and camera
        // pitch does not; for example, a target dead ahead gives a yaw of 0 and an element
        // rotation of 180.
        float yaw = Vector3.SignedAngle(forwardH, toTargetH, Vector3.up);

        pizza.transform.rotation =
            Quaternion.Euler(new Vector3(0f, 0f, yaw + 180));
    }

}
