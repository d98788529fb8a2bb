/*
 * Checks the demo and its behaviours against the stub engine. DemoSequenceTests runs the whole
 * demo once in its static constructor at 60 frames per second, recording each scene switch with
 * its beat and root count, and the train's z; its facts only assert on those records.
 * ComponentTests builds one behaviour at a time in a scene named test through Load, steps frames
 * of 0.5 s, and compares positions, rotations and light intensities with values worked out from
 * Time.time. Parallel runs are off, and both classes share Engine's static state, including
 * Time.time, which keeps growing across tests.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

// DemoSequence sets up once per process: the start's demo plays once, with Esc pressed at 1 s.
public class DemoSequenceTests
{
    static List<(string scene, float beat, int roots)> switches = new();
    static List<(float beat, float z)> train = new();
    static float quitAt;
    static bool quitOnEscape;

    static DemoSequenceTests()
    {
        DemoSequence demo = Program.Setup();
        // Setup registers no builder for Map, so one is added here, giving that scene a single
        // root that shares the demo's AudioSource.
        Engine.scenes["Map"] = () => new GameObject("copy").AddComponent<DemoSequence>().tune = demo.tune;
        // The iterator runs after each body, so quitAt ends as n/60, where n is the frame that set
        // Engine.quit.
        for (int frame = 1; !Engine.quit; quitAt = frame++ / 60.0f)
        {
            Engine.Frame(1 / 60.0f, frame == 60 ? new[] { KeyCode.Escape } : new KeyCode[0]);
            // Esc on frame 60, at 1 s, must quit; that result is saved in quitOnEscape and quit is
            // cleared so the run goes on to the tune's end.
            if (frame == 60)
                (quitOnEscape, Engine.quit) = (Engine.quit, false);
            // For example, with a BPM of 120, 17.5 s of playback gives beat 35.
            float beat = demo.tune.time * demo.BPM / 60;
            GameObject tube = Engine.objects.Find(go => go.name == "tube_train");
            Scene shown = SceneManager.GetActiveScene();
            // LastOrDefault of the empty list is a tuple with a null scene, so the first frame
            // records the starting scene.
            if (switches.LastOrDefault().scene != shown.name)
                switches.Add((shown.name, beat, shown.GetRootGameObjects().Length));
            if (tube != null)
                train.Add((beat, tube.transform.localPosition.z));
        }
    }

    [Fact]
    public void SwitchesToEachSceneOnItsBeatAfterLoadingTwoBeatsEarly()
    {
        Assert.Equal(new[] { "Opening", "Station", "Credits", "Map", "InTube", "Bombadance", "tube dance", "tunnelsplode" }, switches.Select(s => s.scene));
        Assert.All(switches.Zip(new[] { 0, 35, 51, 67, 83, 131, 163, 211 }), s => Assert.InRange(s.First.beat, s.Second, s.Second + 0.1f));
        // For example, InTube has 4 roots from its builder: the tunnel, its panel, the camera rig
        // and the camera.
        Assert.Equal(new[] { 0, 1, 1, 1, 4, 4, 0, 2 }, switches.Select(s => s.roots));
        // The train's first record comes on the Station switch frame, so it too must fall just
        // after beat 35.
        Assert.InRange(train[0].beat, 35, 35.2f);
    }

    [Fact]
    public void QuitsOnEscapeAndWhenTheTuneEnds()
    {
        Assert.True(quitOnEscape);
        // The clip is 112 s long, so the run must end within 0.1 s of that, between frames 6720
        // and 6726.
        Assert.InRange(quitAt, 112, 112.1f);
    }

    [Fact]
    public void TrainRunsBackAndForthBetweenBeats46And48()
    {
        var steps = train.Zip(train.Skip(1), (a, b) => (b.beat, z: b.z - a.z)).Where(s => s.beat > 45.8f && s.beat < 48).ToList();
        Assert.Contains(steps, s => s.z < 0);
        Assert.Contains(steps, s => s.z > 0);
    }
}

public class ComponentTests
{
    // Loads a scene that build makes, runs frames of 0.5 s, and shows it.
    static T Load<T>(Action<T> build, int frames = 1) where T : MonoBehaviour, new()
    {
        T made = null;
        // made is set only when the load activates in the first Engine.Frame. That same frame
        // already calls the behaviour's Start and Update once.
        Engine.scenes["test"] = () => build(made = new GameObject("test").AddComponent<T>());
        SceneManager.LoadSceneAsync("test");
        for (int i = 0; i < frames; ++i)
            Engine.Frame(0.5f);
        // This removes every object outside test and DontDestroyOnLoad, leaving the built scene's
        // objects.
        SceneManager.SetActiveScene(SceneManager.GetSceneByName("test"));
        return made;
    }

    static void Near(float x, float y, float z, Vector3 v) =>
        Assert.True(MathF.Abs(x - v.x) + MathF.Abs(y - v.y) + MathF.Abs(z - v.z) < 1e-3f);

    static GameObject[] Children(Component parent) => Engine.objects.Where(go => go.transform.parent == parent.transform).ToArray();

    [Fact]
    public void TrainWaitsForStartTimeThenMovesByAPowerOfLocalTimeAndRunsBackOnNegativeSpeed()
    {
        // After three frames the train is still at the origin. Two more 0.5 s frames put it at z =
        // 2 × 0.5^1.5 ≈ 0.707, and at speed -0.5 one more frame brings it back to 2 × 0.25^1.5 =
        // 0.25.
        TrainReverser train = Load<TrainReverser>(t => t.motion = new Vector3(0, 0, 1), 3);
        Near(0, 0, 0, train.transform.localPosition);
        Engine.Frame(0.5f);
        Engine.Frame(0.5f);
        Near(0, 0, 2 * MathF.Pow(0.5f, 1.5f), train.transform.localPosition);
        train.speed = -0.5f;
        Engine.Frame(0.5f);
        Near(0, 0, 2 * MathF.Pow(0.25f, 1.5f), train.transform.localPosition);
    }

    [Fact]
    public void DiscoBoxLightsZigzagAsItsChildrenAndPulseToTheTempo()
    {
        DiscoBox box = Load<DiscoBox>(b =>
        {
            (b.transform.localPosition, b.transform.localRotation, b.NumberOfLights) = (new Vector3(5, 6, 7), Quaternion.Euler(10, 20, 30), 4);
            b.Light1 = new GameObject("a").AddComponent<Light>();
            b.Light2 = new GameObject("b").AddComponent<Light>();
            b.Light3 = new GameObject("c").AddComponent<Light>();
        });
        // Engine.objects keeps creation order, and copies are named with (Clone), so only first
        // letters are compared.
        GameObject[] lights = Children(box);
        Assert.Equal("abca", string.Concat(lights.Select(l => l.name[0])));
        for (int i = 0; i < 4; ++i)
        {
            // Light i sits at 4 × i along local x, with z alternating: light 0 at (0, 0, -1),
            // light 1 at (4, 0, 1).
            Near(4 * i, 0, i % 2 * 2 - 1, lights[i].transform.localPosition);
            Assert.Equal(300 * (1 + MathF.Sin(i + Time.time * MathF.PI * 119 / 30)), lights[i].GetComponent<Light>().intensity, 1);
        }
    }

    [Fact]
    public void PulseCameraBobsAlongDirectionAndRolls()
    {
        GameObject camera = new GameObject("camera");
        Load<PulseCamera>(p => (p.Direction, p.cameraToMove) = (new Vector3(0, 1, 0), camera));
        // roll is 20 degrees × sin(t / 4), turned into radians, with t taken from the Time.time of
        // the last frame.
        float t = Time.time * MathF.PI * 4, roll = 20 * MathF.Sin(t / 4) * MathF.PI / 180;
        Near(0, MathF.Cos(t), 0, camera.transform.localPosition);
        // The x unit vector must end at (cos roll, 0, -sin roll), that is, turned about y by roll.
        Near(MathF.Cos(roll), 0, -MathF.Sin(roll), camera.transform.localRotation * new Vector3(1, 0, 0));
    }

    [Fact]
    public void RotateMeTurnsAboutItsOwnAxesEachFrame()
    {
        RotateMe spinner = Load<RotateMe>(r => (r.transform.localRotation, r.xAngle) = (Quaternion.Euler(0, 0, 90), 30), 3);
        // Three frames of 30 degrees make 90 about local x, which takes z to -y; the starting 90
        // degrees about z then takes -y to +x.
        Near(1, 0, 0, spinner.transform.localRotation * new Vector3(0, 0, 1));
    }

    // Rings of 32 panels about the tunnel's local y axis at 3 s; ring i at -2 × i.
    [Theory]
    [InlineData(1, 4 * (3 - 1) * 2, 4 * (3 - 1 - 0.5f) * 2)]
    [InlineData(0, 4, 4)]
    public void TunnelRingsBurstOutwardAfterAsplodeStartAndHoldStillOtherwise(float asplodeStart, float ring0, float ring1)
    {
        GameObject[] panels = Children(Load<TunnelLayout>(t =>
        {
            t.panel = new GameObject("panel");
            (t.numRows, t.offEdge, t.AsplodeStart, t.AsplodeSpeed) = (2, 4, asplodeStart, 2);
        }, 7));
        for (int k = 0; k < 64; ++k)
        {
            // Panel k is in ring k / 32, at step k % 32 of π/16, and ring 1 is offset by half a
            // step. For example, k = 33 lies at angle 1.5 × π/16, with y = -2.
            float angle = (k % 32 + k / 32 / 2.0f) * MathF.PI / 16, radius = k < 32 ? ring0 : ring1;
            Near(radius * MathF.Sin(angle), -2 * (k / 32), radius * MathF.Cos(angle), panels[k].transform.localPosition);
        }
    }
}
