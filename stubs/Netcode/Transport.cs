// Stand-in for Netcode's NetworkTransform and Unity Transport: settings only, nothing is sent.
using UnityEngine;

namespace Unity.Netcode.Components
{
    public class NetworkTransform : MonoBehaviour
    {
        protected virtual bool OnIsServerAuthoritative() => true;
    }
}

namespace Unity.Netcode.Transports.UTP
{
    public class UnityTransport : MonoBehaviour
    {
        public ConnectionAddressData ConnectionData = new ConnectionAddressData { Address = "127.0.0.1", Port = 7777 };
        public bool UseEncryption;
        public void SetClientSecrets(string serverCommonName)
        {
        }

        public struct ConnectionAddressData
        {
            public string Address;
            public ushort Port;
        }
    }
}
