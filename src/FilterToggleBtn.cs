/*
 * A toggle button for one product type. Turning it on asks its FilterCtrl to list that type, and
 * its label takes m_SelectColor when on and m_NormalColor when off.
 */
using UnityEngine;
using UnityEngine.UI;

public class FilterToggleBtn : MonoBehaviour
{
    [SerializeField]
    private FilterCtrl m_Ctrl;

    [SerializeField]
    private EProductType m_productType;

    [SerializeField]
    Toggle mToggleBtn;

    [SerializeField]
    Text m_Text;

    /// <summary>
    /// Channels are written as 0–255 values divided by 255; for example, 88/255 is about 0.345.
    /// </summary>
    public Color m_NormalColor = new Color(88.0f/255, 106.0f/255, 112.0f/255 );
    public Color m_SelectColor = new Color(210.0f / 255, 115.0f / 255, 50.0f / 255);

    public EProductType ProductType { get{ return m_productType; } }

    /// <summary>
    /// A Unity Toggle raises no event when isOn is set to its current value, so the label color is
    /// set here directly as well.
    /// </summary>
    public void SetToggle(bool isOn)
    {
        mToggleBtn.isOn = isOn;
        SetText(isOn);
    }

    public void Awake()
    {
        if (mToggleBtn != null)
        {
            // Assigning a fresh event replaces any listeners set in the inspector, leaving
            // OnValueChange as the only one.
            Toggle.ToggleEvent evt = new Toggle.ToggleEvent();
            evt.AddListener(OnValueChange);
            mToggleBtn.onValueChanged = evt;
        }
        SetText(false);
    }

    void OnValueChange(bool check)
    {
        if (check && m_Ctrl != null)
        {
            m_Ctrl.InitList(m_productType);
        }
        SetText(check);
    }

    void SetText(bool check)
    {
        m_Text.color = check ? m_SelectColor : m_NormalColor;
    }
}
