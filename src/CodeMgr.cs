/*
 * Keeps a singleton list of codes, loaded one per line from the text resource "code" on the first
 * Instance access, and returns them by position.
 */
using System.IO;
using UnityEngine;
using System;
using System.Collections.Generic;

public class CodeMgr
{
    List<string> mCodeList = new List<string>();

    private CodeMgr() { }
    static CodeMgr mInstance = null;
    public static CodeMgr Instance
    {
        get
        {
            if (mInstance == null)
            {
                mInstance = new CodeMgr();
                mInstance.Load();
            }
            return mInstance;
        }
    }

	public void Load()
    {
        TextAsset txt = Resources.Load("code") as TextAsset;
        using (StreamReader reader = new StreamReader(new MemoryStream(txt.bytes)))
        {
            String line;
            // Reading stops at end of file or at the first empty line; duplicate lines are
            // dropped, so later entries move to lower ids.
            while (!String.IsNullOrEmpty(line = reader.ReadLine()))
            {
                if (!mCodeList.Contains(line))
                { 
                    mCodeList.Add(line);
                }
            }
        }
    }

    public string GetCode(int id)
    {
        
        // Ids at or past the count give an empty string.
        if (id < mCodeList.Count)
        {
            return mCodeList[id];
        }
        return string.Empty;
    }
}
