/*
 * A menu type that adds nothing to CMenu's own behaviour.
 */
using UnityEngine;
using UnityEngine.UI;


public class WordGameMenu : CMenu
{
}
