// The start: plays the Unity player's part. It builds the scene, runs frames, turns typed lines into input
// and prints what the screen shows.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Reflection;
using System.Text;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.Playables;
using UnityEngine.UI;

public static class Program
{
    /// <summary>
    /// Drives the session: a fresh player, the first screen printed, then one reply per input line
    /// until the input ends or a quit has been requested.
    /// </summary>
    public static void Main()
    {
        Host.Start();
        Console.WriteLine(Host.Run("show"));
        string line;
        // QuitRequested is tested before reading, so once "quit" has replied "bye" no further line
        // is read from the console.
        while (!Application.QuitRequested && (line = Console.ReadLine()) != null)
        {
            Console.WriteLine(Host.Run(line));
        }
        // Sent once after the loop ends, whether by quit or by end of input; Game has an
        // OnApplicationQuit method of this name, and it saves.
        PlayerLoop.SendToAll("OnApplicationQuit");
    }
}

public static class Host
{
    /// <summary>Game time that each input is followed by, so that intros and outros finish.</summary>
    public const float Settle = 0.8f;

    /// <summary>A fresh player: the scene built and its first frame run.</summary>
    public static void Start()
    {
        // These input and application values are static and outlive a scene, so they are cleared
        // before building: no queued keys, touches, held mouse button, opened URLs or pending
        // quit.
        Application.OpenedURLs.Clear();
        Application.QuitRequested = false;
        Input.KeysDown.Clear();
        Input.touches = new Touch[0];
        Input.MouseHeld = false;
        Scene.Build();
        // Frames run for Settle seconds so the new objects have had frames before the first
        // "show".
        Wait(Settle);
    }

    public static void Wait(float seconds)
    {
        // Counts game time, not frames, since t grows by Time.deltaTime after each frame. With a
        // deltaTime of 0.25, Wait(0.8) runs frames at t = 0, 0.25, 0.5 and 0.75, so four frames. A
        // zero or negative duration runs none.
        for (float t = 0; t < seconds; t += Time.deltaTime)
        {
            PlayerLoop.RunFrame();
        }
    }

    /// <summary>Runs one typed line and returns the reply.</summary>
    public static string Run(string line)
    {
        // Extra spaces are dropped, so "tap   Gui/X" yields just the words "tap" and "Gui/X".
        string[] words = line.Trim().Split(' ', StringSplitOptions.RemoveEmptyEntries);
        // A blank or all-space line gets an empty reply and runs no frame.
        if (words.Length == 0) return "";
        // A missing argument throws IndexOutOfRangeException, a bad number FormatException, and
        // Find or Press ArgumentException; the filter below turns just these into an "error:"
        // reply.
        try
        {
            // Commands that break out of the switch fall through to the settle wait and reply
            // "ok". The wait, show and quit commands and unknown words return at once without
            // settling.
            switch (words[0])
            {
                // A tap is a hold of zero seconds: down, up and click with no frame run between
                // them.
                case "tap": Press(Find(words[1]), 0); break;
                case "hold": Press(Find(words[1]), Number(words[2])); break;
                // The two numbers are the pointer offsets in pixels along x and y.
                case "drag": Drag(Number(words[1]), Number(words[2])); break;
                case "wheel":
                    // The scroll delta is set and one frame runs; Gui.FeedWorldInput passes a
                    // non-zero delta to the topmost world handler as a wheel turn.
                    Input.mouseScrollDelta = new Vector2(0, Number(words[1]));
                    PlayerLoop.RunFrame();
                    break;
                case "back":
                    // Escape is added to the keys down and a frame runs; Gui.Update checks
                    // Input.GetKeyDown(KeyCode.Escape) and calls OnBackKey.
                    Input.KeysDown.Add(KeyCode.Escape);
                    PlayerLoop.RunFrame();
                    break;
                case "debug":
                    GameObject.Find("Gui/Debug").GetComponent<DebugPanel>().ShowButtonBoxes();
                    break;
                // Waits just the given time, without the Settle that follows other inputs.
                case "wait": Wait(Number(words[1])); return "ok";
                case "show": return Screen();
                case "quit":
                    // Main's loop checks Application.QuitRequested before reading another line.
                    Application.Quit();
                    return "bye";
                default: return "unknown command: " + words[0];
            }
            // Every input is followed by Settle seconds of game time. Settle 0.8 outlasts
            // GuiView's default OutroLength of 0.75, so a hide begun by the input has had time to
            // deactivate its view before the reply.
            Wait(Settle);
            return "ok";
        }
        catch (Exception x) when (x is IndexOutOfRangeException || x is FormatException || x is ArgumentException)
        {
            return "error: " + x.Message;
        }
    }

