/*
 * UI Text that can carry a copy of itself as a child, offset by m_offset; setting text on this one
 * also sets it on the copy, so both show the same string.
 */
using UnityEngine;
using UnityEngine.UI;

public class TextWithShadow : Text
{
    [SerializeField]
    private Vector2 m_offset;
    [SerializeField]
    private Color m_shadowColor;

    [SerializeField, HideInInspector]
    private TextWithShadow m_text;

    public override string text
    {
        get
        {
            return base.text;
        }

        set
        {
            base.text = value;
            // The shadow itself, or a text whose shadow was never added, has no shadow to update.
            if (m_text != null)
            {
                m_text._text = value;
            }
        }
    }

    /// <summary>
    /// Write-only path that sets the base text without passing it on, so updating the copy does not
    /// recurse.
    /// </summary>
    public string _text
    {
        set
        {
            base.text = value;
        }
    }

    private void AddShadow()
    {
        // The copy is made before m_text is set, so its own m_text is null; this text then takes
        // the shadow colour, while the copy keeps the original colour and, as a child, is drawn
        // over it.
        m_text = Instantiate(this, transform);
        m_text.transform.localPosition = m_offset;
        color = m_shadowColor;
    }
}
