using Unity.Netcode.Components;

// Allows owner to update their own position
public class NetworkTransformClient : NetworkTransform
{
    /// <summary>
    /// Returning false makes the transform owner-authoritative, so the owner's movement is sent
    /// instead of being overwritten by the server.
    /// </summary>
    protected override bool OnIsServerAuthoritative()
    {
        return false;
    }
}
