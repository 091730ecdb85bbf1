// Stand-in for the Unity player, the host's part: builds the first scene, runs frames of the player
// loop and takes the player's commands from standard input, one a line.
using System;
using System.Globalization;
using System.Linq;
using FairyGUI;
using UnityEngine;

public static class Player
{
    const string help = "commands: wait S | click NAME | drag FROM TO | key K | show | quit";

    public static void Main()
    {
        Start();
        string line;
        while ((line = Console.ReadLine()) != null)
        {
            try
            {
                if (!Command(line)) break;
            }
            catch (Exception e)
            {
                Console.WriteLine(e.InnerException ?? e);
            }
        }
        PlayerPrefs.Save();
    }

    // The first scene: camera, StartGame, MessengerHelper, AdsManager and CongigsData.
    public static void Start()
    {
        new GameObject("Main Camera").AddComponent<Camera>().transform.position = new Vector3(0, 10, 0);
        new GameObject("StartGame").AddComponent<StartGame>();
        new GameObject("MessengerHelper").AddComponent<MessengerHelper>();
        new GameObject("AdsManager").AddComponent<AdsManager>();
        new GameObject("CongigsData").AddComponent<CongigsData>();
    }

    // Ends the scene and the UI as a new run of the program would; newPlayer also forgets the saved prefs.
    public static void Reset(bool newPlayer)
    {
        Scene.Reset();
        GRoot.Reset();
        Stage.Reset();
        DragDropManager.Reset();
        UIPackage.packages.Clear();
        UIObjectFactory.extensions.Clear();
        GTween.tweeners.Clear();
        PlayerPrefs.Reload(newPlayer);
    }

    // Runs one command; false on quit.
    public static bool Command(string line)
    {
        var words = line.Split(' ', StringSplitOptions.RemoveEmptyEntries);
        switch (words.FirstOrDefault())
        {
            case "wait":
                for (int i = (int)Math.Round(float.Parse(words[1], CultureInfo.InvariantCulture) / Time.deltaTime); i > 0; i--)
                    Scene.Frame();
                break;
            case "click":
                var obj = Touch(words[1]);
                Input.down = true;
                Scene.Frame();
                Input.up = true;
                Stage.inst.touchEnd = () => obj.onClick.Call();
                Scene.Frame();
                break;
            case "drag":
                var from = Touch(words[1]);
                var to = Find(GRoot.inst, words[2]) ?? throw new ArgumentException("no object " + words[2]);
                Input.down = true;
                if (from.draggable)
                    from.onDragStart.Call(0);
                Scene.Frame();
                Input.mousePosition = Point(to);
                Stage.inst.touchTarget = to;
                Input.up = true;
                Stage.inst.touchEnd = () => (DragDropManager.inst.dragging ? DragDropManager.inst.dragAgent : from).onDragEnd.Call();
                Scene.Frame();
                break;
            case "key":
                Input.key = Enum.Parse<KeyCode>(words[1], true);
                Scene.Frame();
                break;
            case "show":
                Show(GRoot.inst, 0);
                break;
            case "quit":
                return false;
            default:
                Console.WriteLine(help);
                break;
        }
        return true;
    }

    static GObject Touch(string name)
    {
        var obj = Find(GRoot.inst, name) ?? throw new ArgumentException("no object " + name);
        Input.mousePosition = Point(obj);
        Stage.inst.touchTarget = obj;
        return obj;
    }

    // The top-most shown object of that name.
    static GObject Find(GObject obj, string name)
    {
        if (!obj.visible) return null;
        if (obj.name == name) return obj;
        if (obj is GComponent com)
            for (int i = com.numChildren - 1; i >= 0; i--)
                if (Find(com.GetChildAt(i), name) is GObject found) return found;
        return null;
    }

    // The object's centre as a Unity screen point (y grows upward).
    static Vector3 Point(GObject obj)
    {
        float x = obj.width / 2, y = obj.height / 2;
        for (var o = obj; o != null; o = o.parent)
        {
            x += o.x;
            y += o.y;
        }
        return new Vector3(x, Screen.height - y, 0);
    }

    static void Show(GObject obj, int depth)
    {
        string line = new string(' ', depth * 2) + (obj.name == "" ? obj.GetType().Name : obj.name);
        if (obj.text != null) line += " \"" + obj.text + "\"";
        if (obj.icon != null) line += " icon=" + obj.icon;
        if (obj is GImage image) line += " fill=" + image.fillAmount.ToString("0.00");
        if (obj is GProgressBar bar) line += " value=" + bar.value.ToString("0.0");
        if (!obj.visible) line += " (hidden)";
        Console.WriteLine(line);
        if (obj is GComponent com)
            foreach (var child in com.children)
                if (!(obj is GButton && (child.name == "title" || child.name == "icon")))
                    Show(child, depth + 1);
        if (obj is GLoader loader && loader.component != null)
            Show(loader.component, depth + 1);
    }
}