    static float Number(string word)
    {
        // The invariant culture keeps the decimal point as "." whatever the machine's locale.
        return float.Parse(word, CultureInfo.InvariantCulture);
    }

    /// <summary>The object at a path as show prints it: NAME#2 is the second sibling of that name.</summary>
    static GameObject Find(string path)
    {
        // The first name is looked up with GameObject.Find. Each later name is matched only among
        // the direct children of the previous match.
        string[] names = path.Split('/');
        GameObject root = GameObject.Find(names[0]);
        Transform found = root == null ? null : root.transform;
        for (int i = 1; i < names.Length && found != null; i++)
        {
            string[] parts = names[i].Split('#');
            // Without a "#" the first sibling of that name is taken. int.Parse throws
            // FormatException on a bad suffix, which Run reports.
            int nth = parts.Length > 1 ? int.Parse(parts[1]) : 1;
            Transform parent = found;
            found = null;
            // nth counts down only on children whose name matches, thanks to the short-circuit &&.
            // For "Item#2" under children Item, Other, Item: the first Item takes nth from 2 to 1,
            // Other is skipped, and the second Item reaches 0 and is found.
            for (int c = 0; c < parent.childCount && found == null; c++)
            {
                if (parent.GetChild(c).name == parts[0] && --nth == 0) found = parent.GetChild(c);
            }
        }
        // A missing step in the path and an object inactive in the hierarchy give the same error.
        // Inactive siblings still count toward #n here, as in Describe, so the numbers match what
        // show printed.
        if (found == null || !found.gameObject.activeInHierarchy) throw new ArgumentException("nothing shown at " + path);
        return found.gameObject;
    }

    /// <summary>Press and release over the first object at or under the target that takes pointer input.</summary>
    static void Press(GameObject target, float seconds)
    {
        PlayerLoop.RunFrame();
        GameObject handler = null;
        // The search looks at the target's own components first and then at its children. The
        // first component that takes a pointer down or a click decides which object gets every
        // event.
        foreach (Component c in target.GetComponentsInChildren<Component>())
        {
            if (c is IPointerClickHandler || c is IPointerDownHandler)
            {
                handler = c.gameObject;
                break;
            }
        }
        // Run reports this as "error: NAME takes no taps".
        if (handler == null) throw new ArgumentException(target.name + " takes no taps");
        // The event carries the handler's position and no event system.
        var data = new PointerEventData(null) { position = handler.transform.position };
        // Events follow a real press: down, then the hold with frames running, then up, then
        // click. Each event goes to every matching component on that object.
        foreach (IPointerDownHandler h in handler.GetComponents<IPointerDownHandler>()) h.OnPointerDown(data);
        Wait(seconds);
        foreach (IPointerUpHandler h in handler.GetComponents<IPointerUpHandler>()) h.OnPointerUp(data);
        foreach (IPointerClickHandler h in handler.GetComponents<IPointerClickHandler>()) h.OnPointerClick(data);
    }

    /// <summary>A mouse drag from the middle of the screen, over a few frames.</summary>
    static void Drag(float dx, float dy)
    {
        // Integer division: with a screen width of 1081 the start x is 540.
        var start = new Vector3(UnityEngine.Screen.width / 2, UnityEngine.Screen.height / 2);
        Input.mousePosition = start;
        // The first frame is the press at the start point, with the button both just down and
        // held.
        Input.MouseDown = Input.MouseHeld = true;
        PlayerLoop.RunFrame();
        // Five more frames move the pointer in equal fifths of the offset; for "drag 100 0" the x
        // offsets are 20, 40, 60, 80 and 100. Frames one to four report the button held, and the
        // fifth reports it released at the full offset.
        for (int i = 1; i <= 5; i++)
        {
            Input.mousePosition = start + new Vector3(dx, dy) * (i / 5f);
            Input.MouseUp = i == 5;
            Input.MouseHeld = i < 5;
            PlayerLoop.RunFrame();
        }
    }

