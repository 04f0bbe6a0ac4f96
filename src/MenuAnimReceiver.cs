/*
 * Forwards an animation-end call to whichever handler a menu last assigned.
 */
using UnityEngine;

public class MenuAnimReceiver : MonoBehaviour {

	public MenuSwitchHandler Handler;

	public void OnAnimationFinised () {
		if (Handler != null) {
			Handler ();
		}
	}
}
