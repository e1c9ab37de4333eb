using System;
using System.Collections;
using System.Collections.Generic;
using Unity.Netcode;
using Unity.VisualScripting;
using UnityEngine;
using UnityEngine.Events;
using Random = UnityEngine.Random;

public class Player : NetworkBehaviour
{
    public const float HelpActiveSeconds = 10f;
    
    /// <summary>
    /// Health points for the player, 0 is dead
    /// </summary>
    public float Health { get; private set; } = 100f;
    public float Stamina { get; private set; } = 100f;
    public float StaminaDrainPerSecond = 25f;
    public float StaminaRegenPerSecond = 10f;
    public float StaminaExhaustTime = 2f;

    public UnityEvent<float> OnHealthChanged = new UnityEvent<float>();
    public UnityEvent<float> OnStaminaChanged = new UnityEvent<float>();

    public CameraController OrbitCamera;
    public Transform CameraFollowPoint;
    public MeshRenderer HeadMesh;
    public MeshRenderer BodyMesh;
    public PlayerCharacterController Character;

    private float staminaExhaustTimeLeft = 0f;
    private float invulnerabilityTimeLeft = 0f;
    const string MouseXInput = "Mouse X";
    const string MouseYInput = "Mouse Y";
    const string MouseScrollInput = "Mouse ScrollWheel";
    const string HorizontalInput = "Horizontal";
    const string VerticalInput = "Vertical";
    
    public float sprintMultiplier = 1.5f;
    public List<Material> BodyMaterials = new List<Material>();

    private float initialMoveSpeed;
    private float initialAirMoveSpeed;
    public bool IsSprinting = false;
    private bool isDead = false;
    

    public bool AllowThirdPersonSwitch;
    
    void Start()
    {
        if (IsOwner)
        {
            Debug.Log("Initializing Player for owner: " + OwnerClientId);
            HeadMesh.enabled = false;

            var spawn = GameObject.Find("PlayerSpawn");
            if (spawn != null)
            {
                Debug.Log("Moving player to PlayerSpawn");
                Character.Motor.ForceUnground();
                Character.Motor.SetPosition(spawn.transform.position);
            }
            
            Cursor.lockState = CursorLockMode.Locked;

            if (OrbitCamera == null)
            {
                OrbitCamera = Camera.main.GetComponent<CameraController>();
            }
            
            OrbitCamera.SetFollowTransform(CameraFollowPoint);
            OrbitCamera.IgnoredColliders.Clear();
            OrbitCamera.IgnoredColliders.AddRange(Character.GetComponentsInChildren<Collider>());
            
            OrbitCamera.TargetDistance = 0f;

            initialMoveSpeed = Character.MaxStableMoveSpeed;
            initialAirMoveSpeed = Character.MaxAirMoveSpeed;
        }
        else
        {
            Character.enabled = false;
            Character.Motor.enabled = false;
            GetComponent<ItemCarryController>().enabled = false;
        }
        
        if (IsClient)
        {
            int index = Math.Max(0, PlayerManager.Instance.GetPlayerIndex(OwnerClientId));
            Debug.Log("Player Index " + PlayerManager.Instance.GetPlayerIndex(OwnerClientId));
            var mat = BodyMaterials[index % BodyMaterials.Count];
            BodyMesh.material = mat;
        }
    }

    void Update()
    {
        if (!IsOwner)
        {
            return;
        }
        
        invulnerabilityTimeLeft = Mathf.Max(0f, invulnerabilityTimeLeft - Time.deltaTime);

        if (Input.GetMouseButtonDown(0))
        {
            Cursor.lockState = CursorLockMode.Locked;
        }

        if (Input.GetKeyDown(KeyCode.E))
        {
            var cam = Camera.main;
            if (Physics.Raycast(cam.transform.position, cam.transform.forward, out var hit, 4))
            {
                if (hit.collider.TryGetComponent(out Bell bell))
                {
                    bell.RingBell();
                }
                if (hit.collider.TryGetComponent(out Plug plug))
                {
                    plug.UnplugRpc();
                }

                var button = hit.collider.GetComponentInParent<Button>();
                if (button != null)
                {
                    button.Click();
                }
            }
        }

        if (Input.GetKeyDown(KeyCode.LeftShift) && staminaExhaustTimeLeft == 0f)
        {
            Character.MaxStableMoveSpeed = initialMoveSpeed * sprintMultiplier;
            Character.MaxAirMoveSpeed = initialAirMoveSpeed * sprintMultiplier;
            IsSprinting = true;
        }
        
        else if (Input.GetKeyUp(KeyCode.LeftShift))
        {
            StopSprinting();
        }
        
        UpdateStamina();

        if (noclip)
        {
            HandleNoclipCharacterInput();
        }
        else
        {
            HandleCharacterInput();
        }
    }

    private bool noclip = false;
    
    public void SwitchNoClipMode()
    {
        if (!IsOwner)
        {
            return;
        }
        
        noclip = !noclip;

        Character.Motor.enabled = !noclip;
        Character.enabled = !noclip;

        if (!noclip)
        {
            Character.Motor.ForceUnground();
            Character.Motor.SetPosition(transform.position);
        }
    }

    void StopSprinting()
    {
        Character.MaxStableMoveSpeed = initialMoveSpeed;
        Character.MaxAirMoveSpeed = initialAirMoveSpeed;
        IsSprinting = false;
    }

