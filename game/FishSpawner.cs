/*
 * Spawns networked fish at this object's position on the server, one every DelayBetweenSpawns
 * seconds up to MaxSpawns, while SetSpawning has turned spawning on. The countdown does not
 * advance while spawning is off, so the first fish appears about one full delay after spawning
 * starts.
 */
using Unity.Netcode;
using UnityEngine;

public class FishSpawner : NetworkBehaviour
{
    public GameObject FishPrefab;
    public float DelayBetweenSpawns = 10;
    public int MaxSpawns = 50;

    private int spawned = 0;
    private float timeUntilNextSpawn;
    private bool isSpawning;

    // Start is called before the first frame update
    void Start()
    {
        timeUntilNextSpawn = DelayBetweenSpawns;
    }

    // Update is called once per frame
    void Update()
    {
        if (!IsServer)
        {
            return;
        }
        
        if (!isSpawning)
        {
            return;
        }
        
        if (spawned >= MaxSpawns)
        {
            return;
        }
        
        // A spawn frame resets the countdown instead of subtracting deltaTime; with the defaults,
        // 50 fish arrive about 10 seconds apart over roughly 500 seconds.
        if (timeUntilNextSpawn <= 0)
        {
            // spawn fish
            var newFish = Instantiate(FishPrefab, transform);
            newFish.transform.position = this.transform.position;
            // Passing false spawns the network object without tying its destruction to scene
            // unloading.
            newFish.GetComponent<NetworkObject>().Spawn(false);
            
            spawned++;
            timeUntilNextSpawn = DelayBetweenSpawns;
        }
        else
        {
            timeUntilNextSpawn -= Time.deltaTime;
        }
    }

    public void SetSpawning(bool spawning)
    {
        this.isSpawning = spawning;
    }
}
