/*
 * Opens the inspector-set url through Application.OpenURL when a button is clicked.
 */
using UnityEngine;
using UnityEngine.UI;


public class BtnOpenURL : MonoBehaviour
{
    public string url;

    public void OnClickBtn()
    {
        Application.OpenURL(url);
    }
    
}
