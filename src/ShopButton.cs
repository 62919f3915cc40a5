/*
 * Shop button that shows an item's state by playing one of its animation clips through the
 * Animator as playables and resizing the item image to its native size. Setting State plays the
 * clip for that state, while Unlock plays the opening clip and switches to Selected when it ends.
 * Coroutines cannot start on an inactive object, so an unlock requested while hidden waits until
 * the button is enabled, and a resize is done at once.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Experimental.Director;
using Scripts.Common;
using System.Collections;

public class ShopButton : MonoBehaviour {

    [SerializeField]
    private ItemState m_state;

    public Items m_type;
    [SerializeField]
    private Text m_price;
    [SerializeField]
    private Event m_event;
    

    public AnimationClip[] m_clips;
    /// <summary>
    /// Built once in Awake from m_clips and destroyed in OnDestroy; index i plays the clip for
    /// state value i.
    /// </summary>
    private AnimationClipPlayable[] m_playableClips;
    public AnimationClip m_openingClip;
    private AnimationClipPlayable m_playableOpeningClip;

    private Animator m_animator;
    private Image m_image;

    private bool itemUnlocked;

    #region Properties
    public ItemState State
    {
        get
        {
            return m_state;
        }
        set
        {
            SwitchState(value);
        }
    }

    public string Price
    {
        get
        {
            return m_price.text;
        }
        set
        {
            m_price.text = value;
        }
    }

    public Text PriceText
    {
        get
        {
            return m_price;
        }
        set
        {
            m_price = value;
        }
    }
    #endregion

    private void Awake()
    {
        m_animator = GetComponent<Animator>();
        // The item image is the first Image found under the first child.
        m_image = transform.GetChild(0).GetComponentInChildren<Image>();
        m_playableClips = new AnimationClipPlayable[m_clips.Length];
        for(int i = 0; i < m_clips.Length; i++)
        {
            m_playableClips[i] = AnimationClipPlayable.Create(m_clips[i]);
        }
        m_playableOpeningClip = AnimationClipPlayable.Create(m_openingClip);
    }

    private void OnEnable()
    {
        // A pending unlock from while the button was hidden takes priority over replaying the
        // stored state.
        if(itemUnlocked)
        {
            itemUnlocked = false;
            Unlock();
        }
        else
        {
            SwitchState(m_state);
        }
    }

    private void SwitchState(ItemState state)
    {
        // Indexes by the state's integer value, so m_clips needs a clip for every state value;
        // ShopMenu fills them as closed, opened, selected.
        m_animator.Play(m_playableClips[(int)state]);
        if (gameObject.activeInHierarchy)
        {
            StartCoroutine(SetNativeSize());
        }
        else
        {
            // The object is inactive, so the size is set at once instead of at end of frame.
            m_image.SetNativeSize();
        }
        m_state = state;
    }

    private void OnDestroy()
    {
        // The playables belong to this button and are released with it.
        for (int i = 0; i < m_clips.Length; i++)
        {
            m_playableClips[i].Destroy();
        }
        m_playableOpeningClip.Destroy();
    }

    public void Unlock()
    {
        if (!gameObject.activeInHierarchy)
        {
            // The button is inactive and cannot run the opening coroutine, so OnEnable runs Unlock
            // later.
            itemUnlocked = true;
        }
        else
        {
            m_animator.Play(m_playableOpeningClip);
            StartCoroutine(OpenItem((float)m_playableOpeningClip.duration));
        }

    }

    IEnumerator OpenItem(float delay)
    {
        // Realtime wait for the opening clip's length, so the switch to Selected still comes if
        // Time.timeScale is zero.
        yield return new WaitForSecondsRealtime(delay);
        m_image.transform.localScale = Vector3.one;
        m_image.color = Vector4.zero;
        SwitchState(ItemState.Selected);
        m_image.color = Color.white;
    }

    IEnumerator SetNativeSize()
    {
        // Deferred to end of frame; this needs the object active, which SwitchState checks first.
        yield return new WaitForEndOfFrame();
        m_image.SetNativeSize();
    }

}
