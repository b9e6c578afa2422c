// Stand-in for the Unity player: starts the back-end stand-in, loads the main scene, runs frames and
// reads typed commands (call, type, wait, show, camera, found, lost, quit) until quit or end of input.
using System;
using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

namespace StandInPlayer
{
    public static class Program
    {
        public static int Main(string[] args)
        {
            string runFolder = Path.GetFullPath(args.Length > 0 ? args[0] : "run");
            using (GameServer.Server server = GameServer.Server.Start())
            {
                if (!Scene.Boot(runFolder, server.BaseUrl))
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
                    EngineHost.RunFor(float.Parse(rest, System.Globalization.CultureInfo.InvariantCulture));
                    return true;
                case "call":
                    GameObject target = Need(words[1]);
                    string[] callArgs = words.Length > 2 ? words[2].Split(new[] { ' ' }, 2) : new string[0];
                    Scene.Call(target, callArgs[0], callArgs.Length > 1 ? callArgs[1] : null);
                    break;
                case "type":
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
                    EasyAR.ImageTargetBehaviour image = UnityEngine.Object.FindObjectsOfType<EasyAR.ImageTargetBehaviour>().FirstOrDefault();
                    if (image == null)
                    {
                        Console.WriteLine("没有识别图");
                        return true;
                    }
                    if (words[0] == "found")
                    {
                        image.HostFound();
                    }
                    else
                    {
                        image.HostLost();
                    }
                    break;
                default:
                    Console.WriteLine("commands: call <path> <Method> [arg], type <path> <text>, wait <s>, show, camera <text>, found, lost, quit");
                    return true;
            }
            EngineHost.RunFor(0.5f);
            Console.Write(Scene.Describe());
            return true;
        }

        static GameObject Need(string path)
        {
            return Scene.Find(path) ?? throw new ArgumentException("no object at " + path);
        }
    }
}
