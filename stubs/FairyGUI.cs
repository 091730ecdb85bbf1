// Stand-in for FairyGUI: an object tree built from the layout files under Resources/UI/<package>/,
// events, drag and drop, transitions, tweens and the per-frame update. Not FairyGUI itself; written
// from the game's calls.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Xml.Linq;
using UnityEngine;

namespace FairyGUI.Utils
{
    public class XML
    {
        public readonly XElement element;
        public XML(XElement element) { this.element = element; }
    }
}

namespace FairyGUI
{
    using FairyGUI.Utils;

    public class EventContext
    {
        public object data;
        public bool isDefaultPrevented;
        public void PreventDefault() { isDefaultPrevented = true; }
    }

    public class EventListener
    {
        readonly List<Action<EventContext>> callbacks = new List<Action<EventContext>>();
        public bool isEmpty => callbacks.Count == 0;
        public void Add(Action callback) { callbacks.Add(context => callback()); }
        public void Add(Action<EventContext> callback) { callbacks.Add(callback); }
        public EventContext Call(object data = null)
        {
            var context = new EventContext { data = data };
            foreach (var callback in callbacks.ToList()) callback(context);
            return context;
        }
    }

    public class GObject
    {
        public string name = "", resourceURL;
        public float x, y, width, height, alpha = 1, scaleX = 1, scaleY = 1;
        public bool visible = true, enabled = true, draggable;
        public GComponent parent { get; internal set; }
        public readonly EventListener onClick = new EventListener(), onDragStart = new EventListener(),
            onDragEnd = new EventListener(), onDrop = new EventListener();
        public virtual string text { get; set; }
        public virtual string icon { get; set; }
        public Vector3 position { get => new Vector3(x, y, 0); set { x = value.x; y = value.y; } }
        public float actualWidth => width * scaleX;
        public void SetScale(float sx, float sy) { scaleX = sx; scaleY = sy; }
        /// <summary>
        /// Only detaches from the parent. FairyGUI's Dispose also frees the display object, leaving
        /// it unusable.
        /// </summary>
        public void Dispose() { parent?.RemoveChild(this); }
        public GComponent asCom => this as GComponent;
        public GButton asButton => this as GButton;
        public GList asList => this as GList;
        public GGraph asGraph => this as GGraph;
        public GLoader asLoader => this as GLoader;
        public GImage asImage => this as GImage;
        public GProgressBar asProgress => this as GProgressBar;
        internal virtual void Tick() { }
    }

    public class GComponent : GObject
    {
        internal readonly List<GObject> children = new List<GObject>();
        internal readonly List<Transition> transitions = new List<Transition>();
        public int numChildren => children.Count;
        public GObject AddChild(GObject child)
        {
            child.parent?.RemoveChild(child);
            children.Add(child);
            child.parent = this;
            return child;
        }
        public void RemoveChild(GObject child)
        {
            if (children.Remove(child)) child.parent = null;
        }
        public GObject GetChild(string name) => children.FirstOrDefault(c => c.name == name);
        public GObject GetChildAt(int index) => children[index];
        public Transition GetTransition(string name) => transitions.FirstOrDefault(t => t.name == name);
        public virtual void ConstructFromXML(XML xml) { }
        protected virtual void OnUpdate() { }
        internal override void Tick()
        {
            OnUpdate();
            foreach (var child in children.ToList()) child.Tick();
        }
    }

    public class GButton : GComponent
    {
        string _title, _icon;
        public string title
        {
            get => _title;
            set { _title = value; GetChild("title")?.text = value; }
        }
        public override string text { get => title; set => title = value; }
        public override string icon
        {
            get => _icon;
            set { _icon = value; GetChild("icon")?.icon = value; }
        }
    }

    public class GLoader : GObject
    {
        string _url;
        public GComponent component { get; private set; }
        public string url
        {
            get => _url;
            set { _url = value; component = UIPackage.CreateObjectFromURL(value) as GComponent; }
        }
        public override string icon { get => url; set => url = value; }
        internal override void Tick() { component?.Tick(); }
    }

    public class GTextField : GObject { }
    public class GImage : GObject { public float fillAmount = 1; }
    public class GProgressBar : GComponent { public double value; }
    public class GoWrapper
    {
        public GameObject gameObject;
        public GoWrapper(GameObject go) { gameObject = go; }
    }
    public class GGraph : GObject
    {
        public GoWrapper nativeObject;
        public void SetNativeObject(GoWrapper wrapper) { nativeObject = wrapper; }
    }

