// Stand-in for the Unity player's scene load: lays out the main scene's root objects that the scripts
// find (as the main scene would hold them, and no more), then runs frames. The player and the tests start here.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using UnityEngine;
using UnityEngine.UI;

namespace StandInPlayer
{
    public static class Scene
    {
        // The hosts the scripts name, all pointed at the back-end stand-in.
        static readonly string[] CodeHosts =
        {
            "http://203.0.113.10:8080", "https://res-bucket.oss.example", "https://aip.baidubce.com", "https://storage.example",
        };

        public static void MapHosts(string serverBaseUrl)
        {
            foreach (string host in CodeHosts)
            {
                EngineHost.MapHost(host, serverBaseUrl);
            }
        }

        /// <summary>A fresh start of the app in runFolder, its hosts mapped to serverBaseUrl (null: no server, as offline).</summary>
        public static void Load(string runFolder, string serverBaseUrl)
        {
            ResetStatics(typeof(ClientStart).Assembly);
            ResetStatics(typeof(EasyAR.ARBuilder).Assembly);
            EngineHost.Reset(runFolder);
            if (serverBaseUrl != null)
            {
                MapHosts(serverBaseUrl);
            }

            var roots = new List<GameObject>();
            GameObject Root(string name, params Type[] components)
            {
                var go = new GameObject(name);
                go.SetActive(false);
                foreach (Type t in components)
                {
                    go.AddComponent(t);
                }
                roots.Add(go);
                return go;
            }

            GameObject client = Root("ClientStart", typeof(ClientStart));
            GameObject bg = new GameObject("bg");
            bg.SetActive(false);
            GameObject bgImage = new GameObject("bg");
            bgImage.transform.SetParent(new GameObject("Canvas").transform, false);
            bgImage.transform.parent.SetParent(bg.transform, false);
            bgImage.AddComponent<Animator>();
            bgImage.AddComponent<Image>();
            new GameObject("icon").AddComponent<Image>().transform.SetParent(bgImage.transform, false);
            client.GetComponent<ClientStart>().bg = bg;

            Root("ResManager", typeof(ResManager));
            Root("BDToolMgr", typeof(BDToolMgr));
            Root("MyRecording", typeof(MyRecording));
            Root("ADMgr", typeof(ADMgr));
            Root("ShareManager", typeof(cn.sharesdk.unity3d.ShareSDK), typeof(ShareManager));

            GameObject ar = Root("Mine_EasyAR");
            Child(ar, "CameraDevice", typeof(EasyAR.CameraDeviceBehaviour));
            Child(ar, "ImageTracker", typeof(EasyAR.ImageTrackerBehaviour));
            Child(ar, "ARSceneTracker");
            GameObject arCamera = Child(ar, "ARCamera", typeof(EasyAR.ARCameraBehaviour), typeof(Camera));
            Child(ar, "Recorder", typeof(EasyAR.VideoRecorderBehaviour));
            ar.AddComponent<EasyAR.EasyARBehaviour>().renderCam = arCamera.GetComponent<Camera>();
            ar.AddComponent<EasyAR.ARIsEasyBehaviour>();

            Root("UIShuiYin", typeof(UIShuiYin));
            GameObject scanCam = Root("ScanUICam", typeof(ScanUICam), typeof(Camera));
            scanCam.GetComponent<ScanUICam>().scanCam = scanCam.GetComponent<Camera>();
            Root("FrameExtract", typeof(RenderHeads.Media.AVProVideo.Demos.FrameExtract));
            Root("TipBoxMgr", typeof(TipBoxMgr));

            foreach (GameObject go in roots)
            {
                EngineHost.FillFields(go);
            }
            foreach (GameObject go in roots)
            {
                go.SetActive(true);
            }
        }

        static GameObject Child(GameObject parent, string name, params Type[] components)
        {
            var go = new GameObject(name);
            go.transform.SetParent(parent.transform, false);
            foreach (Type t in components)
            {
                go.AddComponent(t);
            }
            return go;
        }

        /// <summary>Loads the scene and runs frames until the main menu shows; false when it does not within the wall limit.</summary>
        public static bool Boot(string runFolder, string serverBaseUrl, double wallSeconds = 30)
        {
            Load(runFolder, serverBaseUrl);
            // Then lets the home page's first downloads (previews) finish, as a user waits for the screen to settle.
            return EngineHost.RunUntil(() => Window(UIFlag.UI_MainMenu) != null, wallSeconds)
                && EngineHost.RunUntil(() => EngineHost.PendingRequests == 0, wallSeconds);
        }

