// Stand-in for the Unity player: starts the back-end stand-in, loads the main scene, runs frames and
// reads typed commands (call, tap, drag, touch, key, type, wait, show, camera, found, lost, link, recorded, quit) until
// quit or end of input. With a back end's URL as second argument it uses that back end instead of starting its own.
using System;
using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace StandInPlayer
{
    public static class Program
    {
        public static int Main(string[] args)
        {
            string runFolder = Path.GetFullPath(args.Length > 0 ? args[0] : "run");
            string serverUrl = args.Length > 1 ? args[1] : null;
            using (GameServer.Server server = serverUrl == null ? GameServer.Server.Start() : null)
            {
                if (!Scene.Boot(runFolder, serverUrl ?? server.BaseUrl))
                {
                    Console.WriteLine("主菜单没有出现");
                }
                Console.Write(Scene.Describe());
                string line;
                while (!EngineHost.QuitRequested && (line = Console.ReadLine()) != null)
                {
                    try
                    {
                        if (!Run(line.Trim()))
                        {
                            break;
                        }
                    }
                    catch (Exception e)
                    {
                        Console.WriteLine("error: " + (e.InnerException ?? e).Message);
                    }
                }
            }
            return 0;
        }

        /// <summary>Runs one typed command; false on quit.</summary>
        public static bool Run(string line)
        {
            string[] words = line.Split(new[] { ' ' }, 3, StringSplitOptions.RemoveEmptyEntries);
            if (words.Length == 0)
            {
                return true;
            }
            string rest = line.Substring(words[0].Length).Trim();
            switch (words[0])
            {
                case "quit":
                    return false;
                case "show":
                    Console.Write(Scene.Describe());
                    return true;
                case "wait":
                    EngineHost.RunFor(Number(rest));
                    return true;
                case "call":
                    GameObject target = Need(words[1]);
                    string[] callArgs = words.Length > 2 ? words[2].Split(new[] { ' ' }, 2) : new string[0];
                    Scene.Call(target, callArgs[0], callArgs.Length > 1 ? callArgs[1] : null);
                    break;
                case "tap":
                    // The click goes only to the handlers on the named object itself. Unity's
                    // EventSystem would instead pass it up to the nearest parent that handles it,
                    // so the path must name the object that carries the handler.
                    Send<IPointerClickHandler>(Need(words[1]), h => h.OnPointerClick(new PointerEventData(EventSystem.current)));
                    break;
                case "drag":
                    GameObject dragged = Need(words[1]);
                    string[] move = words[2].Split(' ');
                    var drag = new PointerEventData(EventSystem.current) { pressPosition = new Vector2(Screen.width / 2f, Screen.height / 2f) };
                    drag.position = drag.pressPosition;
                    // One begin, a single drag carrying the whole delta, then the end. Unity's
                    // input module would also send pointer down, potential drag, drag events over
                    // several frames, and pointer up.
                    Send<IBeginDragHandler>(dragged, h => h.OnBeginDrag(drag));
                    drag.delta = new Vector2(Number(move[0]), Number(move[1]));
                    drag.position = drag.pressPosition + drag.delta;
                    Send<IDragHandler>(dragged, h => h.OnDrag(drag));
                    Send<IEndDragHandler>(dragged, h => h.OnEndDrag(drag));
                    break;
                case "touch":
                    string[] touch = rest.Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
                    EasyTouch.HostRaise((EasyTouch.EvtType)Enum.Parse(typeof(EasyTouch.EvtType), touch[0], true), new Gesture
                    {
                        position = new Vector2(Number(touch[1]), Number(touch[2])),
                        touchCount = touch[0].Contains("2Fingers") || touch[0].Contains("Pinch") ? 2 : 1,
                        deltaPinch = touch.Length > 3 ? Number(touch[3]) : 0,
                    });
                    break;
                case "key":
                    Input.HostPress((KeyCode)Enum.Parse(typeof(KeyCode), rest, true));
                    break;
                case "type":
                    // Setting text directly raises onValueChanged but not onEndEdit or onSubmit,
                    // unlike a user finishing an edit in Unity.
                    Need(words[1]).GetComponent<InputField>().text = words.Length > 2 ? words[2] : string.Empty;
                    break;
                case "camera":
                    foreach (EasyAR.ARCameraBehaviour cam in UnityEngine.Object.FindObjectsOfType<EasyAR.ARCameraBehaviour>())
                    {
                        cam.HostTextMessage(rest);
                    }
                    break;
                case "found":
                case "lost":
                    EasyAR.TargetAbstractBehaviour tracked = rest == "slam"
                        ? UnityEngine.Object.FindObjectsOfType<ARSceneSlam>().FirstOrDefault()
                        : (EasyAR.TargetAbstractBehaviour)UnityEngine.Object.FindObjectsOfType<EasyAR.ImageTargetBehaviour>().FirstOrDefault();
                    if (tracked == null)
                    {
                        Console.WriteLine(rest == "slam" ? "没有SLAM场景" : "没有识别图");
                        return true;
                    }
                    if (words[0] == "found")
                    {
                        tracked.HostFound();
                    }
                    else
                    {
                        tracked.HostLost();
                    }
                    break;
                case "link":
                    UniWebView view = UnityEngine.Object.FindObjectsOfType<UniWebView>().FirstOrDefault();
                    if (view == null)
                    {
                        Console.WriteLine("没有打开的网页");
                        return true;
                    }
                    view.HostNavigate(rest);
                    break;
                case "recorded":
                    foreach (EasyAR.RecorderBaseBehaviour recorder in UnityEngine.Object.FindObjectsOfType<EasyAR.RecorderBaseBehaviour>())
                    {
                        recorder.HostFinishRecord();
                    }
                    break;
                default:
                    Console.WriteLine("commands: call <path> <Method> [arg], tap <path>, drag <path> <dx> <dy>, touch <event> <x> <y> [pinch], key <KeyCode>, "
                        + "type <path> <text>, wait <s>, show, camera <text>, found [slam], lost [slam], link <url>, recorded, quit");
                    return true;
            }
            EngineHost.RunFor(0.5f);
            Console.Write(Scene.Describe());
            return true;
        }

        /// <summary>Sends an event to the active and enabled components of go that handle it, as the EventSystem does.</summary>
        static void Send<T>(GameObject go, Action<T> send)
        {
            foreach (T handler in go.GetComponents<T>())
            {
                if (!(handler is Behaviour b) || b.isActiveAndEnabled)
                {
                    send(handler);
                }
            }
        }

        static float Number(string text)
        {
            return float.Parse(text, System.Globalization.CultureInfo.InvariantCulture);
        }

        static GameObject Need(string path)
        {
            return Scene.Find(path) ?? throw new ArgumentException("no object at " + path);
        }
    }
}
