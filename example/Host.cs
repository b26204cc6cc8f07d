// The host's part that Unity plays: it builds the two scenes in code (no scene files, no art), runs
// frames on the engine stand-in, and turns console commands into taps, contacts, tilt and
// settings. One command a line on standard input; the screen is printed after each.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Reflection;
using UnityEngine;
using UnityEngine.UI;
using Object = UnityEngine.Object;

public static class Host
{
    /// <summary>
    /// Prints the opening screen first (an empty command does nothing but report), then echoes each
    /// input line with a "&gt; " prefix before its result, until input ends.
    /// </summary>
    static void Main()
    {
        // Run needs a scene already loaded: with no GameMenu or MainMenu active, Menu returns null
        // and Run's GetType call throws.
        Start();
        Console.WriteLine(Run(""));
        string line;
        while ((line = Console.ReadLine()) != null)
        {
            Console.WriteLine("> " + line);
            Console.WriteLine(Run(line));
        }
    }

    /// <summary>
    /// Registers the scenes in build order, 0 the main menu and 1 "Game", and loads the menu.
    /// </summary>
    public static void Start()
    {
        // Clearing first lets Start be called again, as each test does, without appending
        // duplicate entries that would shift the build indexes 0 and 1.
        Application.scenes.Clear();
        Application.scenes.Add(("MainMenu", () => new GameObject("MainMenu").AddComponent<MainMenu>()));
        Application.scenes.Add(("Game", BuildGame));
        Application.LoadLevel(0);
        // One frame runs MainMenu's Start before the first command reaches it.
        Engine.Frame();
    }

    /// <summary>
    /// Builds the Game scene: a camera, a GameMenu, the bike and level prefabs kept inactive, one
    /// active clone of each level, and the UI panels wired into GameMenu's fields.
    /// </summary>
    static void BuildGame()
    {
        // The MainCamera tag is how Camera.main finds it, and Screen reads the AudioSource's mute
        // flag as the music state.
        GameObject camera = new GameObject("Main Camera") { tag = "MainCamera" };
        camera.AddComponent<Camera>();
        camera.AddComponent<AudioSource>();

        // As in Unity, prefabs under an inactive holder are neither found by tag nor run.
        Transform prefabs = new GameObject("Prefabs").transform;
        prefabs.gameObject.SetActive(false);
        GameMenu menu = new GameObject("GameMenu").AddComponent<GameMenu>();
        // Tagged Player so that the touch command finds it and Checkpoint and Teleport react to
        // it.
        GameObject bike = Child("Bike", prefabs, "Player");
        bike.AddComponent<Rigidbody2D>();
        bike.AddComponent<Collider2D>();
        bike.AddComponent<Motorcycle_Controller>();
        bike.AddComponent<BodyTrigger>();
        menu.Players = new[] { bike };
        menu.FireFinish = Child("FireFinish", prefabs, "FireMobile");

        menu.levelsInstatiate = new GameObject[12];
        menu.levels = new GameObject[12];
        menu.startPositions = new GameObject[12];
        for (int i = 0; i < 12; i++)
        {
            GameObject level = menu.levelsInstatiate[i] = Child("Level " + (i + 1), prefabs);
            // Levels are stacked 100 apart in y, so level index 4 (named Level 5) has its origin
            // at (0, 400).
            level.transform.position = new Vector3(0, 100 * i, 0);
            // Offsets are relative to the level's origin; in level index 1, at y 100, the
            // TeleportOut exit sits at (60, 105).
            Trigger(level, "Ground", 0, -1);
            Trigger(level, "CheckpointNormal", 20, 0).AddComponent<Checkpoint>();
            Trigger(level, "CheckpointHard", 30, 0).AddComponent<Checkpoint>();
            Trigger(level, "Teleport", 40, 0).AddComponent<Teleport>();
            Trigger(level, "TeleportOut", 60, 5);
            Trigger(level, "Fire", 80, 2);
            Trigger(level, "Finish", 80, 0);
            // The clone has no parent, so unlike its prefab it is active and its triggers are
            // found by tag; it stands where the prefab does, so nothing shifts.
            menu.levels[i] = (GameObject)Object.Instantiate(level, level.transform.position, Quaternion.identity);
            // Start markers are created outside the inactive holder and sit at each level's
            // origin.
            menu.startPositions[i] = new GameObject("Start " + (i + 1));
            menu.startPositions[i].transform.position = level.transform.position;
        }

        // Each panel with the texts on it, set by field name as the inspector sets them.
        foreach (string panel in new[] { "GameBasicSimple levelText timeText scoreText", "GameMenuSimple", "GameMenuAccel", "PauseMenu",
            "FinishMenu FinishlevelText FinishtimeText FinishscoreText FinishsumScoreText FinishstarsDetailsText", "Loading", "Congratulation" })
        {
            // The first word names both the panel object and its GameMenu field; any further words
            // name Text fields, so PauseMenu, for one, gets no texts.
            string[] names = panel.Split(' ');
            // The Panel tag is what Screen lists, so only panels that are active appear there.
            Transform parent = new GameObject(names[0]) { tag = "Panel" }.transform;
            // GetField finds only public fields; a name GameMenu lacks gives null and SetValue
            // then throws.
            typeof(GameMenu).GetField(names[0]).SetValue(menu, parent);
            foreach (string name in names.Skip(1))
                typeof(GameMenu).GetField(name).SetValue(menu, Child(name, parent).AddComponent<Text>());
        }
        // The three star images and the button live under FinishMenu, so they are active only
        // while that panel is.
        menu.starsFinish = new Image[3];
        for (int i = 0; i < 3; i++)
            menu.starsFinish[i] = Child("star" + (i + 1), menu.FinishMenu).AddComponent<Image>();
        menu.doubleAdsButton = Child("doubleAdsButton", menu.FinishMenu).AddComponent<Button>();
    }

