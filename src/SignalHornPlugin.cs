/*
 * Plays a horn sound for every player when the H key is pressed. The press sends the local
 * player's position to all peers through a routed RPC. Each receiver loads horn.wav from the
 * plugins folder and plays it as a 3D sound at that position. The static Instance and
 * soundFilePath are set in Awake and then read by the static RPC handler and the playback
 * coroutine. The RPC handler is registered only once networking exists, and again on each new
 * ZRoutedRpc instance.
 */
using BepInEx;
using HarmonyLib;
using UnityEngine;
using UnityEngine.Networking;
using System.Collections;
using System.IO;

namespace SignalHorn
{
    [BepInPlugin(PluginGUID, PluginName, PluginVersion)]
    public class SignalHornPlugin : BaseUnityPlugin
    {
        public const string PluginGUID = "com.author.signalhorn";
        public const string PluginName = "SignalHorn";
        public const string PluginVersion = "1.2.0";

        public static SignalHornPlugin Instance { get; private set; }
        private readonly Harmony harmony = new Harmony(PluginGUID);

        /// <summary>
        /// An empty value means no file was found. It is set once in Awake and checked again before
        /// every playback.
        /// </summary>
        private static string soundFilePath = "";

        private void Awake()
        {
            // This must be set before any RPC arrives, because the static handler reaches playback
            // only through Instance; while it is null, incoming horns are dropped.
            Instance = this;
            harmony.PatchAll();
            
            FindAudioFile();

            // Регистрируем сетевой RPC метод с задержкой после старта игры
            StartCoroutine(RegisterRpcDelayed());

            Logger.LogInfo($"[SignalHorn] {PluginName} {PluginVersion} успешно загружен!");
        }

        private IEnumerator RegisterRpcDelayed(ZRoutedRpc registered = null)
        {
            // ZRoutedRpc.instance is null until the game's networking starts, so this waits one
            // frame at a time and registers on each new instance.
            while (ZRoutedRpc.instance == null || ZRoutedRpc.instance == registered)
            {
                yield return null;
            }
            
            ZRoutedRpc.instance.Register<Vector3>("RPC_SignalHorn_PlaySound", RPC_PlaySound);
            Logger.LogInfo("[SignalHorn] Сетевой RPC успешно зарегистрирован!");
            // Restarting with the current instance as the registered one makes the next coroutine
            // wait for a replacement instance instead of registering twice on the same one.
            StartCoroutine(RegisterRpcDelayed(ZRoutedRpc.instance));
        }

        /// <summary>
        /// The sender id is ignored; only the triggering player's position is used.
        /// </summary>
        private static void RPC_PlaySound(long sender, Vector3 position)
        {
            if (Instance != null)
            {
                Instance.PlayHornAtPosition(position);
            }
        }

        private void Update()
        {
            // Управление на клавишу H
            if (Input.GetKeyDown(KeyCode.H))
            {
                TriggerHorn();
            }
        }

        public void TriggerHorn()
        {
            // Without a local player there is no position to send, so the press does nothing.
            if (Player.m_localPlayer == null) return;

            // Без сети воспроизводим локально сразу
            if (ZRoutedRpc.instance == null) PlayHornAtPosition(Player.m_localPlayer.transform.position);

            // Отправляем сетевой вызов всем игрокам в мире (включая хоста и себя)
            if (ZRoutedRpc.instance != null)
            {
                // The position is captured at send time, so listeners hear the horn at a fixed
                // point that does not follow the player.
                ZRoutedRpc.instance.InvokeRoutedRPC(
                    ZRoutedRpc.Everybody, 
                    "RPC_SignalHorn_PlaySound", 
                    Player.m_localPlayer.transform.position
                );
            }
        }

        public void PlayHornAtPosition(Vector3 position)
        {
            StartCoroutine(PlayHornAudioRoutine(position));
        }

        private IEnumerator PlayHornAudioRoutine(Vector3 position)
        {
            if (string.IsNullOrEmpty(soundFilePath) || !File.Exists(soundFilePath))
            {
                Logger.LogWarning($"[SignalHorn] Файл horn.wav не найден!");
                yield break;
            }

            // The file is read and decoded again on every playback; no clip is cached between
            // horns.
            string url = "file://" + soundFilePath;
            using (var www = UnityWebRequestMultimedia.GetAudioClip(url, AudioType.WAV))
            {
                yield return www.SendWebRequest();

                if (www.result == UnityWebRequest.Result.ConnectionError || www.result == UnityWebRequest.Result.ProtocolError)
                {
                    Logger.LogError($"[SignalHorn] Ошибка загрузки звука: {www.error}");
                }
                else
                {
                    AudioClip clip = DownloadHandlerAudioClip.GetContent(www);
                    // A result that is neither error checked above still reaches GetContent, and a
                    // null clip is skipped.
                    if (clip != null)
                    {
                        GameObject audioObj = new GameObject("SignalHornAudioSource");
                        audioObj.transform.position = position;
                        
                        AudioSource audioSource = audioObj.AddComponent<AudioSource>();
                        audioSource.clip = clip;
                        audioSource.volume = 1.0f;
                        audioSource.spatialBlend = 1.0f; // 3D звук
                        // With linear rolloff, volume is full within 10 units and falls to zero at
                        // 150; at 80 units it is (150-80)/(150-10) = 0.5.
                        audioSource.minDistance = 10f;
                        audioSource.maxDistance = 150f;
                        audioSource.rolloffMode = AudioRolloffMode.Linear;
                        audioSource.Play();

                        // The extra second outlasts playback, so each horn's object and clip are
                        // freed instead of piling up.
                        Destroy(audioObj, clip.length + 1.0f);
                        Destroy(clip, clip.length + 1.0f);
                    }
                }
            }
        }

        private void FindAudioFile()
        {
            // The search covers all subfolders. If several horn.wav files exist, only the first
            // one returned is used.
            string[] files = Directory.GetFiles(Paths.PluginPath, "horn.wav", SearchOption.AllDirectories);
            if (files.Length > 0)
            {
                soundFilePath = files[0];
                Logger.LogInfo($"[SignalHorn] Найден звуковой файл: {soundFilePath}");
            }
            else
            {
                Logger.LogWarning("[SignalHorn] Файл horn.wav не найден в папке plugins!");
            }
        }
    }
}
