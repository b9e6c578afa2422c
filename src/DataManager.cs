/*
 * Holds the logged-in player's state and lazily created game data. Most properties read straight
 * from userData.ackData, so they reflect the last SetData call. After OnLoginOut they read a fresh
 * default PlayerDataAck. Config stays null until LoadConfig runs.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using LitJson;

public class DataManager
{
    public DataManager()
    {
        userData = new UserData();
    }

    /// <summary>
    /// 用户数据
    /// </summary>
    public UserData userData { get; set; }
    /// <summary>
    /// 用户当前登录sessionid
    /// </summary>
    public string SessionID
    {
        get
        {
            // The numeric ID field is returned as a string.
            return userData.ackData.ID.ToString();
        }
    }
    public string UserName {
        get
        {
            return userData.ackData.User;
        }
    }

    /// <summary>
    /// 是否是VIP
    /// </summary>
    public bool IsVip
    {
        get
        {
            // Subtracting the epoch from UtcNow gives Unix seconds. VIP holds only while VipTime
            // is strictly later, so VipTime equal to nowTime already returns false.
            DateTime now = System.DateTime.UtcNow;
            TimeSpan ts = now - new System.DateTime(1970, 1, 1, 0, 0, 0);
            long nowTime = (long)ts.TotalSeconds;
            return userData.ackData.VipTime > nowTime;
        }
    }

    /// <summary>
    /// 返回VIP到期年月日时间字符串
    /// </summary>
    /// <returns></returns>
    public string GetVipDayStr()
    {
        // VipTime is taken as Unix seconds. The epoch value has unspecified kind, so ToLocalTime
        // treats it as UTC; for example, VipTime 86400 gives January 2, 1970 UTC, shown as the
        // local calendar date.
        DateTime d = new DateTime(1970, 1, 1, 0, 0, 0);
        d = d.AddSeconds(userData.ackData.VipTime).ToLocalTime();
        return string.Format("{0}年{1}月{2}日", d.Year, d.Month, d.Day);
    }

    public int PtCount
    {
        get
        {
            return userData.ackData.Coin;
        }
    }

    public bool IsSuperVip
    {
        get
        {
            return userData.ackData.VipLvl > 0;
        }
    }

    public bool IsDaili
    {
        get
        {
            return userData.ackData.PushTime > 0;
        }
    }

    private ProductInfoMgr mProductInfoMgr;
    /// <summary>
    /// Created on first access and kept for the life of this DataManager.
    /// </summary>
    public ProductInfoMgr ProductMgr
    {
        get
        {
            if (mProductInfoMgr == null)
            {
                mProductInfoMgr = new ProductInfoMgr();
            }
            return mProductInfoMgr;
        }
    }

    GameConfigInfo _config;
    public GameConfigInfo Config
    {
        get
        {
            return _config;
        }
    }

    /// <summary>
    /// Init runs right after mapping, so Config is either null or an initialised object.
    /// </summary>
    public void LoadConfig(string jsonData)
    {
        _config = JsonMapper.ToObject<GameConfigInfo>(jsonData);
        _config.Init();
    }

    public void OnLoginOut()
    {
        userData.Logout();
    }

    public class UserData
    {
        /// <summary>
        /// Starts as an empty PlayerDataAck so the properties above can be read before any login.
        /// </summary>
        public PlayerDataAck ackData = new PlayerDataAck();
        public bool IsLogin { get; set; }
        List<uint> collectList = new List<uint>();
        List<uint> customList = new List<uint>();

        /// <summary>
        /// Stores the given object itself, then rebuilds collectList from the pipe-separated
        /// Collect string, skipping empty pieces: "3||7|" gives 3 and 7. A non-numeric piece makes
        /// uint.Parse throw.
        /// </summary>
        public void SetData(PlayerDataAck data)
        {
            IsLogin = true;
            ackData = data;

            collectList.Clear();
            string[] cs = ackData.Collect.Split('|');
            for (int i = 0; i < cs.Length; i++)
            {
                if (!string.IsNullOrEmpty(cs[i]))
                {
                    collectList.Add(uint.Parse(cs[i]));
                }
            }
            SetCustom(ackData.Custom);
        }
        /// <summary>
        /// Writes the string back into ackData as well, so Custom and customList always agree.
        /// </summary>
        public void SetCustom(string newCustom)
        {
            ackData.Custom = newCustom;
            customList.Clear();
            string[] cs = ackData.Custom.Split('|');
            for (int i = 0; i < cs.Length; i++)
            {
                if (!string.IsNullOrEmpty(cs[i]))
                {
                    customList.Add(uint.Parse(cs[i]));
                }
            }
        }

        /// <summary>
        /// Replaces ackData rather than clearing it, so the player object passed to SetData is left
        /// unchanged.
        /// </summary>
        public void Logout()
        {
            ackData = new PlayerDataAck();
            IsLogin = false;
            collectList.Clear();
            customList.Clear();
        }

        /// <summary>
        /// Returns the internal list itself, so changes made by callers change this user's state.
        /// </summary>
        public List<UInt32> GetCollectList()
        {
            return collectList;
        }
        public List<UInt32> GetCustomList()
        {
            return customList;
        }
        /// <summary>
        /// Linear scan over collectList, so the cost grows with the number of collected items.
        /// </summary>
        public bool IsCollect(UInt32 productId)
        {
            for (int i = 0; i < collectList.Count; i++)
            {
                if (collectList[i] == productId)
                {
                    return true;
                }
            }
            return false;
        }
    }
}
