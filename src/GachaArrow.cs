/*
 * Plays the arrow's Hit animation trigger and a spin sound each time a 2D trigger collider tagged
 * GachaElements enters it; the Animator must sit on this object.
 */
using UnityEngine;
using Scripts.Common;

public class GachaArrow : MonoBehaviour {
    Animator m_animator;

    private void Awake()
    {
        m_animator = GetComponent<Animator>();
    }

    private void OnTriggerEnter2D(Collider2D collision)
    {
        if(collision.CompareTag("GachaElements"))
        {
            m_animator.SetTrigger("Hit");
            SoundManager.Play("GachaSpining");
        }
    }
}