    public delegate void ListItemRenderer(int index, GObject item);
    public class GList : GComponent
    {
        public string defaultItem;
        public ListItemRenderer itemRenderer;
        // Items come from defaultItem, laid in rows as many as the list's width holds.
        public int numItems
        {
            get => numChildren;
            set
            {
                // Only adds items. In FairyGUI, lowering numItems removes the extra items; here
                // they stay, and the getter keeps counting them.
                while (numChildren < value)
                {
                    var item = UIPackage.CreateObjectFromURL(defaultItem);
                    int columns = Math.Max(1, (int)(width / item.width));
                    item.position = new Vector3(numChildren % columns * item.width, numChildren / columns * item.height, 0);
                    AddChild(item);
                }
                for (int i = 0; i < value; i++) itemRenderer?.Invoke(i, GetChildAt(i));
            }
        }
    }

    public class GRoot : GComponent
    {
        static GRoot _inst;
        public static GRoot inst
        {
            get
            {
                if (_inst == null)
                {
                    _inst = new GRoot();
                    new GameObject("Stage").AddComponent<StageEngine>();
                }
                return _inst;
            }
        }
        internal static void Reset() { _inst = null; }
        // Design size equals the screen size, so local and global coordinates agree.
        public void SetContentScaleFactor(int designWidth, int designHeight, UIContentScaler.ScreenMatchMode mode) { }
        /// <summary>
        /// Both return the point unchanged. FairyGUI converts between screen coordinates and the
        /// object's own coordinates.
        /// </summary>
        public Vector2 GlobalToLocal(Vector2 p) => p;
        public Vector2 LocalToGlobal(Vector2 p) => p;
        /// <summary>
        /// Only logs, whereas FairyGUI plays the clip at the stage volume.
        /// </summary>
        public void PlayOneShotSound(AudioClip clip) { Debug.Log($"[audio] sound {clip?.name} at {Stage.inst.soundVolume}"); }
    }

    // Runs FairyGUI's frame late in the Unity loop: the touch that ended, tweens and transitions,
    // then OnUpdate on the stage.
    public class StageEngine : MonoBehaviour
    {
        void LateUpdate()
        {
            var touchEnd = Stage.inst.touchEnd;
            Stage.inst.touchEnd = null;
            touchEnd?.Invoke();
            GTween.Update();
            GRoot.inst.Tick();
        }
    }

    public class Stage
    {
        public static Stage inst { get; private set; } = new Stage();
        internal static void Reset() { inst = new Stage(); }
        public float soundVolume = 1;
        public GObject touchTarget;
        internal Action touchEnd;
    }

    public class UIContentScaler { public enum ScreenMatchMode { MatchWidthOrHeight } }
    public static class UIConfig { public static NAudioClip buttonSound; }
    public class NAudioClip
    {
        public AudioClip nativeClip;
        public NAudioClip(AudioClip clip) { nativeClip = clip; }
    }

    public static class UIObjectFactory
    {
        internal static Dictionary<string, Type> extensions = new Dictionary<string, Type>();
        public static void SetPackageItemExtension(string url, Type type) { extensions[url] = type; }
    }

    public class UIPackage
    {
        internal static HashSet<string> packages = new HashSet<string>();
        static readonly Dictionary<string, Type> kinds = new Dictionary<string, Type> {
            ["component"] = typeof(GComponent), ["button"] = typeof(GButton), ["list"] = typeof(GList),
            ["graph"] = typeof(GGraph), ["text"] = typeof(GTextField), ["image"] = typeof(GImage),
            ["loader"] = typeof(GLoader), ["progress"] = typeof(GProgressBar) };

        /// <summary>
        /// Records only the folder name, whereas FairyGUI reads the package description file here.
        /// </summary>
        public static UIPackage AddPackage(string path)
        {
            packages.Add(Path.GetFileName(path));
            return new UIPackage();
        }
        public static GObject CreateObject(string pkg, string res) => CreateObjectFromURL("ui://" + pkg + "/" + res);
        static string[] Split(string url) => url != null && url.StartsWith("ui://") ? url.Substring(5).Split('/') : null;

        public static GObject CreateObjectFromURL(string url)
        {
            var p = Split(url);
            if (p == null || !packages.Contains(p[0])) return null;
            var file = Path.Combine(Resources.Root, "UI", p[0], p[1] + ".xml");
            return File.Exists(file) ? Build(XElement.Load(file), p[0], url) : null;
        }

        public static object GetItemAssetByURL(string url)
        {
            var p = Split(url);
            var clip = p != null && packages.Contains(p[0]) ? Resources.Load<AudioClip>("UI/" + p[0] + "/" + p[1]) : null;
            return clip == null ? null : new NAudioClip(clip);
        }

        // An extension object gets its children first, then ConstructFromXML.
        static GObject Build(XElement e, string pkg, string url)
        {
            var obj = (GObject)Activator.CreateInstance(url != null && UIObjectFactory.extensions.TryGetValue(url, out var t) ? t : kinds[e.Name.LocalName]);
            obj.resourceURL = url;
            Apply(obj, e);
            if (obj is GComponent com)
            {
                foreach (var c in e.Elements())
                {
                    if (c.Name.LocalName == "transition")
                    {
                        com.transitions.Add(new Transition((string)c.Attribute("name"), (float?)c.Attribute("duration") ?? 0.3f));
                        continue;
                    }
                    var src = (string)c.Attribute("src");
                    var child = src != null ? CreateObjectFromURL("ui://" + pkg + "/" + src) : Build(c, pkg, null);
                    Apply(child, c);
                    com.AddChild(child);
                }
                com.ConstructFromXML(new XML(e));
            }
            return obj;
        }

