// The start: builds the scene in code, as loading it would in the engine, runs its frames through
// the engine stand-in's player loop, and takes one user action a line from standard input.
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Reflection;
using System.Threading;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using WPM;

// Act looks names up here before GameObject.Find, which skips inactive objects, so objects that
// are switched off can still be shown or driven. An earlier object of the same name drops out of
// this map but stays in the player loop.
var scene = new Dictionary<string, GameObject>();

GameObject New(string name) => scene[name] = new GameObject(name);

RectTransform Rect(string name, float x, float y)
{
    var rect = New(name).AddComponent<RectTransform>();
    // The stub keeps position and anchoredPosition as separate fields, so both are set to the same
    // point.
    rect.position = rect.anchoredPosition = new Vector2(x, y);
    return rect;
}

GameObject Layer(string name)
{
    var layer = New(name);
    // Each layer gets its own Material, so the texture offsets set on one layer never show up on
    // another.
    layer.AddComponent<Image>().material = new Material();
    return layer;
}

UnityEvent Event(Action call)
{
    var unityEvent = new UnityEvent();
    unityEvent.AddListener(call);
    return unityEvent;
}

var server = New("Server").AddComponent<TCP_Server>();
server.Particles = new[] { Rect("Marker0", 100, 200), Rect("Marker1", 700, 300), Rect("Marker2", 1300, 400) };

var earth = New("EarthController").AddComponent<MoveEarthController>();
earth.Earth = Layer("Earth");
earth.Grid = Layer("Grid");
earth.Cloud = Layer("Cloud");
earth.Cloud.AddComponent<CloudScroller>();
earth.MoveSpeed = 0.1f;
earth.CenterObj = Rect("Center", 960, 540);
// Each tuple is (ID, x, newOffset). The points share the centre's y of 540, and A, B and C lie
// left of, near and right of the centre's x of 960.
earth.points = new[] { ("A", 300f, 0.155f), ("B", 900f, 0.4f), ("C", 1500f, 0.7f) }.Select(p => new MoveEarthController.PointData
{
    ID = p.Item1, TargetObj = Rect("Point" + p.Item1, p.Item2, 540), OnImage = New("On" + p.Item1), newOffset = p.Item3
}).ToArray();
// The offsets follow the marker order: Marker0 gets -0.3, Marker1 gets -0.6 and Marker2 gets -0.9,
// each named after its marker.
earth.offsets = server.Particles.Select((marker, i) => new MoveEarthController.OffsetsData { name = marker.gameObject.name, offset = -0.3f * (i + 1) }).ToArray();
earth.mapParentRect = Rect("Map", 960, 540);
earth.scaleObj = New("ScaleObj");
earth.scaleObj.transform.localScale = new Vector3(1.5f, 1.5f, 1);
earth.fadedImage = New("FadedImage").AddComponent<RawImage>();
earth.fadeBG = New("FadeBG").AddComponent<Image>();
earth.backButton = New("BackButton");

New("Models").AddComponent<ModellSwitcher>().modells = new[] { New("Model0"), New("Model1"), New("Model2") };

var popup = New("Popup");
popup.AddComponent<Animator>();
var panel = New("PopupPanel");
// The In state shows PopupPanel and the Out state hides it. The panel itself has no components.
popup.AddComponent<PopupController>().data = new[]
{
    new PopupController.AnimData { AnimState = "In", OnStateReached = Event(() => panel.SetActive(true)) },
    new PopupController.AnimData { AnimState = "Out", OnStateReached = Event(() => panel.SetActive(false)) },
};

New("Rotator").AddComponent<Simple_rotate>().dir = new Vector3(0, 1, 0);

// The GameObject is active, so AddComponent runs the globe's Awake at once, before the countries
// and cities are added.
var globe = New("Globe").AddComponent<WorldMapGlobe>();
globe.countries.AddRange(new[] { "France", "Germany", "Hungary", "Italy", "Spain" }.Select(name => new Country { name = name }));
globe.cities.AddRange(new[] { ("Barcelona", 2f, 41f), ("Budapest", 19f, 47f), ("Paris", 2f, 49f) }.Select(c =>
{
    var place = New(c.Item1);
    place.transform.position = new Vector3(c.Item2, c.Item3, 0);
    return new City { name = c.Item1, gameObject = place };
}));
// An object named MarkerPrefab is created, as the tests also do before adding HighlightTest.
// Nothing is attached to it.
New("MarkerPrefab");
New("Tools").AddComponent<HighlightTest>();

var client = New("Client");
var tcpClient = client.AddComponent<TCP_Client>();
tcpClient.tcp_server_message = client.AddComponent<Text>();
tcpClient.OnConnected = Event(() => Debug.Log("OnConnected fired"));

New("Scaler").AddComponent<Scaler>();