        /// <summary>The window of that flag when it is open.</summary>
        public static UIWindowBase Window(UIFlag flag)
        {
            UIWindowBase w = GameManager.Instance.UIMgr.FindUI(flag);
            return w != null && w.gameObject.activeInHierarchy ? w : null;
        }

        public static IEnumerable<UIWindowBase> OpenWindows()
        {
            return EngineHost.RootObjects().Where(go => go.activeInHierarchy)
                .SelectMany(go => go.GetComponentsInChildren<UIWindowBase>()).Where(w => w.gameObject.activeInHierarchy);
        }

        /// <summary>The texts a user sees under go: active Text components that are not empty, in hierarchy order.</summary>
        public static List<string> Texts(GameObject go)
        {
            return go.GetComponentsInChildren<Text>().Where(t => !string.IsNullOrEmpty(t.text)).Select(t => t.text).ToList();
        }

        /// <summary>What is on screen: each open window with its texts.</summary>
        public static string Describe()
        {
            var sb = new System.Text.StringBuilder();
            foreach (UIWindowBase w in OpenWindows())
            {
                sb.AppendLine("[" + w.UIID + "] " + string.Join(" | ", Texts(w.gameObject)));
            }
            return sb.ToString();
        }

        /// <summary>The GameObject at a path of names from a root ("UI_MainMenu/..." may start with the window flag's prefab name).</summary>
        public static GameObject Find(string path)
        {
            string[] parts = path.Split(new[] { '/' }, 2);
            foreach (GameObject root in EngineHost.RootObjects())
            {
                string name = root.name.Replace("(Clone)", "");
                if (string.Equals(name, parts[0], StringComparison.OrdinalIgnoreCase))
                {
                    if (parts.Length == 1)
                    {
                        return root;
                    }
                    Transform t = root.transform.Find(parts[1]);
                    if (t != null)
                    {
                        return t.gameObject;
                    }
                }
            }
            return null;
        }

        /// <summary>Calls a method by name on the first component of go that has it (what a tap on a button does).</summary>
        public static object Call(GameObject go, string method, string arg = null)
        {
            foreach (Component c in go.GetComponents<Component>())
            {
                MethodInfo m = c.GetType().GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic)
                    .FirstOrDefault(x => x.Name == method && x.GetParameters().Length == (arg == null ? 0 : 1));
                if (m != null)
                {
                    object[] args = arg == null ? new object[0] : new[] { Convert(arg, m.GetParameters()[0].ParameterType, go) };
                    return m.Invoke(c, args);
                }
            }
            throw new MissingMethodException(go.name, method);
        }

        static object Convert(string arg, Type type, GameObject go)
        {
            if (type == typeof(string))
            {
                return arg;
            }
            if (type.IsEnum)
            {
                return Enum.Parse(type, arg, true);
            }
            if (typeof(Component).IsAssignableFrom(type))
            {
                GameObject target = Find(arg) ?? go.transform.Find(arg)?.gameObject;
                return target == null ? null : target.GetComponent(type);
            }
            return System.Convert.ChangeType(arg, type, System.Globalization.CultureInfo.InvariantCulture);
        }

        /// <summary>Sets every static field of the assembly's types back to its start value, as a fresh process has them.</summary>
        static void ResetStatics(Assembly assembly)
        {
            foreach (Type t in assembly.GetTypes())
            {
                if (t.IsGenericTypeDefinition)
                {
                    continue;
                }
                foreach (FieldInfo f in t.GetFields(BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if (!f.IsLiteral && !f.IsInitOnly)
                    {
                        f.SetValue(null, f.FieldType.IsValueType ? Activator.CreateInstance(f.FieldType) : null);
                    }
                }
                // TypeInitializer.Invoke does not run a class constructor a second time: it is called from IL. A type
                // with static readonly fields keeps them (compiled code may hold their values), so its own is not re-run.
                if (t.TypeInitializer != null && !t.Name.Contains("<")
                    && !t.GetFields(BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly).Any(f => f.IsInitOnly))
                {
                    var rerun = new System.Reflection.Emit.DynamicMethod("cctor", null, Type.EmptyTypes, t.Module, true);
                    System.Reflection.Emit.ILGenerator il = rerun.GetILGenerator();
                    il.Emit(System.Reflection.Emit.OpCodes.Call, t.TypeInitializer);
                    il.Emit(System.Reflection.Emit.OpCodes.Ret);
                    rerun.Invoke(null, null);
                }
            }
        }
    }
}