    /// <summary>
    /// Creates a tagged object under parent; GameObject's constructor registers it with the engine.
    /// </summary>
    static GameObject Child(string name, Transform parent, string tag = "Untagged")
    {
        GameObject child = new GameObject(name) { tag = tag };
        child.transform.parent = parent;
        return child;
    }

    /// <summary>
    /// Names and tags the trigger alike and places it at the level origin plus (x, y); its
    /// Collider2D is what touch passes to OnTriggerEnter2D.
    /// </summary>
    static GameObject Trigger(GameObject level, string tag, float x, float y)
    {
        GameObject trigger = Child(tag, level.transform, tag);
        trigger.transform.position = level.transform.position + new Vector3(x, y, 0);
        trigger.AddComponent<Collider2D>();
        return trigger;
    }

    static MonoBehaviour Menu()
    {
        // Only active objects are searched, so in the Game scene GameMenu is chosen and in the
        // menu scene MainMenu; null if neither exists.
        return (MonoBehaviour)Object.FindObjectOfType<GameMenu>() ?? Object.FindObjectOfType<MainMenu>();
    }

    /// <summary>
    /// Carries out one command and returns what it said followed by the screen.
    /// </summary>
    public static string Run(string line)
    {
        // The appended empty word keeps words[0] and words[1] in range: "" gives [""], and "wait
        // 2" gives ["wait", "2", ""].
        string[] words = line.Split(' ', StringSplitOptions.RemoveEmptyEntries).Append("").ToArray();
        string said = "";
        MonoBehaviour menu = Menu();
        // DeclaredOnly limits taps to public methods of the menu's own class, so inherited members
        // such as StartCoroutine are not commands; wait, touch, tilt and set are checked before
        // any tap.
        MethodInfo tap = menu.GetType().GetMethod(words[0], BindingFlags.Public | BindingFlags.Instance | BindingFlags.DeclaredOnly);
        if (words[0] == "wait")
        {
            // Seconds become frames at 50 a second, rounded: 3.1 gives 155 frames and 0.02 gives
            // 1.
            double frames = Math.Round(float.Parse(words[1], CultureInfo.InvariantCulture) * 50);
            for (int i = 0; i < frames; i++)
                Engine.Frame();
        }
        else if (words[0] == "touch")
        {
            // Only active objects are found, so the inactive bike prefab is never touched, and
            // with several matches the first registered one is used.
            GameObject bike = GameObject.FindGameObjectWithTag("Player");
            GameObject other = GameObject.FindGameObjectWithTag(words[1]);
            if (bike == null || other == null)
                said = "nothing tagged " + words[1] + " to touch\n";
            else
            {
                // Both sides get the contact, bike first, so the rider's and the checkpoint's or
                // teleport's handlers each run.
                bike.SendMessage("OnTriggerEnter2D", other.GetComponent<Collider2D>());
                other.SendMessage("OnTriggerEnter2D", bike.GetComponent<Collider2D>());
            }
        }
        else if (words[0] == "tilt")
            Input.acceleration = new Vector3(float.Parse(words[1], CultureInfo.InvariantCulture), 0, 0);
        else if (words[0] == "set")
            PlayerPrefs.SetInt(words[1], int.Parse(words[2]));
        else if (tap != null)
        {
            // Every parameter is converted from the same single word, so "ButtonThrottle true"
            // passes true and "SelectLevel 2" passes 2; a tap with no parameters gets an empty
            // array.
            tap.Invoke(menu, tap.GetParameters().Select(p => Convert.ChangeType(words[1], p.ParameterType, CultureInfo.InvariantCulture)).ToArray());
            // A tap that loads a scene is followed by a frame, so that the new scene has started.
            if (Menu() != menu)
                Engine.Frame();
        }
        else if (words[0] != "")
            said = "no button calls " + words[0] + "\n";
        // Any message comes first, and the screen always follows it.
        return said + string.Join("\n", Screen().Select(entry => entry.Key + ": " + entry.Value));
    }

