/*
 * Drives a networked enemy whose NavMeshAgent movement, activity check and item conversion all run
 * on the server. It marks itself inactive when the closest player, as reported by EnemyAI, is
 * beyond ActiveRange, and while inactive it neither counts down its conversion cooldown nor
 * changes its animation. While moving it loops a side-to-side wobble on the AnimationRoot child,
 * easing back upright when it slows down. When an item of ItemToProcess touches its trigger and
 * the cooldown has run out, it spawns OutputItem at that item's position and rotation and destroys
 * the original.
 */
using NetcodePlus;
using PrimeTween;
using Unity.Netcode;
using UnityEngine;
using UnityEngine.AI;

public class Enemy : NetworkBehaviour
{
    NavMeshAgent agent;
    public ItemKind ItemToProcess = ItemKind.None;
    public GameObject OutputItem;

    Transform animationRoot;
    Sequence enemyAnimation;
    bool enemyAnimationReset = false;

    /// <summary>
    /// Starts at 2, so a newly spawned enemy cannot convert anything during its first active
    /// seconds.
    /// </summary>
    float convertItemCooldown = 2;

    public float DamageOnContact = 35;
    public float RotationSpeed = 720f;

    public bool EnemyActive = true;
    public float ActiveRange = 50;
    public SimpleTimer ActiveCheckTimer = new SimpleTimer(2);

    EnemyAI ai;

	// Use this for initialization
	void Start()
	{
        agent = GetComponent<NavMeshAgent>();
        ai = GetComponent<EnemyAI>();
        animationRoot = transform.Find("AnimationRoot");
        
        if (animationRoot == null)
        {
            Debug.LogError("Enemy: Expected child GO with name 'AnimationRoot' to be present");
        }

        if (ItemToProcess == ItemKind.None)
        {
            Debug.LogError("ItemToProcess not configured on Enemy: " + gameObject.name);
        }

        if (OutputItem == null)
        {
            Debug.LogError("OutputItem not configured on Enemy: " + gameObject.name);
        }

        agent.speed = 3.5f;
        agent.angularSpeed = RotationSpeed;
	}
	
    public void SetSpeed(float speed)
    {
        agent.speed = speed;
    }

	// Update is called once per frame
	void Update()
    {
        if (!IsServer) return;

        if (ActiveCheckTimer.Tick(-1))
        {
            ActiveCheckTimer.Restart();
            // The active check runs only when the timer's Tick reports true, not every frame.
            DoActiveCheck();
        }

        // Inactive enemies keep their cooldown frozen and their animation unchanged.
        if (!EnemyActive) return;

        convertItemCooldown = Mathf.Max(0, convertItemCooldown - Time.deltaTime);

        HandleEnemyAnimation();
    }

    void DoActiveCheck()
    {
        var (_, dist) = ai.GetClosestPlayer();

        EnemyActive = dist <= ActiveRange;
    }

    void HandleEnemyAnimation()
    {
        // The 0.3 threshold on squared speed is a speed of about 0.55 units per second.
        float sqrSpeed = agent.velocity.sqrMagnitude;

        if (!enemyAnimation.isAlive && animationRoot != null && sqrSpeed >= 0.3f)
        {
            enemyAnimation.Stop();
            // Four 0.4 second tweens make a 1.6 second tilt cycle, repeated without end because
            // cycles is -1.
            enemyAnimation = Sequence.Create(cycles: -1, cycleMode: CycleMode.Restart, sequenceEase: Ease.Linear, useUnscaledTime: false)
                .Chain(Tween.LocalRotation(animationRoot, Quaternion.Euler(0, 0, 15), 0.4f, Ease.Linear))
                .Chain(Tween.LocalRotation(animationRoot, Quaternion.Euler(0, 0, 0), 0.4f, Ease.Linear))
                .Chain(Tween.LocalRotation(animationRoot, Quaternion.Euler(0, 0, -15), 0.4f, Ease.Linear))
                .Chain(Tween.LocalRotation(animationRoot, Quaternion.Euler(0, 0, 0), 0.4f, Ease.Linear));
            enemyAnimationReset = false;
        }
        else if(sqrSpeed < 0.3f && enemyAnimation.isAlive && !enemyAnimationReset)
        {
            enemyAnimation.Stop();
            enemyAnimation = Sequence.Create(Tween.LocalRotation(animationRoot, Quaternion.Euler(0, 0, 0), 0.4f, Ease.Linear));
            enemyAnimationReset = true;
        }
    }

    [Rpc(SendTo.Server)]
    public void MoveToRpc(Vector3 pos)
    {
        agent.destination = pos;
    }

    void OnTriggerEnter(Collider other)
    {
        if (!IsServer) return;
        if (convertItemCooldown > 0) return;

        if (!other.TryGetComponent(out Item item))
        {
            // Falls back to the parent for colliders on child objects of the item.
            item = other.GetComponentInParent<Item>();
        }
        // Items whose CanBePickedUp is false are never converted.
        if (item != null && item.CanBePickedUp.Value)
        {
            var itemKind = item.ItemKind;
            Debug.Log("TRIGGER ENTER for item " + itemKind);
            if (itemKind == ItemToProcess)
            {
                Debug.Log("Converting item " + itemKind);
                ConvertItem(item);
            }
        }
    }

    void ConvertItem(Item item)
    {
        // After a conversion the enemy waits 5 seconds of active time before converting again.
        convertItemCooldown = 5;

        var newItem = Instantiate(OutputItem);
        // The new item is spawned over the network, takes the consumed item's pose, and only then
        // is the original destroyed.
        newItem.GetComponent<NetworkObject>().Spawn();
        newItem.transform.position = item.transform.position;
        newItem.transform.rotation = item.transform.rotation;

        Destroy(item.gameObject);
    }
}
