/*
 * Starts networking on scene start as host, client or server. The main menu's StartMode chooses
 * the role when one is set; otherwise the inspector Option does. If the transport uses encryption,
 * client secrets are set from ServerName before any start. When this peer is neither server nor
 * client and Option is None, OnGUI draws buttons to start each role, either at the configured
 * address or on localhost.
 */
using UnityEngine;
using Unity.Netcode;
using Unity.Netcode.Transports.UTP;
using UnityEngine.Serialization;

public class NetworkAutostart : MonoBehaviour
{
    public enum AutoStartOption
    {
        None,
        AutoHost,
        AutoClient,
        AutoServer
    }

    /// <summary>
    /// Passed to SetClientSecrets as the server name when the transport has encryption enabled.
    /// </summary>
    public string ServerName = "play.example";
    public AutoStartOption Option;

    void Start()
    {
        var transport = GetComponent<UnityTransport>();
        if (transport.UseEncryption)
        {
            transport.SetClientSecrets(ServerName);
        }
        
        // A mode chosen in the menu overrides the inspector Option; None leaves Option as it was
        // set.
        if (MainMenuSettings.Mode != StartMode.None)
        {
            Debug.Log("Setting Network Autostart based on StartMode: " + MainMenuSettings.Mode);
            switch (MainMenuSettings.Mode)
            {
                case StartMode.Host:
                    Option = AutoStartOption.AutoHost;
                    break;
                case StartMode.Client:
                    Option = AutoStartOption.AutoClient;
                    break;
                case StartMode.Server:
                    Option = AutoStartOption.AutoServer;
                    break;
                case StartMode.HostSingleplayer:
                    SetLocalhostSettings(transport);
                    Option = AutoStartOption.AutoHost;
                    break;
                case StartMode.None:
                default:
                    // do nothing :)
                    break;
            }
        }

        Debug.Log("Network Autostart: " + Option);

        // With None, nothing starts here, and the choice is left to the OnGUI buttons.
        switch (Option)
        {
            case AutoStartOption.AutoHost:
                NetworkManager.Singleton.StartHost();
                break;
            case AutoStartOption.AutoClient:
                NetworkManager.Singleton.StartClient();
                break;
            case AutoStartOption.AutoServer:
                NetworkManager.Singleton.StartServer();
                break;
            default:
                break;
        }
    }
    
    void Update()
    {
    }
    
    void OnGUI()
    {
        var networkManager = NetworkManager.Singleton;

        // The buttons disappear once this peer runs as a server, host or client.
        if (networkManager.IsServer)
            return;
        
        if (networkManager.IsClient)
            return;
        
        // Any Option other than None means an automatic start was requested, so no buttons are
        // drawn even if that start did not succeed.
        if (Option != AutoStartOption.None)
            return;

        if (GUILayout.Button("Start Host"))
        {
            networkManager.StartHost();
        }
        
        if (GUILayout.Button("Start Host (Localhost)"))
        {
            SetLocalhostSettings(GetComponent<UnityTransport>());
            networkManager.StartHost();
        }
        
        if (GUILayout.Button("Start Server"))
        {
            networkManager.StartServer();
        }
        
        if (GUILayout.Button("Start Server (Localhost)"))
        {
            SetLocalhostSettings(GetComponent<UnityTransport>());
            networkManager.StartServer();
        }
        
        if (GUILayout.Button("Start Client"))
        {
            networkManager.StartClient();
        }
        
        if (GUILayout.Button("Start Client (Localhost)"))
        {
            SetLocalhostSettings(GetComponent<UnityTransport>());
            networkManager.StartClient();
        }
    }
    
    private void SetLocalhostSettings(UnityTransport transport)
    {
        transport.ConnectionData.Address = "127.0.0.1";
        transport.ConnectionData.Port = 7777;
        // This happens after Start has already set client secrets, so a localhost or singleplayer
        // start runs unencrypted.
        transport.UseEncryption = false;
    }
}
