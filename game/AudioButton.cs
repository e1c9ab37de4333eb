using Unity.Netcode;
using UnityEngine;

public class AudioButton : NetworkBehaviour
{
    private AudioSource _audioSource;

    void Awake()
	{
		GetComponent<Button>().OnClickServer.AddListener(ClickedServer);
		_audioSource = GetComponent<AudioSource>();
	}
    // Start is called once before the first execution of Update after the MonoBehaviour is created
    void Start()
    {
        
    }

    // Update is called once per frame
    void Update()
    {
        
    }

    void ClickedServer()
	{
		// Relays the server-side click so the host and every client play the sound.
		ClickedClientRpc();
	}

    [Rpc(SendTo.ClientsAndHost)]
	void ClickedClientRpc()
	{
		// Stopping first restarts the clip on repeated clicks.
		_audioSource.Stop();
		_audioSource.Play();
	}
}
