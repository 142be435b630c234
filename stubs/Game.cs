// Stand-in for the game's player and routed RPC: calls going out are printed, and those to everybody come back.
using System;
using System.Collections.Generic;
using UnityEngine;

public class Player : MonoBehaviour
{
    public static Player m_localPlayer;
}

public class ZRoutedRpc
{
    public static ZRoutedRpc instance;
    public const long Everybody = 0;

    private readonly Dictionary<string, Action<long, object>> handlers = new();

    public void Register<T>(string name, Action<long, T> handler) => handlers[name] = (sender, parameter) => handler(sender, (T)parameter);

    public void InvokeRoutedRPC(long target, string name, params object[] parameters)
    {
        Console.WriteLine($"RPC {name} to {target}: {string.Join(", ", parameters)}");
        if (target == Everybody) Receive(1, name, parameters[0]);
    }

    public void Receive(long sender, string name, object parameter)
    {
        if (handlers.TryGetValue(name, out var handler)) handler(sender, parameter);
    }
}
