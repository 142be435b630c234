using System;
using System.IO;
using BepInEx;
using SignalHorn;
using UnityEngine;
using Xunit;

// One class, so the tests run one at a time: the plugin and the stand-ins keep static state.
public class SignalHornTests
{
    private readonly StringWriter output = new StringWriter();

    public SignalHornTests() => Console.SetOut(output);

    private string Frame(KeyCode key = KeyCode.None)
    {
        // Clearing first makes the returned text hold only this frame's output.
        output.GetStringBuilder().Clear();
        MonoBehaviour.RunFrame(key);
        return output.ToString();
    }

    private static string Start(bool withHorn = true)
    {
        Paths.PluginPath = Directory.CreateTempSubdirectory().FullName;
        string horn = Directory.CreateDirectory(Path.Combine(Paths.PluginPath, "pack")).FullName + "/horn.wav";
        if (withHorn) File.Copy(Path.Combine(AppContext.BaseDirectory, "horn.wav"), horn);
        new GameObject("BepInEx_Manager").AddComponent<SignalHornPlugin>();
        return horn;
    }

    private static void Spawn()
    {
        Player.m_localPlayer = new GameObject("Player").AddComponent<Player>();
        Player.m_localPlayer.transform.position = new Vector3(1, 2, 3);
    }

    [Fact]
    public void StartFindsHornInSubfolderOrWarns()
    {
        Assert.Contains("[Info] [SignalHorn] Найден звуковой файл: " + Start(), output.ToString());
        Start(withHorn: false);
        Assert.Contains("[Warning]", output.ToString());
    }

    [Fact]
    public void RpcRegistersAfterNetworkStartsThenPeerHornPlays()
    {
        ZRoutedRpc.instance = null;
        Start();
        // While no RPC instance exists, a frame prints nothing RPC-related.
        Assert.DoesNotContain("RPC", Frame());
        ZRoutedRpc.instance = new ZRoutedRpc();
        Frame();
        // A replaced instance must again give RPC output on the next frame, so the plugin is
        // expected to notice a new instance rather than register only once.
        ZRoutedRpc rpc = ZRoutedRpc.instance = new ZRoutedRpc();
        Assert.Contains("RPC", Frame());
        // Output printed by Receive itself is cleared by Frame, so this expects playback on the
        // next frame. The 0.5 s is horn.wav's length, read from the file.
        rpc.Receive(7, "RPC_SignalHorn_PlaySound", new Vector3(5, 0, -5));
        Assert.Contains("Play horn.wav (0.5 s) at (5, 0, -5)", Frame());
    }

    [Fact]
    public void HornSendsAndPlaysWhereLocalPlayerStands()
    {
        Start();
        ZRoutedRpc.instance = new ZRoutedRpc();
        Player.m_localPlayer = null;
        string nothing = Frame(KeyCode.H);
        Assert.DoesNotContain("RPC_", nothing);
        Assert.DoesNotContain("Play", nothing);
        Spawn();
        string played = Frame(KeyCode.H);
        // Target 0 is Everybody, which the stub echoes back to the handler as sender 1.
        Assert.Contains("RPC RPC_SignalHorn_PlaySound to 0: (1, 2, 3)", played);
        // Plugins from earlier tests still run each frame, so this requires one Play per send
        // rather than an exact count.
        Assert.Equal(played.Split("RPC_").Length, played.Split("Play ").Length);
        Assert.Contains("Play horn.wav (0.5 s) at (1, 2, 3): volume 1, spatialBlend 1, Linear, 10-150 m", played);
        Assert.Contains("Destroy SignalHornAudioSource after 1.5 s", played);
    }

    [Fact]
    public void MissingOrBadHornPlaysNothing()
    {
        Spawn();
        // The file is found at start and deleted before the press.
        File.Delete(Start());
        string missing = Frame(KeyCode.H);
        Assert.Contains("[Warning]", missing);
        Assert.DoesNotContain("Play", missing);
        // Text that is not WAV makes the reader throw, and the plugin is expected to log that as
        // an error.
        File.WriteAllText(Start(), "not a wav");
        string bad = Frame(KeyCode.H);
        Assert.Contains("[Error]", bad);
        Assert.DoesNotContain("Play", bad);
    }
}
