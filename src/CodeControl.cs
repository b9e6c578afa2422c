/*
 * Loads the lines of the "code" text resource into mCodeList on Awake and returns them by index.
 */
using System.Collections.Generic;
using UnityEngine;
using System.IO;

public class CodeControl : MonoBehaviour
{
    public List<string> mCodeList = new List<string>();
    public static CodeControl Instance=null;

    private void Awake()
    {
        Instance = this;
        Load();
    }

    void Load()
    {
        TextAsset binAsset = Resources.Load("code") as TextAsset;

        using (StreamReader sr = new StreamReader(new MemoryStream(binAsset.bytes)))
        {
            string line=null;
    
            // Reading stops at the first empty line or at the end of the text, and repeated lines
            // are skipped, so the lines a, b, a, c become index 0 a, 1 b and 2 c.
            while(!string.IsNullOrEmpty(line = sr.ReadLine()))
            {
                if(!mCodeList.Contains(line))
                {
                    mCodeList.Add(line);
                }
            }
        }
    }

    public string GetCode(int id)
    {
        if (id < mCodeList.Count)
        {
            return mCodeList[id];
        }
        return string.Empty;
    }
  
}
