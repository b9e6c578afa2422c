/*
 * Provides generic readers for a count-prefixed section of IData records: a ushort count, so at
 * most 65535 records, followed by each record's own Load.
 */
using System.Collections.Generic;

public class StaticInfoMgr
{
    public  void Load<T>(List<T> list, XQFileStream fs) where T : IData, new()
    {
        ushort count = fs.ReadUShort();
        for (int i = 0; i < count; ++i)
        {
            T item = new T(); 
            item.Load(fs);
            list.Add(item);
        }
    }

    public  void Load<T>(Dictionary<uint, T> dic, XQFileStream fs) where T : IData, new()
    {
        ushort count = fs.ReadUShort();
        for (int i = 0; i < count; ++i)
        {
            T item = new T(); 
            item.Load(fs);
            // A repeated ID overwrites the earlier record.
            dic[item.ID] = item;
        }
    }
}
