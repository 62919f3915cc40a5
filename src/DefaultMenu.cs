/*
 * A window that adds nothing to BaseGUIWindow's Awake, Init and Switch.
 */
using UnityEngine;

public class DefaultMenu : BaseGUIWindow {

}