    /// <summary>Every shown object with a text or a button, under the GUI and in the world.</summary>
    static string Screen()
    {
        var text = new StringBuilder();
        foreach (string root in new[] { "Gui", "Game" })
        {
            Describe(GameObject.Find(root).transform, root, text);
        }
        // TrimEnd drops the newline after the last printed line.
        return text.ToString().TrimEnd();
    }

    static void Describe(Transform t, string path, StringBuilder text)
    {
        CanvasGroup group = t.GetComponent<CanvasGroup>();
        // An inactive object, or one whose CanvasGroup is fully transparent, is skipped with all
        // its children.
        if (!t.gameObject.activeSelf || (group != null && group.alpha == 0)) return;
        TMP_Text label = t.GetComponent<TMP_Text>();
        Button button = t.GetComponent<Button>();
        // A button prints as "[button]" or "[disabled]" and its own text is not printed; otherwise
        // a non-empty text prints as "path: text". Objects with neither add no line, but their
        // children are still walked.
        if (button != null) text.AppendLine(path + " [" + (button.IsInteractable() ? "button" : "disabled") + "]");
        else if (label != null && !string.IsNullOrEmpty(label.text)) text.AppendLine(path + ": " + label.text);
        // Siblings are numbered per name in child order, counting hidden ones too. Children Item,
        // Item, Other print as Item, Item#2 and Other, the same form Find accepts.
        var seen = new Dictionary<string, int>();
        for (int i = 0; i < t.childCount; i++)
        {
            string name = t.GetChild(i).name;
            seen[name] = seen.GetValueOrDefault(name) + 1;
            Describe(t.GetChild(i), path + "/" + name + (seen[name] > 1 ? "#" + seen[name] : ""), text);
        }
    }
}

