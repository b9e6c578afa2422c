/*
 * Pools UI list items instantiated from one prefab under one parent. OccupyItem hands out pooled
 * items in list order and instantiates a new one only when every pooled item is taken; ResetCache
 * frees them all, hiding each one and calling its OnHideItem. A list is redrawn by calling
 * ResetCache and then OccupyItem once per entry.
 */
using System.Collections.Generic;
using UnityEngine;

public abstract class UICacheItemBase : MonoBehaviour
{
    public virtual void OnHideItem()
    {
        
    }
}
public class UIItemCache<T> where T :UICacheItemBase
{    

    /// <summary>
    /// The number of items handed out since the last reset; items from that index onward are
    /// inactive.
    /// </summary>
    private int mOccupyCount;

    private List<T> m_ItemList = new List<T>();
    public List<T> ItemList
    {
        get
        {
            return m_ItemList;
        }        
    }

    private GameObject m_Preb;   
    private Transform m_ItemParent;

    public UIItemCache(GameObject preb, Transform parent)
    {
        m_Preb = preb;
        m_ItemParent = parent;
    }
   

    public void ResetCache()
    {
        mOccupyCount = 0;
        for (int i = mOccupyCount; i < m_ItemList.Count; i++)
        {
            
                m_ItemList[i].gameObject.SetActive(false);
                m_ItemList[i].OnHideItem();
        }
    }

    public T OccupyItem()
    {
        T item = null;

        if (mOccupyCount < m_ItemList.Count)
        {
            item = m_ItemList[mOccupyCount];
            item.gameObject.SetActive(true);
            mOccupyCount++;
        }
        else
        {
            GameObject go = GameObject.Instantiate(m_Preb, m_Preb.transform.position, m_Preb.transform.rotation) as GameObject;
            if (go != null)
            {
                item = go.GetComponent<T>();
                // If the prefab lacks a T component, the copy is destroyed and null is returned,
                // leaving the count unchanged.
                if (item != null)
                { 
                m_ItemList.Add(item);
                AddItemToParent(go);

                mOccupyCount++;
                }
                else
                {
                    GameObject.Destroy(go);
                }
            }
        }

        return item;
    }

    void AddItemToParent(GameObject go)
    {
        go.transform.SetParent(m_ItemParent);
        //lossyScale to local scale
        go.transform.localScale = Vector3.Scale(go.transform.localScale, m_ItemParent.lossyScale);
        // The item ends with local scale one, zero local position and identity local rotation
        // under the parent.
        go.transform.localScale = Vector3.one;
        go.transform.localPosition = Vector3.zero;
        go.transform.localRotation = Quaternion.identity;
    }
}
