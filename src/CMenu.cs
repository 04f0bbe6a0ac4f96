/*
 * Base for menus that show and hide their GameObject, playing the Animator's fade-in or fade-out
 * state when layer 0 has it, and report completion to the caller's handler. Completion arrives
 * either at once, when the state is absent, or through the MenuAnimReceiver's Handler when the
 * animation signals its end. Raycasts through the CanvasGroup stay off from Awake and during
 * fades, turning on only after an activation finishes.
 */
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using System.Collections.Generic;

/// <summary>
/// Parent class für alle Menuklassen.
/// enthält: CanvasGroup und Animator
/// </summary>
public class CMenu : MonoBehaviour {
    public delegate void onActivationFinish();

	#region Editor fields

	[SerializeField]
	protected CanvasGroup canvasGroup;

	[SerializeField]
	protected Animator animControll;

	#endregion

	#region Control fields + properties

	/// <summary>
	/// Sits on the Animator's object; its Handler points at the finish method of the switch in
	/// progress.
	/// </summary>
	protected MenuAnimReceiver animReceiver;
    private MenuSwitchHandler activeHandler;

    [HideInInspector]
    public bool activated;
    private int state_in;
    private int state_out;

    #endregion

    #region Initialization

    private List<string> clipNames = new List<string>();

    protected virtual void Awake () {
		animReceiver = animControll.GetComponent<MenuAnimReceiver> ();
		if (animReceiver == null) {
			animReceiver = animControll.gameObject.AddComponent<MenuAnimReceiver> ();
		}
		// A state missing from layer 0 makes that switch finish synchronously instead of waiting
		// for an animation end.
		state_in = Animator.StringToHash ("menufade_in");
		state_out = Animator.StringToHash ("menufade_out");

		canvasGroup.blocksRaycasts = false;
    }

    #endregion
    /// <summary>
    /// Aktiviert das Menu.
    /// </summary>
    /// <param name="handler">Wird bei abgeschlossenem De/aktivieren aufgerufen.</param>
    public virtual void Activate (MenuSwitchHandler handler) {
        gameObject.SetActive(true);
        activeHandler = handler;
		if (animControll.HasState(0, state_in)) {
			animReceiver.Handler = OnActivateFinish;
			animControll.Play(state_in);
        }
        else {
            OnActivateFinish();
        }
    }
    /// <summary>
    /// Wird bei beendeter Aktivierung aufgerufen.
    /// </summary>
    public virtual void OnActivateFinish() {
        canvasGroup.blocksRaycasts = true;
        // activated changes only when a handler was passed; clearing the handler after the call
        // keeps a repeated finish from calling it twice.
        if (activeHandler != null) {
            activated = true;
            activeHandler();
            activeHandler = null;
        }
    }
    /// <summary>
    /// Deaktiviert das Menu.
    /// </summary>
    /// <param name="handler">Wird bei abgeschlossenem De/aktivieren aufgerufen.</param>
    public virtual void DeActivate (MenuSwitchHandler handler) {
        // Input is cut before the fade-out starts, so the leaving menu cannot be clicked.
        canvasGroup.blocksRaycasts = false;
        activeHandler = handler;
		if (animControll.HasState(0, state_out)) {
			animReceiver.Handler = OnDeactivateFinish;
			animControll.Play(state_out);
        }
        else { 
             OnDeactivateFinish ();
        }
    }

    public void OnDeactivateFinish () {
        // The object is hidden before the handler runs.
        gameObject.SetActive(false);

        if (activeHandler != null) {
            activated = false;
            activeHandler ();
            activeHandler = null;
        }
    }

    /// <summary>
    /// Zurück aktion des Menus.
    /// </summary>
    public virtual void OnBack () {
        MenuController.Instance.Back();
    }
    public virtual void OnPopupBack () {
        MenuController.Instance.PopupBack ();
    }
}