        static float[] Pair(XElement e, string attr) => ((string)e.Attribute(attr))?.Split(',').Select(s => float.Parse(s, CultureInfo.InvariantCulture)).ToArray();

        static void Apply(GObject obj, XElement e)
        {
            obj.name = (string)e.Attribute("name") ?? obj.name;
            if (Pair(e, "xy") is float[] xy) { obj.x = xy[0]; obj.y = xy[1]; }
            if (Pair(e, "size") is float[] size) { obj.width = size[0]; obj.height = size[1]; }
            if (e.Attribute("text") != null) obj.text = (string)e.Attribute("text");
            if ((string)e.Attribute("visible") == "false") obj.visible = false;
            if (obj is GList list) list.defaultItem = (string)e.Attribute("defaultItem") ?? list.defaultItem;
        }
    }

    public class Transition
    {
        public readonly string name;
        readonly float duration;
        GTweener playing;
        public Transition(string name, float duration) { this.name = name; this.duration = duration; }
        // Playing again first completes a play still running, its callback included.
        public void Play(Action onComplete = null)
        {
            playing?.Kill(true);
            // No property is animated: a play only waits the duration before its callback, unlike
            // FairyGUI, which drives the transition's keyframes.
            playing = GTween.DelayedCall(duration).OnComplete(() => onComplete?.Invoke());
        }
        /// <summary>
        /// Same as Play, whereas FairyGUI runs the transition backwards.
        /// </summary>
        public void PlayReverse(Action onComplete) { Play(onComplete); }
        public void Stop() { playing?.Kill(); }
        /// <summary>
        /// Ignored, so a transition starts only through Play; in FairyGUI this turns auto play on
        /// or off.
        /// </summary>
        public void SetAutoPlay(bool value, int times, float delay) { }
    }

    public class TweenValue
    {
        public Vector3 vec3;
        public Vector2 vec2 => vec3;
    }

    public class GTweener
    {
        internal float duration, elapsed;
        internal Vector3 start, end;
        internal bool killed;
        public readonly TweenValue value = new TweenValue();
        Action<GTweener> onUpdate;
        Action onComplete;
        public GTweener OnUpdate(Action<GTweener> callback) { onUpdate = callback; return this; }
        public GTweener OnComplete(Action callback) { onComplete = callback; return this; }
        // complete: a tween still running calls its OnComplete first.
        public void Kill(bool complete = false)
        {
            if (killed) return;
            killed = true;
            if (complete) onComplete?.Invoke();
        }
        internal void Step()
        {
            elapsed += Time.deltaTime;
            value.vec3 = Vector3.Lerp(start, end, Math.Min(1, duration > 0 ? elapsed / duration : 1));
            onUpdate?.Invoke(this);
            if (elapsed < duration - 1e-4f) return;
            killed = true;
            onComplete?.Invoke();
        }
    }

    public static class GTween
    {
        internal static List<GTweener> tweeners = new List<GTweener>();
        public static GTweener DelayedCall(float delay) => To(Vector3.zero, Vector3.zero, delay);
        public static GTweener To(Vector3 start, Vector3 end, float duration)
        {
            var t = new GTweener { start = start, end = end, duration = duration };
            tweeners.Add(t);
            return t;
        }
        internal static void Update()
        {
            foreach (var t in tweeners.ToList())
                if (!t.killed) t.Step();
            tweeners.RemoveAll(t => t.killed);
        }
    }

    public class DragDropManager
    {
        static DragDropManager _inst;
        public static DragDropManager inst => _inst ??= new DragDropManager();
        internal static void Reset() { _inst = null; }
        public readonly GLoader dragAgent = new GLoader();
        object sourceData;
        public bool dragging { get; private set; }

        // The agent's own drag end comes first: it drops on the touched object that takes drops.
        DragDropManager()
        {
            dragAgent.onDragEnd.Add(() =>
            {
                if (!dragging) return;
                dragging = false;
                for (var target = Stage.inst.touchTarget; target != null; target = target.parent)
                    if (!target.onDrop.isEmpty)
                    {
                        target.onDrop.Call(sourceData);
                        break;
                    }
            });
        }

        public void StartDrag(GObject source, string icon, object sourceData, int touchPointID)
        {
            // Only records the data and loads the icon. FairyGUI also puts the agent on the root
            // and moves it with the touch.
            dragging = true;
            this.sourceData = sourceData;
            dragAgent.url = icon;
        }
    }
}
