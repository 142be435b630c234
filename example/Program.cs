/*
 * Runs the plugin from the console: each input line is a command, then one frame. "h" presses H,
 * "player x y z" places the local player, "online" starts a new RPC, and "peer x y z" delivers a
 * horn from sender 2.
 */
using System;
using BepInEx;
using SignalHorn;
using UnityEngine;

Paths.PluginPath = args.Length > 0 ? args[0] : AppContext.BaseDirectory;
new GameObject("BepInEx_Manager").AddComponent<SignalHornPlugin>();

string line;
while ((line = Console.ReadLine()) != null)
{
    string[] words = line.Split(' ');
    Vector3 At() => new Vector3(float.Parse(words[1]), float.Parse(words[2]), float.Parse(words[3]));
    KeyCode key = KeyCode.None;
    switch (words[0])
    {
        case "h":
            key = KeyCode.H;
            break;
        case "player":
            Player.m_localPlayer = new GameObject("Player").AddComponent<Player>();
            Player.m_localPlayer.transform.position = At();
            break;
        case "online":
            ZRoutedRpc.instance = new ZRoutedRpc();
            break;
        case "peer":
            // Does nothing until "online" has created an instance.
            ZRoutedRpc.instance?.Receive(2, "RPC_SignalHorn_PlaySound", At());
            break;
    }
    MonoBehaviour.RunFrame(key);
}
