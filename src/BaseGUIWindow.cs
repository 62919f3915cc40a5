/*
 * Base for GUI windows: Awake caches the CanvasGroup that GUIController fades, then calls Init;
 * Switch toggles the object and notifies subclasses.
 */
using UnityEngine;
using UnityEngine.UI;

public class BaseGUIWindow : MonoBehaviour
{
    public CanvasGroup canvasGroup;

    private void Awake()
    {
        canvasGroup = GetComponent<CanvasGroup>();
        Init();
    }

    protected virtual void Init()
    {
    }

    public void Switch(bool value)
    {
        gameObject.SetActive(value);
        OnSetVisible(value);
    }

    protected virtual void OnSetVisible(bool value)
    {

    }
}
