/*
 * Runs the ending sequence once when the plug is pulled. Unplug from any peer goes to the server,
 * which frees the plug's physics and starts a timed coroutine. The coroutine ejects the plug, then
 * tells every peer to play the explosion, remove the radio, scroll the end text and play the
 * closing audio, and finally turns on the fish spawner.
 */
using System.Collections;
using System.Collections.Generic;
using PrimeTween;
using Unity.Netcode;
using UnityEngine;
using UnityEngine.Serialization;
using UnityEngine.UI;

public class Plug : NetworkBehaviour
{
    private bool unplugged = false;
    private Rigidbody rb;

    public ParticleSystem explosionParticleSystem;
    public GameObject Radio;
    public AudioSource radioAudio;
    public GameObject Cable;
    public GameObject EndGameText;
    public FishSpawner FishSpawner;
    public AudioSource ThanksForPlayingAudio;

    private void Awake()
    {
        rb = GetComponent<Rigidbody>();
    }

    // Start is called before the first frame update
    void Start()
    {
        
    }

    // Update is called once per frame
    void Update()
    {
        
    }

    public void Unplug()
    {
        UnplugRpc();
    }

    [Rpc(SendTo.Server)]
    public void UnplugRpc()
    {
        // The flag is set only on the server, so repeated unplug requests start the sequence only
        // once.
        if (unplugged)
        {
            return;
        }

        unplugged = true;
        rb.isKinematic = false;

        StartCoroutine(EjectPlug());
    }

    private IEnumerator EjectPlug()
    {
        // The waits add up to about 29.4 seconds from unplug to fish spawning: 0.2, then 5, 0.2,
        // 4, 2 and 18.
        yield return new WaitForSeconds(0.2f);
        rb.AddForce(new Vector3(0, 8, -5), ForceMode.Impulse);
        rb.AddTorque(new Vector3(1, 3, 5), ForceMode.Impulse);

        yield return new WaitForSeconds(5f);
        
        PlayExplosionRpc();

        yield return new WaitForSeconds(0.2f);
        
        RemoveRadioRpc();
        
        yield return new WaitForSeconds(4f);
        
        StartTextRpc();
        
        yield return new WaitForSeconds(2f);
        
        PlayThanksForPlayingAudioRpc();
        
        yield return new WaitForSeconds(18f);
        
        FishSpawner.SetSpawning(true);
    }

    [Rpc(SendTo.Everyone)]
    private void PlayExplosionRpc()
    {
        explosionParticleSystem.Play();
    }

    [Rpc(SendTo.Everyone)]
    private void RemoveRadioRpc()
    {
        // The radio shrinks to zero scale over 0.6 seconds, while the cable disappears at once.
        Tween.Scale(Radio.transform, 0f, 0.6f);
        Cable.SetActive(false);
        
        radioAudio.Stop();
    }

    [Rpc(SendTo.Everyone)]
    private void StartTextRpc()
    {
        // Raises the text 500 units in local space over 20 * 8 = 160 seconds.
        Tween.LocalPositionY(EndGameText.transform, EndGameText.transform.localPosition.y + 500, 20 * 8);
    }

    [Rpc(SendTo.Everyone)]
    private void PlayThanksForPlayingAudioRpc()
    {
        ThanksForPlayingAudio.Play();
    }
}