    /// <summary>
    /// What the screen shows now, one entry a line.
    /// </summary>
    public static Dictionary<string, string> Screen()
    {
        // Entries are keyed by object name, so a later object with the same name overwrites an
        // earlier one.
        Dictionary<string, string> screen = new Dictionary<string, string>();
        screen["scene"] = Menu().GetType().Name;
        screen["panels"] = string.Join(" ", GameObject.FindGameObjectsWithTag("Panel").Select(panel => panel.name));
        foreach (Text text in Object.FindObjectsOfType<Text>())
            screen[text.gameObject.name] = text.text.Replace("\n", " | ");
        foreach (Image star in Object.FindObjectsOfType<Image>())
            screen[star.gameObject.name] = star.color == Color.yellow ? "yellow" : "white";
        // Only an active Button counts, so the button reads hidden whenever it or its panel is
        // inactive.
        screen["doubleAdsButton"] = Object.FindObjectOfType<Button>() == null ? "hidden" : "shown";
        screen["volume"] = AudioListener.volume.ToString(CultureInfo.InvariantCulture);
        // The menu scene has no camera, so music is reported only in the Game scene.
        if (Camera.main != null)
            screen["music"] = Camera.main.GetComponent<AudioSource>().mute ? "muted" : "on";
        // The first active Rigidbody2D is taken as the bike; the prefab's is never found, as it
        // sits under the inactive holder.
        Rigidbody2D bike = Object.FindObjectOfType<Rigidbody2D>();
        if (bike != null)
            screen["bike"] = string.Format(CultureInfo.InvariantCulture, "x {0:0.00} y {1:0.00} rotation {2:0}", bike.transform.position.x, bike.transform.position.y, bike.rotation);
        return screen;
    }
}
