// Stand-in for Netcode's synced values, object references and RPC attribute: in one process a value is just kept and an RPC runs where it is called.
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace Unity.Netcode
{
    public class NetworkVariable<T>
    {
        public T Value { get; set; }

        public NetworkVariable(T value = default)
        {
            Value = value;
        }
    }

    public class NetworkList<T> : IEnumerable<T>
    {
        readonly List<T> items = new List<T>();

        public int Count => items.Count;
        public void Add(T item) => items.Add(item);
        public void Clear() => items.Clear();
        public IEnumerator<T> GetEnumerator() => items.GetEnumerator();
        IEnumerator IEnumerable.GetEnumerator() => items.GetEnumerator();
    }

    public struct NetworkObjectReference
    {
        GameObject target;

        public static implicit operator NetworkObjectReference(GameObject gameObject) => new NetworkObjectReference { target = gameObject };
        public static implicit operator NetworkObjectReference(NetworkObject networkObject) => networkObject.gameObject;
        public static implicit operator GameObject(NetworkObjectReference reference) => reference.target == null ? null : reference.target;
    }

    public enum SendTo { Server, NotServer, Everyone, ClientsAndHost }

    public class RpcAttribute : Attribute
    {
        public RpcAttribute(SendTo target)
        {
        }
    }
}
