/*
 * Plays a soundtrack once and, as playback reaches each listed beat, switches to that beat's
 * scene, with beats computed as tune.time * BPM / 60. The object survives scene loads. Update
 * starts preloadScene two beats early. The coroutine holds activation until the beat, and Update
 * then advances state once the new scene is active. After the first switch it finds the train's
 * TrainReverser and flips its speed for a short stretch.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;

public class DemoSequence : MonoBehaviour
{
    public AudioSource tune;

    public float BPM = 120.0f;
    /// <summary>
    /// Static, so only the first instance to run Start builds the event list; any later instance
    /// keeps events null, and its Update returns at once.
    /// </summary>
    private static bool alreadyRunning = false;

    private int state = 0;
    class DemoEvent
    {
        public DemoEvent(float beat, string scene)
        {
            this.beat = beat;
            this.scene = scene;
        }
        public float beat;
        public string scene;
    }
    private List<DemoEvent> events;
    private bool preloading = false;

    private TrainReverser tr;

    // Use this for initialization
    void Start()
    {
        if (!alreadyRunning)
        {
            Cursor.visible = false;
            tune.Play();
            DontDestroyOnLoad(this);
            alreadyRunning = true;

            events = new List<DemoEvent>();
            // Event times are beats, not seconds: at 120 BPM, beat 35 is 17.5 s into the tune, so
            // its preload starts at beat 33 (16.5 s).
            events.Add(new DemoEvent(35, "Station"));
            events.Add(new DemoEvent(51, "Credits"));
            events.Add(new DemoEvent(67, "Map"));
            events.Add(new DemoEvent(83, "InTube"));
            events.Add(new DemoEvent(131, "Bombadance"));
            events.Add(new DemoEvent(163, "tube dance"));
            events.Add(new DemoEvent(211, "tunnelsplode"));
        }
    }

    IEnumerator preloadScene()
    {
        yield return null;

        AsyncOperation async = SceneManager.LoadSceneAsync(events[state].scene);

        // Holds activation until the event's beat; Unity pauses a held load at progress 0.9.
        async.allowSceneActivation = false;

        Debug.Log("Pro :" + events[state].scene + " - " + async.progress);
        while (!async.isDone)
        {
            Debug.Log("Pro :" + events[state].scene + " - " + async.progress);
            if (async.progress >= 0.9f && tune.time * BPM / 60.0f >= events[state].beat)
            {
                async.allowSceneActivation = true;
                Debug.Log("Async done");
            }
            yield return null;
        }
    }

    // Update is called once per frame
    void Update()
    {
        if (events == null)
            return;

        // Hit ESC to exit demo.
        if (Input.GetKeyDown(KeyCode.Escape))
            Application.Quit();

        if (!tune.isPlaying)
            Application.Quit();
            
        float beat = tune.time * BPM / 60.0f;

        if (state >= events.Count)
            return;

        // Between beats 45.8 and 48 the train speed flips every half beat. At beat 46.0, (92 -
        // 0.3) % 2 = 1.7, which floors to 1 and gives +3; at 46.2 the value 92.1 % 2 floors to 0
        // and gives -3.
        if ((beat > 45.8) && (beat < 48.0f))
            tr.speed = Mathf.Floor((beat*2.0f-0.3f) % 2.0f) * 6 - 3;

        if (!preloading && beat >= events[state].beat - 2.0f)
        {
            StartCoroutine(preloadScene());
            preloading = true;
        }
        else if (beat >= events[state].beat && SceneManager.GetActiveScene().name == events[state].scene)
        {
            Scene newScene = SceneManager.GetSceneByName(events[state].scene);
            SceneManager.SetActiveScene(newScene);
            state++;
            if (state == 1)
            {
                GameObject[] rootobjs = newScene.GetRootGameObjects();
                foreach (GameObject go in rootobjs)
                {
                    if (go.name == "tube_train")
                        tr = go.GetComponent<TrainReverser>();
                }
            }
            preloading = false;
        }
    }
}
