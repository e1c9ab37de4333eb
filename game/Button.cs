/*
 * Animates a physical clicker and raises a server-side event once the animation finishes. Any peer
 * calls Click, which forwards to the server through an RPC. The server drops requests while a
 * press is running, tweens the clicker out by 0.15 and back, then clears the flag and invokes
 * OnClickServer.
 */
using PrimeTween;
using Unity.Netcode;
using UnityEngine;
using UnityEngine.Events;


public class Button : NetworkBehaviour
{
    [SerializeField] private Transform Clicker;

    private Vector3 clickerPos;
    private bool isClicking = false;
    
    public UnityEvent OnClickServer;
    
    
    void Start()
    {
        clickerPos = Clicker.localPosition;
    }

    void Update()
    {
        
    }

    public void Click()
    {
        ClickOnServerRpc();
    }

    [Rpc(SendTo.Server)]
    void ClickOnServerRpc()
    {
        // Stops the tween from starting before or after the network session is running.
        if (NetworkManager == null || !NetworkManager.IsListening)
        {
            return;
        }
        
        // The sequence lasts about 0.7 seconds (0.3 out, a 0.1 pause, 0.3 back), and presses that
        // arrive during it are dropped rather than queued.
        if (isClicking)
        {
            return;
        }
        
        isClicking = true;

        var sequence = Sequence.Create(1, CycleMode.Restart);
        sequence = sequence.Chain(Tween.LocalPositionX(Clicker, clickerPos.x+0.15f, 0.3f, Ease.Default));
        sequence = sequence.ChainDelay(0.1f);
        sequence = sequence.Chain(Tween.LocalPositionX(Clicker, clickerPos.x, 0.3f, Ease.Default));
        sequence.OnComplete(this, (target) =>
        {
            // The flag is cleared before the listeners run, so a listener can start another press.
            target.isClicking = false;
            OnClickServer?.Invoke();
        });
    }
}