// A background thread reads input, so a blocking ReadLine never stalls frames. IsBackground lets
// the process exit while that thread is still waiting.
var lines = new ConcurrentQueue<string>();
new Thread(() =>
{
    string line;
    while ((line = Console.ReadLine()) != null)
    {
        lines.Enqueue(line);
    }
    // The null marks end of input, and the frame loop stops when it reaches it.
    lines.Enqueue(null);
}) { IsBackground = true }.Start();

// A frame's deltaTime is the real time since the previous Frame returned: the 16 ms sleep plus
// input handling, but not Frame's own run. The first frame gets nearly zero.
for (var clock = System.Diagnostics.Stopwatch.StartNew(); ; Thread.Sleep(16))
{
    while (lines.TryDequeue(out var line))
    {
        if (line == null)
        {
            return;
        }
        try
        {
            // With a limit of 3, any spaces stay in the last part, so "Popup name a b" gives
            // ["Popup", "name", "a b"].
            Act(line.Split(' ', 3));
        }
        catch (Exception e)
        {
            // Reflection wraps a thrown exception in TargetInvocationException, so the inner one
            // is logged instead.
            Debug.LogError(e is TargetInvocationException ? e.InnerException : e);
        }
    }
    PlayerLoop.Frame((float)clock.Elapsed.TotalSeconds);
    clock.Restart();
}

// `show OBJECT`, or `OBJECT MEMBER [ARGS]`: a method called with ARGS, or a field set to the rest of
// the line as typed.
void Act(string[] words)
{
    // A lone word, "show" included, does nothing.
    if (words.Length < 2)
    {
        return;
    }
    var show = words[0] == "show";
    var name = words[show ? 1 : 0];
    var target = scene.GetValueOrDefault(name) ?? GameObject.Find(name) ?? throw new ArgumentException("No object named " + name);
    if (show)
    {
        Show(target);
        return;
    }
    var rest = words.Length > 2 ? words[2] : "";
    const BindingFlags Members = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic;
    // Components are searched in the order they were added, with the Transform first. Within a
    // component a field wins over a method, and the first match ends the search.
    foreach (var component in target.GetComponents<Component>())
    {
        var field = component.GetType().GetField(words[1], Members);
        if (field != null)
        {
            // Parsing uses the invariant culture, so "0.5" is read as a half. An empty rest given
            // to a float field, or any Vector2 field, throws, and the frame loop logs the
            // exception.
            field.SetValue(component, Convert.ChangeType(rest, field.FieldType, CultureInfo.InvariantCulture));
            return;
        }
        foreach (var method in component.GetType().GetMethods(Members).Where(m => m.Name == words[1]))
        {
            var parameters = method.GetParameters();
            // A lone string parameter takes the rest of the line; a Vector2 takes two numbers.
            var args = parameters.Length == 1 && parameters[0].ParameterType == typeof(string) ? new[] { rest } : rest.Split(' ', StringSplitOptions.RemoveEmptyEntries);
            // Overloads whose word count does not match are skipped. For example, "EarthController
            // Move 36 90" fits Move(Vector2), which counts as two words.
            if (parameters.Sum(p => p.ParameterType == typeof(Vector2) ? 2 : 1) != args.Length)
            {
                continue;
            }
            int next = 0;
            // The counter is shared by every Arg call. ToArray evaluates the parameters in order
            // and each Vector2's x before its y, so words are taken left to right.
            object Arg(Type type) => Convert.ChangeType(args[next++], type, CultureInfo.InvariantCulture);
            method.Invoke(component, parameters.Select(p => p.ParameterType == typeof(Vector2) ? new Vector2((float)Arg(typeof(float)), (float)Arg(typeof(float))) : Arg(p.ParameterType)).ToArray());
            return;
        }
    }
    throw new ArgumentException($"{target.name} has no field {words[1]} nor a method {words[1]} that takes \"{rest}\"");
}

void Show(GameObject target)
{
    var transform = target.transform;
    Console.WriteLine($"{target.name}: active {target.activeSelf}, position {transform.position}, localScale {transform.localScale}, rotation {transform.eulerAngles}");
    if (transform is RectTransform rect)
    {
        Console.WriteLine($"  anchoredPosition {rect.anchoredPosition}");
    }
    foreach (var graphic in target.GetComponents<Graphic>())
    {
        Console.WriteLine($"  {graphic.GetType().Name} color {graphic.color}");
        if (graphic.material != null)
        {
            // Texture offsets are printed first, then floats. The material's ints, keywords,
            // colour and render queue are not printed.
            var values = graphic.material.textureOffsets.Select(p => $"{p.Key} {p.Value}").Concat(graphic.material.floats.Select(p => $"{p.Key} {p.Value}"));
            Console.WriteLine("  material " + string.Join(", ", values));
        }
        if (graphic is Text text)
        {
            Console.WriteLine("  text: " + text.text);
        }
    }
    foreach (var animator in target.GetComponents<Animator>())
    {
        // The stub Animator only adds to this list, so every trigger set since start is shown.
        Console.WriteLine("  triggers: " + string.Join(", ", animator.triggers));
    }
}
