// Does the engine's part for the boot scene: loads it with its objects (BootupScene, Config, AdsManager, IAPManager),
// runs frames until the first scene change has finished, prints the log and exits.
// Before the boot it starts the ranking functions stand-in (GAME_RANKING_PORT) and, unless GAME_HOST_MAP is set,
// points the functions host that the game names at it.
// Settings are the stand-ins' environment variables (see the README).
using System;
using UnityEngine;

public static class Program
{
    private const string BOOT_SCENE = "Bootup";
    private const float FRAME = 1f / 45f;
    private const int MAX_FRAMES = 45 * 60;
    private const string FUNCTIONS_HOST = "functions.example";

    public static int Main()
    {
        int exitCode = 1;
        using RankingServer rankingServer = RankingServer.Start();
        Console.WriteLine("Ranking stand-in listens on " + rankingServer.Address);
        if (string.IsNullOrEmpty(Environment.GetEnvironmentVariable("GAME_HOST_MAP")))
        {
            Environment.SetEnvironmentVariable("GAME_HOST_MAP", FUNCTIONS_HOST + "=" + rankingServer.Address);
        }
        EngineHost.Call(() =>
        {
            UnityEngine.SceneManagement.SceneManager.LoadScene(BOOT_SCENE);
            GameObject scene = new GameObject("BootupScene");
            scene.AddComponent<Config>();
            scene.AddComponent<BootupScene>();
            new GameObject("AdsManager").AddComponent<AdsManager>();
            new GameObject("IAPManager").AddComponent<IAPManager>();
        });

        for (int frame = 0; frame < MAX_FRAMES; frame++)
        {
            EngineHost.RunFrame(FRAME);
            string sceneName = UnityEngine.SceneManagement.SceneManager.GetActiveScene().name;
            if (sceneName != BOOT_SCENE && SceneManager.instance.CurrentSceneName == sceneName)
            {
                Console.WriteLine("Boot finished in " + (frame + 1) + " frames, scene: " + sceneName);
                exitCode = 0;
                break;
            }
        }

        if (exitCode != 0)
        {
            Console.WriteLine("Boot did not finish in " + MAX_FRAMES + " frames");
        }
        Console.WriteLine("Log lines: " + EngineHost.Log.Count);
        return exitCode;
    }
}
