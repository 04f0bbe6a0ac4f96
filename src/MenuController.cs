using UnityEngine;
using System.Collections;
using System.Collections.Generic;

[RequireComponent(typeof(Canvas))]
public class MenuController : MonoBehaviour {

	private static MenuController m_instance = null;
	public static MenuController Instance { get { return m_instance; } }

	private Stack<CMenu> m_MenuStack = new Stack<CMenu>();

	private MenuControllerState state;

	public CMenu m_StartMenu;

	private void Awake () {
		// Only the first controller is kept; later ones destroy their whole GameObject at once.
		if (m_instance != null) {
			DestroyImmediate(this.gameObject);
		}
		else {
			m_instance = this;
			foreach (CMenu menu in GetComponentsInChildren<CMenu>(true)) {
                // Toggling each child menu on then off runs its Awake once while leaving every
                // menu hidden; the script is switched off meanwhile, so that its OnEnable and
                // OnDisable wait for the menu's real activation.
                menu.enabled = false;
                menu.gameObject.SetActive(true);
                menu.gameObject.SetActive(false);
                menu.enabled = true;
			}
			Show(m_StartMenu);
		}
	}

	public void Show(CMenu menu) {
		// Requests are dropped while a switch is running, and re-showing the top menu does
		// nothing.
		if (menu != null && state == MenuControllerState.Idle) {
			CMenu currentMenu = m_MenuStack.Count > 0 ? m_MenuStack.Peek() : null;
			if (currentMenu != menu) {
                state = MenuControllerState.Switching;
                // The new menu is pushed before the old one fades, so OnDeactivateFinish finds it
                // with Peek.
                m_MenuStack.Push(menu);
				if (currentMenu != null) {
					currentMenu.DeActivate(OnDeactivateFinish);
				}
				else {
                    menu.Activate(OnSwitchFinish);
				}
			}
		}
    }
	public void ShowPopup(CMenu menu) {
       	if (menu != null ) {
			CMenu currentMenu = m_MenuStack.Count > 0 ? m_MenuStack.Peek() : null;
			if (currentMenu != menu) {
			    // Popups go on top without deactivating the menu below, so it stays active behind
			    // them; other requests wait until the popup's activation has finished.
			    state = MenuControllerState.Switching;
			    m_MenuStack.Push(menu);
				menu.Activate(OnSwitchFinish);
            }
        }
    }

	public void Back() {
		// The root menu is never popped.
		if (state == MenuControllerState.Idle && m_MenuStack.Count > 1) {
			state = MenuControllerState.Switching;
			m_MenuStack.Pop().DeActivate(OnDeactivateFinish);
		}
	}
	public void PopupBack() {
		// Unlike Back this skips the idle and count checks; an empty stack makes Pop throw.
		state = MenuControllerState.Switching;
		m_MenuStack.Pop().DeActivate(OnDeactivateFinish);
	}

	private void OnDeactivateFinish () {
		// A menu still marked active, such as the one under a popup, is not activated again.
		if (!m_MenuStack.Peek().activated) {
			m_MenuStack.Peek().Activate(OnSwitchFinish);
		
		}
		else {  
			OnSwitchFinish ();
		}
    }
    /// <summary>
    /// Setzt den Menucontroller nach einem Menuwechsel wieder in den Ruhezustand.
    /// </summary>
    public void OnSwitchFinish () {
        state = MenuControllerState.Idle;
    }
}
