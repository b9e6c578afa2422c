/*
 * Shows one product at a time in a pair of panels, with the spare panel holding the next product.
 * Each Next press tweens the pair and swaps the panel references so panel1 always names the
 * visible one. It then loads a new next product into the spare panel.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

public class MainPageFind : MonoBehaviour, IPage
{
    [SerializeField]
    UI_MainMenuCtrl m_MainMenuCtrl;
    [SerializeField]
    FindDetailPanel panel1;
    [SerializeField]
    FindDetailPanel panel2;

    [SerializeField]
    Button btnNext;
    /// <summary>
    /// Makes the first Show pick the products; later Shows keep them.
    /// </summary>
    bool m_HasInit;
    GameConfigInfo.ProductInfo _curProductInfo;
    GameConfigInfo.ProductInfo _nextProductInfo;
    Vector3 _initPos1;//主panel本地坐标 
    Vector3 _initPos2;//备panel本地坐标
    Vector3 _initScale;
    public void Init()
    {
        btnNext.onClick.AddListener(() => 
        {
            OnNextProduct();
        });
        Hide();
        _initPos1 = panel1.transform.localPosition;
        _initPos2 = panel2.transform.localPosition;
        _initScale = panel1.transform.localScale;
        panel1.Init(this);
        panel2.Init(this);
    }
    public void Show(bool refresh)
    {
        gameObject.SetActive(true);
        if (!m_HasInit)
        {
            m_HasInit = true;
            CreateProduct();
            CreateNextProduct();
        }
    }
    public void Hide()
    {
        gameObject.SetActive(false);
    }
    float aniScale = 0.2f;
    /// <summary>
    /// Ignores Next presses until the running swap completes.
    /// </summary>
    bool isPlayAni;
    public void OnNextProduct()
    {
        if (isPlayAni) return;
        isPlayAni = true;

        panel2.OnShowWnd();
        panel1.DOKill();
        panel2.DOKill();

        float time = 0.5f;
        // With a scale of 1, the outgoing panel shrinks to 0.2 over 0.5 seconds while sliding to x
        // = -1000.
        panel1.transform.DOScale(_initScale * aniScale, time);
        panel2.transform.localScale = _initScale * aniScale;
        panel2.transform.DOScale(_initScale, time);
        panel1.transform.DOLocalMoveX(-1000, time);
        panel2.transform.DOLocalMoveX(_initPos1.x, time).OnComplete(() => 
        {
            // Swapping first makes CreateNextProduct refresh the panel that just left the screen.
            var tempPanel = panel1;
            panel1 = panel2;
            panel2 = tempPanel;
            _curProductInfo = _nextProductInfo;
            CreateNextProduct();

            // Resets both panels to their recorded resting spots.
            panel1.UpdatePos(_initPos1, _initScale);
            panel2.UpdatePos(_initPos2, _initScale);
            isPlayAni = false;
        });
    }
    public void CreateProduct()
    {
        _curProductInfo = GameManager.Instance.DataMgr.Config.GetRandProductInfo(-1);
        panel1.OnShowWnd();
        panel1.OnRefreshWnd(_curProductInfo);
    }
    void CreateNextProduct()
    {
        // Uses the current product's ID, so _curProductInfo must be set before this call.
        _nextProductInfo = GameManager.Instance.DataMgr.Config.GetRandProductInfo((int)_curProductInfo.ID);
        panel2.OnHideWnd();
        panel2.OnRefreshWnd(_nextProductInfo);
    }
}
