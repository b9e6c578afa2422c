// Stand-ins for two small plug-in parts the scripts hold: MSKBridgeImage (the chroma player's bridge image: keeps the
// source texture it is given) and FilesManager (the scan view's image creator field, none of whose members the
// scripts call). Plain stand-ins: no real rendering.
using UnityEngine;

public class MSKBridgeImage : MonoBehaviour
{
    public Texture sourceTexture;
}

public class FilesManager : MonoBehaviour { }