/// <summary>
/// The scene a Unity build would load, made in code: the objects, their components and serialized
/// fields, blank placeholders for art.
/// </summary>
public static class Scene
{
    public static void Build()
    {
        PlayerLoop.Reset();

        Game game = new GameObject("Game").AddComponent<Game>();
        // Fill creates the Game's serialized parts as children, among them the World and
        // WorldCamera read below.
        Fill(game);
        var prefabs = new List<GameObject>();
        // One inactive template per entry of the dino data, each named after its dino so
        // Game.FindDinoPrefab can look it up.
        foreach (Dino dino in Dinos.List)
        {
            prefabs.Add(DinoPrefab(game.transform, dino.Name));
        }
        game.DinoPrefabs = prefabs.ToArray();
        // Twelve blank sprites, indexed and named by IncrementalCurrency value, to match
        // Game.GetCurrencySprite, which indexes the array by that value.
        game.CurrencySprites = new Sprite[12];
        for (int i = 0; i < 12; i++)
        {
            game.CurrencySprites[i] = Sprite.Create(new Texture2D(1, 1), new Rect(0, 0, 1, 1), new Vector2(0.5f, 0.5f), 100);
            game.CurrencySprites[i].name = ((IncrementalCurrency)i).ToString();
        }
        game.WorldCamera.transform.position = new Vector3(0, 10, -80);

        World world = game.World;
        var sites = new List<BuildingSite>();
        foreach (BuildingType type in BuildingTypes.List)
        {
            // One site per building type, named after it. Sites sit 6 units apart along x starting
            // from -15, so the third is at x = -3.
            BuildingSite site = Child(world.transform, type.Name).AddComponent<BuildingSite>();
            site.BuildingType = type.Name;
            site.transform.position = new Vector3(-15 + 6 * sites.Count, 5, -18);
            Fill(site);
            sites.Add(site);
        }
        world.BuildingSites = sites.ToArray();
        world.BuildingPrefab = Child(world.transform, "BuildingPrefab").AddComponent<BuildingBehaviour>();
        Fill(world.BuildingPrefab);
        // Level1, Level2 and Level3.
        world.BuildingPrefab.Levels = Children(world.BuildingPrefab.transform, "Level", 3);
        Child(world.BuildingPrefab.transform, "Camera").AddComponent<Camera>();
        // The prefab stays inactive as a template.
        world.BuildingPrefab.gameObject.SetActive(false);
        world.Housing.transform.position = new Vector3(0, 15, -12);
        // One housing object per age, named Age1 upward, each with an MP_Dino child holding a
        // camera.
        world.Housing.AgeHousing = Children(world.Housing.transform, "Age", Ages.List.Length);
        foreach (GameObject housing in world.Housing.AgeHousing)
        {
            Child(Child(housing.transform, "MP_Dino").transform, "Camera").AddComponent<Camera>();
        }
        world.AsteroidPromptCamera.SetActive(false);

        var guiObject = new GameObject("Gui");
        ((RectTransform)guiObject.transform).sizeDelta = new Vector2(UnityEngine.Screen.width, UnityEngine.Screen.height);
        guiObject.transform.position = new Vector3(UnityEngine.Screen.width / 2, UnityEngine.Screen.height / 2);
        guiObject.AddComponent<GraphicRaycaster>();
        guiObject.AddComponent<EventSystem>();
        Gui gui = guiObject.AddComponent<Gui>();
        // Fill gives each empty panel field of Gui its own child object; panel types that derive
        // from GuiView count as fillable.
        Fill(gui);
        gui.DinoCamera.Camera.transform.SetParent(gui.DinoCamera.CameraPivot, false);
        gui.DinoCamera.MinDistance = 20;
        gui.DinoCamera.MaxDistance = 40;
        I2.Loc.LocalizationManager.Assets.Clear();
        I2.Loc.LocalizationManager.Assets.Add(new TMP_FontAsset { name = "LiberationSans" });
        DebugPanel debug = Child(guiObject.transform, "Debug").AddComponent<DebugPanel>();
        Fill(debug);

        // Each starting view gets its own bit, and a panel's HidesMask lists the bits it covers;
        // Gui.CurrentHideMask ORs the masks of the visible shown panels. The dino list hides the
        // menu and the HUDs, the four menu panels hide only the HUDs, and the camera, photo,
        // unlock, level-up, create and asteroid panels hide all three.
        PanelMask all = PanelMask.MainMenu | PanelMask.TopBar | PanelMask.BuildingHUD;
        gui.MainMenu.PanelMask = PanelMask.MainMenu;
        gui.TopBar.PanelMask = PanelMask.TopBar;
        gui.BuildingStats.PanelMask = PanelMask.BuildingHUD;
        gui.DinoList.HidesMask = PanelMask.MainMenu | PanelMask.BuildingHUD;
        foreach (Panel panel in new Panel[] { gui.Settings, gui.Shop, gui.AdBoost, gui.HardCurrencyStore })
        {
            panel.HidesMask = PanelMask.BuildingHUD;
        }
        foreach (Panel panel in new Panel[] { gui.DinoCamera, gui.DinoPhoto, gui.DinoUnlock, gui.BuildingLevelUp, gui.BuildingCreate, gui.AsteroidPrompt })
        {
            panel.HidesMask = all;
        }

        BuildingHUDPanel huds = gui.BuildingStats;
        foreach (BuildingHUDBase hud in new BuildingHUDBase[] { huds.StatsTemplate, huds.ExchangeTemplate, huds.DinoUnlockButton })
        {
            ((RectTransform)hud.transform).sizeDelta = new Vector2(UnityEngine.Screen.width, UnityEngine.Screen.height);
        }
        huds.DinoUnlockButton.gameObject.SetActive(false);

        // The main menu's buttons in a row along the bottom edge from the left, the top bar's along the top.
        MainMenuPanel menu = gui.MainMenu;
        // Buttons are 150 pixels square with their centres 75 pixels in from the left, so the
        // three sit at x = 75, 225 and 375.
        Row(new Button[] { menu.Settings.Button, menu.Shop.Button, menu.AdBoost.Button }, 75);
        Row(new Button[] { gui.TopBar.DinoButton.Button, gui.TopBar.PhotoButton, gui.TopBar.AsteroidButton }, UnityEngine.Screen.height - 75);

        DinoListPanel list = gui.DinoList;
        ((RectTransform)list.Scroll.transform).sizeDelta = new Vector2(UnityEngine.Screen.width, 600);
        list.Scroll.Content.pivot = new Vector2(0, 0.5f);
        // The content is pivoted at its left middle and moved half a screen left, so it starts at
        // the scroll view's left edge and grows rightward as the layout group adds items.
        list.Scroll.Content.anchoredPosition = new Vector2(-UnityEngine.Screen.width / 2, 0);
        list.Scroll.Content.gameObject.AddComponent<HorizontalLayoutGroup>();
        // The item template is moved into the scrolling content.
        list.Template.transform.SetParent(list.Scroll.Content, false);
        ((RectTransform)list.Template.transform).sizeDelta = new Vector2(296, 500);

        // Every GUI child except the three starting views starts inactive, the debug panel
        // included.
        for (int i = 0; i < guiObject.transform.childCount; i++)
        {
            GameObject view = guiObject.transform.GetChild(i).gameObject;
            view.SetActive(view == gui.MainMenu.gameObject || view == gui.TopBar.gameObject || view == gui.BuildingStats.gameObject);
        }
        // ShowInstant skips the intro and appends each view to GuiView.Shown, so BuildingStats,
        // added last, is on top.
        gui.MainMenu.ShowInstant();
        gui.TopBar.ShowInstant();
        gui.BuildingStats.ShowInstant();
    }

