// Does the Unity player's part: makes each scene's objects in code, as there are no scene files,
// then runs frames in real time until Application.Quit.
using System;
using System.Diagnostics;
using System.Threading;
using UnityEngine;
using UnityEngine.SceneManagement;

public static class Program
{
    public static void Main()
    {
        DemoSequence demo = Setup();
        string shown = null;
        // Restarted each frame, the stopwatch gives deltaTime as the real time since the last
        // frame: the 16 ms sleep plus that frame's work. So Time.time follows the wall clock.
        Stopwatch clock = Stopwatch.StartNew();
        while (!Engine.quit)
        {
            Thread.Sleep(16);
            float deltaTime = (float)clock.Elapsed.TotalSeconds;
            clock.Restart();
            // KeyAvailable throws when input is redirected, so that is checked first. At most one
            // key is read per frame, and its ConsoleKey value is cast straight to KeyCode, where
            // Escape is 27 in both.
            bool key = !Console.IsInputRedirected && Console.KeyAvailable;
            Engine.Frame(deltaTime, key ? new[] { (KeyCode)Console.ReadKey(true).Key } : new KeyCode[0]);
            // shown starts null, so the first frame prints the starting scene.
            if (SceneManager.GetActiveScene().name != shown)
                Console.WriteLine($"Scene: {shown = SceneManager.GetActiveScene().name} at {demo.tune.time:0.00} s");
        }
    }

    public static DemoSequence Setup()
    {
        // Each builder runs inside Engine.Frame when a load of that name activates, so the objects
        // it makes belong to that scene.
        Engine.scenes["Station"] = () => new GameObject("tube_train").AddComponent<TrainReverser>().motion = new Vector3(0, 0, 1);
        Engine.scenes["Credits"] = () => new GameObject("credits").AddComponent<RotateMe>().yAngle = 1.0f;
        Engine.scenes["InTube"] = () =>
        {
            Tunnel();
            new GameObject("camera rig").AddComponent<PulseCamera>().cameraToMove = new GameObject("camera");
        };
        Engine.scenes["Bombadance"] = () =>
        {
            DiscoBox disco = new GameObject("disco box").AddComponent<DiscoBox>();
            disco.Light1 = new GameObject("light 1").AddComponent<Light>();
            disco.Light2 = new GameObject("light 2").AddComponent<Light>();
            disco.Light3 = new GameObject("light 3").AddComponent<Light>();
        };
        Engine.scenes["tunnelsplode"] = () => Tunnel().AsplodeStart = 2.0f;

        // This is set before the demo object is made, because a new GameObject takes the scene
        // that is active at that moment.
        SceneManager.SetActiveScene(SceneManager.GetSceneByName("Opening"));
        GameObject player = new GameObject("demo");
        DemoSequence demo = player.AddComponent<DemoSequence>();
        demo.tune = player.AddComponent<AudioSource>();
        // A silent placeholder, a little past beat 211 at 120 BPM.
        demo.tune.clip = new AudioClip { length = 112.0f };
        return demo;
    }

    private static TunnelLayout Tunnel()
    {
        // Each call makes its own panel object, which stays a separate root object of the scene.
        TunnelLayout tunnel = new GameObject("tunnel").AddComponent<TunnelLayout>();
        tunnel.panel = new GameObject("panel");
        tunnel.offEdge = 4.0f;
        return tunnel;
    }
}