    void UpdateStamina()
    {
        var prevStamina = Stamina;
        if (IsSprinting)
        {
            Stamina -= StaminaDrainPerSecond * Time.deltaTime;
        }
        else if(staminaExhaustTimeLeft == 0f)
        {
            Stamina += StaminaRegenPerSecond * Time.deltaTime;
        }

        Stamina = Mathf.Clamp(Stamina, 0f, 100f);
        
        if (Stamina == 0f && staminaExhaustTimeLeft == 0f)
        {
            staminaExhaustTimeLeft = StaminaExhaustTime;
            StopSprinting();
        }
        else
        {
            staminaExhaustTimeLeft = Mathf.Max(0f, staminaExhaustTimeLeft - Time.deltaTime);
        }

        if (Stamina != prevStamina)
        {
            OnStaminaChanged.Invoke(Stamina);
        }
    }

    void LateUpdate()
    {
        if (!IsOwner)
        {
            return;
        }
        
        HandleCameraInput();
    }
    
    void HandleCameraInput()
    {
        // Create the look input vector for the camera
        float mouseLookAxisUp = Input.GetAxisRaw(MouseYInput);
        float mouseLookAxisRight = Input.GetAxisRaw(MouseXInput);
        Vector3 lookInputVector = new Vector3(mouseLookAxisRight, mouseLookAxisUp, 0f);

        // Prevent moving the camera while the cursor isn't locked
        if (Cursor.lockState != CursorLockMode.Locked)
        {
            lookInputVector = Vector3.zero;
        }

        // Input for zooming the camera (disabled in WebGL because it can cause problems)
        float scrollInput = -Input.GetAxis(MouseScrollInput);
#if UNITY_WEBGL
            scrollInput = 0f;
#endif

        // Apply inputs to the camera
        OrbitCamera.UpdateWithInput(Time.deltaTime, scrollInput, lookInputVector);

        // Handle toggling zoom level
        if (AllowThirdPersonSwitch && Input.GetMouseButtonDown(1))
        {
            OrbitCamera.TargetDistance = (OrbitCamera.TargetDistance == 0f) ? OrbitCamera.DefaultDistance : 0f;
        }
    }

    private void HandleCharacterInput()
    {
        PlayerCharacterInputs characterInputs = new PlayerCharacterInputs();

        // Build the CharacterInputs struct
        characterInputs.MoveAxisForward = Input.GetAxisRaw(VerticalInput);
        characterInputs.MoveAxisRight = Input.GetAxisRaw(HorizontalInput);
        characterInputs.CameraRotation = OrbitCamera.Transform.rotation;
        characterInputs.JumpDown = Input.GetKeyDown(KeyCode.Space);

        // Apply inputs to character
        Character.SetInputs(ref characterInputs);
    }

    private void HandleNoclipCharacterInput()
    {
        
        Vector3 dir = new Vector3();
        
        Transform cam = Camera.main.transform;
        float speed = 30f;

        if (IsSprinting)
        {
            speed *= 3f;
        }
        
        if(Input.GetKey(KeyCode.W))
        {   
            dir = cam.forward;
            transform.position += dir * (speed * Time.deltaTime);
        }
        if(Input.GetKey(KeyCode.S))
        {  
            dir = cam.forward * -1;
            transform.position += dir * (speed * Time.deltaTime);  
        }
        if(Input.GetKey(KeyCode.A))
        {   
            dir = cam.right * -1;
            transform.position += dir * (speed * Time.deltaTime);
        }
        if(Input.GetKey(KeyCode.D))
        {  
            dir = cam.right;
            transform.position += dir * (speed * Time.deltaTime);  
        }
    }

    public void DamageFromEnemy(Enemy enemy)
    {
        if (!IsOwner)
        {
            return;
        }
        
        if (invulnerabilityTimeLeft > 0f)
        {
            return;
        }

        if (isDead)
        {
            return;
        }
        
        invulnerabilityTimeLeft = 2f;

        Health -= enemy.DamageOnContact;
        OnHealthChanged.Invoke(Health);
        if (Health <= 0f)
        {
            Kill();
            return;
        }
        
        var pos = transform.position - enemy.transform.position;
        pos = new Vector3(pos.x, Random.Range(0.2f, 1.5f), pos.z);
        var force = pos.normalized * Random.Range(20f, 40f);
        Debug.DrawLine(transform.position, transform.position+force, Color.red, 3f);
        Character.DamageVelocity = force;
    }

    public void Heal()
    {
        Health = 100f;
        OnHealthChanged.Invoke(Health);
    }

    public void Kill()
    {
        if (!IsOwner)
        {
            return;
        }
        
        if (isDead)
        {
            return;
        }
        
        isDead = true;
        Health = 0f;
        OnHealthChanged.Invoke(Health);
        GetComponent<ItemCarryController>().TryDrop();

        StartCoroutine(Respawn());
    }

    IEnumerator Respawn()
    {
        yield return new WaitForSeconds(3f);
        
        Health = 100f;
        Stamina = 100f;
        isDead = false;
        OnHealthChanged.Invoke(Health);
        OnStaminaChanged.Invoke(Stamina);
        
        var spawn = GameObject.Find("PlayerSpawn");
        if (spawn != null)
        {
            Character.Motor.ForceUnground();
            Character.Motor.SetPosition(spawn.transform.position);
        }

    }
}