    static void Row(Button[] buttons, float y)
    {
        for (int i = 0; i < buttons.Length; i++)
        {
            var rect = (RectTransform)buttons[i].transform;
            rect.sizeDelta = new Vector2(150, 150);
            rect.position = new Vector3(75 + 150 * i, y);
        }
    }

    static GameObject Child(Transform parent, string name)
    {
        var child = new GameObject(name);
        // Passing false keeps the child's local position at zero, which places it at its parent.
        child.transform.SetParent(parent, false);
        return child;
    }

    static GameObject[] Children(Transform parent, string prefix, int count)
    {
        var children = new GameObject[count];
        for (int i = 0; i < count; i++)
        {
            // Names are numbered from 1: prefix "Level" with count 3 gives Level1 to Level3.
            children[i] = Child(parent, prefix + (i + 1));
        }
        return children;
    }

    /// <summary>A blank dino: its behaviour, a renderer and one outfit per age.</summary>
    static GameObject DinoPrefab(Transform parent, string name)
    {
        GameObject prefab = Child(parent, name);
        DinoBehaviour dino = prefab.AddComponent<DinoBehaviour>();
        Fill(dino);
        prefab.AddComponent<Renderer>().sharedMaterial = new Material { name = name };
        // One clothes object per age, named MP_Clothes1 upward, each with its own blank material
        // named after it.
        dino.Clothes = Children(prefab.transform, "MP_Clothes", Ages.List.Length);
        foreach (GameObject clothes in dino.Clothes)
        {
            clothes.AddComponent<Renderer>().sharedMaterial = new Material { name = clothes.name };
        }
        // Left inactive, so only copies made from it appear.
        prefab.SetActive(false);
        return prefab;
    }

