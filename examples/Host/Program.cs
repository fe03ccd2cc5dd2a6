// Does the engine's part for the boot scene: loads it with its objects (BootupScene, Config, AdsManager, IAPManager),
// runs frames until the first scene change has finished, prints the log and exits.
// Settings are the stand-ins' environment variables (see the README).
using System;
using UnityEngine;

public static class Program
{
    private const string BOOT_SCENE = "Bootup";
    private const float FRAME = 1f / 45f;
    private const int MAX_FRAMES = 45 * 60;

    public static int Main()
    {
        int exitCode = 1;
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
