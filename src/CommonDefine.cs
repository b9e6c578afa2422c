using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// 网络回调: gets the action after NetHttp has unpacked the answer into it.
/// </summary>
public delegate void RespondCallBack(ActionBase action);

/// <summary>
/// 列表数据源
/// </summary>
public interface IItemDataSeed
{
    List<GameConfigInfo.ProductInfo> GetListInfo();
}

/// <summary>
/// 主界面分页
/// </summary>
public interface IPage
{
    void Show(bool refresh);
    void Hide();
}

public interface IFilterItemDragHandler
{
    void OnDragItem(Vector2 delta);
}

public interface IDeleteItemHandler
{
    void OnDelete(uint id);
    bool InDelState { get; }
}

/// <summary>
/// 资源路径
/// </summary>
public interface IAssetPath
{
    string GetLocalPath(AssetInfo assetInfo);
    string GetTempPath(AssetInfo assetInfo);
    string GetLocalWWWPath(AssetInfo assetInfo);
    string GetNetPath(AssetInfo assetInfo);
}

public interface IDataMgr
{
}
