/*
 * Plays a named sound effect the first time any collider enters its trigger after the component is
 * enabled. Later entries are ignored, and an empty name still uses up the one play.
 */
using UnityEngine;

namespace Scripts.Sound {

    public class SoundTrigger : MonoBehaviour {

        [SerializeField] 
        private string sfxClipName;

        private bool soundPlayed;

        private void OnEnable() {
            soundPlayed = false;
        }

        private void OnTriggerEnter2D( Collider2D collision ) {
            if( soundPlayed ) {
                return;
            }

            soundPlayed = true;
            if ( !string.IsNullOrEmpty( sfxClipName ) ) {
                SoundManager.Play( sfxClipName );
            }
        }
    }
}