    /// <summary>
    /// Fills a component's empty serialized fields as a scene would: a child object of the field's name
    /// holding that component, empty arrays, blank materials, and, as Unity's
    /// serializer does, an empty instance of a serializable class. Fields that the game assigns itself are left.
    /// </summary>
    static void Fill(Component component)
    {
        // Walks from the concrete type up to, but not including, MonoBehaviour. DeclaredOnly makes
        // each class level list only its own fields, so no field is visited twice.
        for (Type type = component.GetType(); type != typeof(MonoBehaviour) && type != null; type = type.BaseType)
        {
            foreach (FieldInfo field in type.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
            {
                // Follows Unity's rule: public or [SerializeField] fields are kept, minus
                // [NonSerialized] ones.
                if ((!field.IsPublic && field.GetCustomAttribute<SerializeField>() == null) || field.IsNotSerialized) continue;
                object value = field.GetValue(component);
                // A Unity object is tested through its bool conversion, so a missing or destroyed
                // reference counts as empty. Any other non-null value is kept as it is.
                if (value is UnityEngine.Object o ? o : value != null) continue;
                Type fieldType = field.FieldType;
                // Arrays are checked first, so an array field of any element type becomes empty
                // and is never filled with children.
                if (fieldType.IsArray)
                {
                    field.SetValue(component, Array.CreateInstance(fieldType.GetElementType(), 0));
                }
                else if (fieldType.IsSerializable && fieldType.IsClass && fieldType.Assembly == typeof(Game).Assembly)
                {
                    // Only serializable classes from the game's own assembly get a new instance.
                    field.SetValue(component, Activator.CreateInstance(fieldType));
                }
                else if (fieldType == typeof(Material))
                {
                    field.SetValue(component, new Material { name = field.Name });
                }
                else if (fieldType == typeof(CanvasGroup))
                {
                    field.SetValue(component, component.gameObject.AddComponent<CanvasGroup>());
                }
                else if (fieldType == typeof(GameObject))
                {
                    field.SetValue(component, Child(component.transform, field.Name));
                }
                else if (typeof(Transform).IsAssignableFrom(fieldType))
                {
                    // This branch covers RectTransform too; the new child's own transform is
                    // stored in the field.
                    field.SetValue(component, Child(component.transform, field.Name).transform);
                }
                else if (Fillable(fieldType) && !(type == typeof(MainMenuButton) && field.Name == "Panel"))
                {
                    // MainMenuButton.Panel is left empty because TopBarPanel.Start assigns its
                    // DinoButton's panel itself. Make may call Fill on the new component, so
                    // nested views are filled down their whole tree.
                    field.SetValue(component, Make(Child(component.transform, field.Name), fieldType));
                }
            }
        }
    }

    /// <summary>
    /// Game components that are filled even though they are neither Unity types nor GuiViews; any
    /// other game component type is left empty.
    /// </summary>
    static readonly Type[] ownWidgets = { typeof(TextSource), typeof(MainMenuButton), typeof(ScrollHelper), typeof(PomeloScrollRect), typeof(BuildingHUDNew), typeof(DinoListItem), typeof(HardCurrencyStoreItem), typeof(World), typeof(WorldCamera), typeof(Housing), typeof(Grid), typeof(RepeatButton) };

    static bool Fillable(Type type)
    {
        // Unity's own component types are recognized by sharing Component's assembly.
        return typeof(Component).IsAssignableFrom(type) && (type.Assembly == typeof(Component).Assembly || typeof(GuiView).IsAssignableFrom(type) || Array.IndexOf(ownWidgets, type) >= 0);
    }

    static Component Make(GameObject gameObject, Type type)
    {
        // Graphic and TMP_Text are abstract and can't be added, so the concrete Image and
        // TextMeshProUGUI are used in their place.
        if (type == typeof(Graphic)) type = typeof(Image);
        if (type == typeof(TMP_Text)) type = typeof(TextMeshProUGUI);
        Component component = gameObject.AddComponent(type);
        if (component is Button button)
        {
            // A button gets an Image as its target graphic and a Label child holding a text.
            button.targetGraphic = gameObject.AddComponent<Image>();
            Child(gameObject.transform, "Label").AddComponent<TextMeshProUGUI>();
        }
        if (component is TextSource)
        {
            gameObject.AddComponent<TextMeshProUGUI>();
        }
        // Only MonoBehaviours are filled, and this recursion is what builds each view's nested
        // parts.
        if (component is MonoBehaviour)
        {
            Fill(component);
        }
        return component;
    }
}
