/*
 * A wait popup that shows "Please Wait!", hides its button and disables the restore-purchase
 * button. That button is re-enabled when the popup is hidden. OkButton hides the button and closes
 * the popup.
 */
using UnityEngine;
using UnityEngine.UI;

public class Wait_popup : CMenu
{
    public Text error_text;
    public GameObject button;
    public Button restorePurchase;

    private void OnEnable()
    {
        restorePurchase.interactable=false;
        button.SetActive(false);
        error_text.text="Please Wait!";
        Debug.Log(name+" popup");
    }
    private void OnDisable()
    {
        restorePurchase.interactable=true;
    }
    public void OkButton()
    {
        button.SetActive(false);
        OnBack();
    }
}
