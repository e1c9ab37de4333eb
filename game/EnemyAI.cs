/*
 * Runs a server-side enemy through five states (a short initial wait, roaming, attacking, charging
 * and fleeing) by turning each state into a per-frame closure. Update runs the current closure
 * only on the server and only while the Enemy component is active. Each closure moves the enemy
 * with Enemy.MoveToRpc and changes state with Transition. Sight checks cast a ray toward one
 * player inside a cone scaled by difficulty, and distance checks scan the player list taken in
 * Start. Difficulty selects one entry from each four-value tuning table.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Unity.Netcode;
using UnityEngine;
using Random = UnityEngine.Random;

public class EnemyAI : NetworkBehaviour
{
    private StateMachine sm;

    private Enemy enemy;
    public EnemyWaypoints Waypoints;

    /// <summary>
    /// Labels describing the current frame's decisions; the map is cleared at the start of each
    /// server Update, so it holds only entries written during that frame.
    /// </summary>
    private Dictionary<string, string> _debugText = new();

    private void Start()
    {
        enemy = GetComponent<Enemy>();
        sm = new StateMachine(this);
        Debug.Log("Start ai");
        players = PlayerManager.Instance.GetPlayers();

        // Every tuning table has four entries read at Difficulty - 1, so only 1 to 4 select an
        // entry; other values are only logged here, and an index outside a table throws when a
        // state reads it.
        if (Difficulty is < 1 or > 4)
        {
            Debug.LogError("Difficulty is out of range: " + Difficulty);
        }
    }

    private List<Player> players = new();

    private float[] VisionAngle = { 45, 55, 65, 75 };

    private float[] ViewDistance = {30, 45, 60, 80 };
    
    public int Difficulty = 1;

    private float[] EnemyRoamSpeed = { 3, 3.5f, 4, 4.5f };

    private float[] EnemyAggroSpeed = { 8, 12, 16, 20 };

    private float[] EnemyChargeSpeed = { 25, 30, 35, 40 };

    private void Update()
    {
        if (!IsServer)
        {
            return;
        }

        if (!enemy.EnemyActive)
        {
            return;
        }

        // The state label is written before sm.Update, so it shows the state as it was before any
        // transition made during this frame.
        _debugText.Clear();
        _debugText["state"] = sm.GetState().ToString();
        sm.Update();
    }

    /// <summary>
    /// With no argument it tests one randomly chosen player, so Roam samples a random player each
    /// frame rather than checking all of them; with an argument it tests that player.
    /// </summary>
    private Player CheckSeePlayer(Player p = null)
    {
        Player testPlayer = p;

        if (p == null)
        {
            testPlayer = GetRandomPlayer();
            if (testPlayer == null)
                return null;
        }

        float viewDist = ViewDistance[Difficulty - 1];
        Vector3 toPlayer = testPlayer.transform.position - transform.position;
        // The dot product of two unit vectors is the cosine of the angle between them: 1 straight
        // ahead, 0 side-on, -1 behind.
        float playerAngle = Vector3.Dot(toPlayer.normalized, transform.forward);
        Debug.DrawLine(transform.position, transform.position + transform.forward * viewDist); 
        _debugText["ai.forward"] = $"{transform.rotation * Vector3.forward}";
        _debugText["ai.rot"] = $"{transform.rotation}";
        // Degrees map linearly to a cosine threshold: at difficulty 1, 1 - 45/180 = 0.75 accepts
        // players within about 41 degrees of forward; at difficulty 4, 1 - 75/180 ≈ 0.583 accepts
        // about 54 degrees.
        float visionAngle = 1f - VisionAngle[Difficulty - 1] / 180f;
        _debugText["ai.playerangle"] = $"{playerAngle}" + "  /  " + $"{visionAngle}";
        Debug.DrawRay(transform.position, toPlayer, playerAngle >= visionAngle ? Color.red : Color.green);
        // The ray points at the player but stops at viewDist and at the first collider, so a wall
        // in between is the hit instead of the player.
        if (playerAngle >= visionAngle && 
            Physics.Raycast(transform.position, toPlayer, out var hit, viewDist))
        {
            bool seePlayer = hit.collider.gameObject.layer == LayerMask.NameToLayer("Player");
            _debugText["ai.seeplayer"] = $"{seePlayer}";
            // Returns the Player component on whatever was hit, which is null when the first
            // collider has none, so a blocked view counts as unseen; seePlayer only feeds the
            // debug map.
            return hit.collider.gameObject.GetComponent<Player>();
        }

        return null;
    }

    private Player GetRandomPlayer()
    {
        if (players.Count == 0)
        {
            return null;
        }

        // Integer Random.Range excludes its upper bound, so the index runs from 0 to Count - 1.
        int randomPlayerIndex = Random.Range(0, players.Count);
        return players[randomPlayerIndex];
    }

    public (Player Player, float Distance) GetClosestPlayer()
    {
        // With an empty list the loop never runs and the result is (null, float.MaxValue), which
        // fails every distance test the states make.
        float dist = float.MaxValue;
        Player closestPlayer = players.FirstOrDefault();

        foreach (var p in players)
        {
            float playerDist = Vector3.Distance(p.transform.position, transform.position);
            if (playerDist < dist)
            {
                dist = playerDist;
                closestPlayer = p;
            }
        }
        return (closestPlayer, dist);
    }

    /// <summary>
    /// targetPlayer and investigate are fields here rather than closure locals, so they survive
    /// transitions between states.
    /// </summary>
    private class StateMachine
    {
        private EnemyAI ai;
        private State prevState;
        private State state;
        private Action updater;
        private Player targetPlayer;
        private bool investigate = false;
        
        public StateMachine(EnemyAI ai)
        {
            this.ai = ai;
            Transition(State.Initial);
        }

        public State GetState()
        {
            return state;
        }
        
        /// <summary>
        /// The state's factory runs on every entry, so each entry gets fresh local timers and
        /// counters. Callers inside a closure return right after calling this, so the old closure
        /// does no more work.
        /// </summary>
        public void Transition(State newState)
        {
            prevState = state;
            state = newState;
            Debug.Log($"Switching state to {state}  (old state={prevState})");
            updater = state switch
            {
                State.Initial => InitialState(this),
                State.Roam => RoamState(this),
                State.Attack => AttackState(this),
                State.Charge => ChargeState(this),
                State.Flee => FleeState(this),
                _ => throw new ArgumentOutOfRangeException(nameof(state), state, null)
            };
        }

        public void Update()
        {
            updater?.Invoke();
        }


        /// <summary>
        /// Each factory is passed this machine, so inside them sm and this are the same object, as
        /// are sm.ai and ai.
        /// </summary>
        private Action InitialState(StateMachine sm)
        {
            float wait = 1f;
            return () =>
            {
                // Clamping to 0 makes the equality test reliable, so Roam begins on the first
                // frame once a second has passed.
                wait = Mathf.Max(0, wait - Time.deltaTime);
                if (wait == 0)
                {
                    sm.Transition(State.Roam);
                }
            };
        }
        
        private Action RoamState(StateMachine sm)
        {
            // Starting at 1 with targetPos at the origin means the first destination is picked
            // after one second, or at once if the enemy already stands within 5 units of the
            // origin.
            float nextWanderPosInSec = 1f;
            Vector3 targetPos = Vector3.zero;

            // Ticked only on frames where a player is seen, so sight must build up over a random
            // 0.5 to 8 seconds before Attack.
            SimpleTimer aggroOnPlayerTimeout = new SimpleTimer(() => Random.Range(0.5f, 8f));
            SimpleTimer randomlyAttackCheckTimeout;

            // (20, 60), (15, 50), (10, 40), (5, 30)

            (float minTimeout, float maxTimeout)[] timeoutValues =
            {
                (minTimeout: 20f, maxTimeout: 60f),
                (minTimeout: 15f, maxTimeout: 50f),
                (minTimeout: 10f, maxTimeout: 40f),
                (minTimeout: 5f, maxTimeout: 30f)
            };
            
            (float minTimeout, float maxTimeout) = timeoutValues[ai.Difficulty - 1];
            
            // The lambda captures this difficulty's pair, so every redraw stays in that range, for
            // example 5 to 30 seconds at difficulty 4.
            randomlyAttackCheckTimeout =
                new SimpleTimer(() => Random.Range(minTimeout, maxTimeout));
            
            SimpleTimer investigateTimeout = new SimpleTimer(() => Random.Range(30f, 180f));
                
            float hasntSeenPlayerSince = 0;

            SimpleTimer veryNearPlayerCheck = new SimpleTimer(() => Random.Range(0.2f, 0.5f));
            
            // Set on each entry to Roam, which restores roam speed after Flee.
            sm.ai.enemy.SetSpeed(sm.ai.EnemyRoamSpeed[sm.ai.Difficulty - 1]);
            return () =>
            {
                nextWanderPosInSec = Mathf.Max(0, nextWanderPosInSec - Time.deltaTime);

                sm.ai._debugText["distToTarget"] = $"{Vector3.Distance(targetPos, sm.ai.transform.position)}";
                // A new waypoint is picked every 10 to 30 seconds, or as soon as the enemy is
                // within 5 units of the current one.
                if (nextWanderPosInSec == 0 || Vector3.Distance(targetPos, sm.ai.transform.position) < 5)
                {
                    nextWanderPosInSec = Random.Range(10f, 30f);
                    if (investigate && sm.ai.players.Count > 0)
                    {
                        // While investigating, it roams to waypoints within 50 of a random player.
                        // With no players it roams to any waypoint.
                        targetPos = ai.Waypoints.GetRandomWaypointClose(sm.ai.GetRandomPlayer().transform.position, 50);
                    }
                    else
                    {
                        targetPos = ai.Waypoints.GetRandomWaypoint();
                    }
                    sm.ai.enemy.MoveToRpc(targetPos);
                }

                // check for player
                Player player = sm.ai.CheckSeePlayer();
                if (player != null)
                {
                    hasntSeenPlayerSince = 0;
                    if (aggroOnPlayerTimeout.Tick())
                    {
                        targetPlayer = player;
                        sm.Transition(State.Attack);
                        return;
                    }
                }
                else
                {
                    // A gap in sight of up to 5 seconds keeps the aggro timer's progress; a longer
                    // gap calls Restart.
                    hasntSeenPlayerSince += Time.deltaTime;
                    if (hasntSeenPlayerSince > 5)
                    {
                        aggroOnPlayerTimeout.Restart();
                    }
                }

                if (randomlyAttackCheckTimeout.Tick())
                {
                    randomlyAttackCheckTimeout.Restart();
                    // When this random interval fires, the closest player is attacked only if
                    // under 10 units away; otherwise the roll waits for the next interval.
                    var (Player, Distance) = sm.ai.GetClosestPlayer();
                    if (Distance < 10)

                    {
                        targetPlayer = Player;
                        sm.Transition(State.Attack);
                        return;
                    }
                }

                if (veryNearPlayerCheck.Tick())
                {
                    veryNearPlayerCheck.Restart();
                    // Polled every 0.2 to 0.5 seconds, so a player within 5 units is attacked even
                    // when not seen.
                    var (Player, Distance) = sm.ai.GetClosestPlayer();
                    if (Distance < 5)
                    {
                        targetPlayer = Player;
                        sm.Transition(State.Attack);
                        return;
                    }
                }

                if (investigateTimeout.Tick())
                {
                    // investigate is a machine field, so the toggled mode carries over after the
                    // enemy returns from Attack or Flee.
                    investigate = !investigate;
                    investigateTimeout.Restart();
                }
            };
        }

        private Action AttackState(StateMachine sm)
        {
            SimpleTimer attackTimeout = new SimpleTimer(() => Random.Range(20f, 180f));
            SimpleTimer aggroSwitchCooldown = new SimpleTimer(10);

            sm.ai.enemy.SetSpeed(sm.ai.EnemyAggroSpeed[sm.ai.Difficulty - 1]);

            return () =>
            {
                // This copy of deltaTime is tripled while the target is unseen: at 60 frames per
                // second about 0.0167 becomes 0.05 per frame.
                float timeDiff = Time.deltaTime;
                // check los currently wanted player
                Player p = sm.ai.CheckSeePlayer(targetPlayer);
                if (p == null)
                {
                    // didnt see player. Timeout!
                    // for now: 3x faster timeout
                    timeDiff *= 3;
                }

                sm.ai._debugText["attackTimeout"] = attackTimeout.ToString();
                
                if (attackTimeout.Tick(timeDiff))
                {
                    sm.Transition(State.Flee);
                    return;
                }

                // every X seconds, switch to closest player
                if (aggroSwitchCooldown.Tick())
                {
                    aggroSwitchCooldown.Restart();
                    // Each time the 10-second cooldown fires, the closest player replaces the
                    // target, even mid-chase; within 5 units at that moment the enemy charges.
                    var (Player, Distance) = sm.ai.GetClosestPlayer();
                    targetPlayer = Player;
                    if (Distance < 5)
                    {
                        // about to hit player, dash and decide to stay or flee
                        sm.Transition(State.Charge);
                        return;
                    }
                }

                // targetPlayer is null here only when GetClosestPlayer found no players, which
                // sends the enemy back to Roam.
                if (targetPlayer != null)
                {
                    sm.ai.enemy.MoveToRpc(targetPlayer.transform.position);
                }
                else
                {
                    sm.Transition(State.Roam);
                    return;
                }
            };
        }

        private Action ChargeState(StateMachine sm)
        {
            sm.ai.enemy.SetSpeed(sm.ai.EnemyChargeSpeed[sm.ai.Difficulty - 1]);

            float[] chargeDurations = { 2, 3, 4, 6 };

            float chargeDuration = chargeDurations[sm.ai.Difficulty - 1];
            
            // Duration is drawn once on entry within ±1 of the table value: 1 to 3 seconds at
            // difficulty 1, 5 to 7 at difficulty 4.
            SimpleTimer chargeTimeout = new SimpleTimer(Random.Range(chargeDuration - 1, chargeDuration + 1));

            return () =>
            {
                if (targetPlayer == null)
                {
                    sm.Transition(State.Roam);
                    return;
                }

                sm.ai.enemy.MoveToRpc(targetPlayer.transform.position);
                if (chargeTimeout.Tick())
                {
                    // Clearing the target means the next Attack starts only with a target chosen
                    // by Roam.
                    targetPlayer = null;
                    sm.Transition(State.Flee);
                }
            };
        }

        /// <summary>
        /// Flee sets no speed, so it keeps the speed of the state before it, aggro speed after
        /// Attack or charge speed after Charge, until Roam resets it.
        /// </summary>
        private Action FleeState(StateMachine sm)
        {
            Vector3 fleePos = ai.Waypoints.GetRandomWaypointFarAway(sm.ai.transform.position, 50);
            sm.ai.enemy.MoveToRpc(fleePos);
            float fleeDuration = Random.Range(20f, 40f);
            return () =>
            {
                fleeDuration = Mathf.Max(0, fleeDuration - Time.deltaTime);
                // Flee ends after a random 20 to 40 seconds or on arrival within 5 units of
                // fleePos, then returns to Roam.
                if (fleeDuration == 0 || Vector3.Distance(fleePos, sm.ai.transform.position) < 5)
                {
                    Transition(State.Roam);
                    return;
                }
            };
        }

        private Action Noop(StateMachine sm)
        {
            return () => { return; };
        }
    }

    private enum State
    {
        Initial,
        Roam,
        Attack,
        Charge,
        Flee
    }

}
