/*
 * Plays menu and gameplay background music on two sources and fades between them. ChangeBG stops
 * every running fade and crossfades toward the requested source, which takes over the other
 * source's loudness; for gameplay it also starts the next clip in rotation. ChangeGameplayTrack
 * fades the gameplay source out and back in around a clip switch. Setting MenuBgVolume fades only
 * the menu source. All fades run on unscaled time, so they keep going when timeScale is 0.
 */
#region Using Directives

using System.Collections;
using UnityEngine;

using Scripts.Common;
#endregion

namespace Scripts.Sound
{
    public class BackgroundSoundController : Singleton<BackgroundSoundController>
    {
        #region Variables

        [SerializeField] private AudioSource menuBgSource;
        [SerializeField] private AudioSource gameBgSource;
        [SerializeField] private AudioClip[] gameBgClips;
        [SerializeField] private float crossfadeSpeed;

        private int BgClipsAmount;
        private int currentBgClip;

        #endregion

        #region Properties

        public float MenuBgVolume
        {
            get
            {
                return menuBgSource.volume;
            }
            set
            {
                StartCoroutine(FadeMenuVolume(value)); //only menu
            }
        }
        #endregion

        #region Unity Events

        void Start()
        {
            BgClipsAmount = gameBgClips.Length;
            // Starting at -1 makes the first GetNextBGClip call return clip 0.
            currentBgClip = -1;

            if (!menuBgSource.isPlaying)
            {
                menuBgSource.Play();
            }
        }
        #endregion

        #region Public Methods

        public void ChangeBG(bool menu)
        {
            // This also stops a running menu-volume fade or track change, so only the new
            // crossfade writes to the volumes.
            StopAllCoroutines();
            StartCoroutine(Crossfade(menu));
            if (!menu)
            {
                // The next game track starts under the crossfade alone, which brings it up to the
                // loudness carried over.
                gameBgSource.clip = GetNextBGClip();
                gameBgSource.Play();
            }
        }

        public void ChangeGameplayTrack()
        {
            StartCoroutine(CrossfadeGameBg());
        }

        IEnumerator CrossfadeGameBg()
        {
            //Fade
            float currentVolume = 1f;

            // Each half takes 1/(2·crossfadeSpeed) seconds; with crossfadeSpeed 1 that is half a
            // second out and half a second in. The level returns to a fixed 1, not to the source's
            // volume before the fade.
            for (float t = 0f; t < 1f; )
            {
                gameBgSource.volume = Mathf.Lerp(currentVolume, 0f, t);
                yield return null;
                t += Time.unscaledDeltaTime * crossfadeSpeed * 2f;
            }

            //Switch clip
            gameBgSource.clip = GetNextBGClip();
            gameBgSource.Play();

            for (float t = 0f; t < 1f;)
            {
                gameBgSource.volume = Mathf.Lerp(0f, currentVolume, t);
                yield return null;
                t += Time.unscaledDeltaTime * crossfadeSpeed * 2f;
            }

            gameBgSource.volume = currentVolume;
        }

        IEnumerator Crossfade(bool menu)
        {
            AudioSource playSource = menu ? menuBgSource : gameBgSource;
            AudioSource fadeSource = menu ? gameBgSource : menuBgSource;
            // The fading source's current volume becomes the target for the rising one. With
            // crossfadeSpeed 2, the swap takes half a second.
            float currentVolume = fadeSource.volume;

            for (float t = 0f; t < 1f;)
            {
                fadeSource.volume = Mathf.Lerp(currentVolume, 0f, t);
                playSource.volume = Mathf.Lerp(0f, currentVolume, t);
                yield return null;
                t += Time.unscaledDeltaTime * crossfadeSpeed;
            }

            fadeSource.volume = 0f;
            playSource.volume = currentVolume;
        }

		IEnumerator PlayGameBgSounds()
		{
			while(true)
			{
				gameBgSource.clip = GetNextBGClip();
				gameBgSource.Play();
				yield return new WaitForSeconds(gameBgSource.clip.length);
			}
		}

		AudioClip GetNextBGClip()
		{
			// The index wraps to 0 past the end, so three clips play in the order 0, 1, 2, 0. An
			// empty array makes the indexing throw.
			currentBgClip++;
			if (currentBgClip >= BgClipsAmount)
			{
				currentBgClip = 0;
			}

			return gameBgClips[currentBgClip];
		}

        IEnumerator FadeMenuVolume(float newValue)
        {
            float startValue = menuBgSource.volume;
            for (float i = 0f; i < 1f; )
            {
                menuBgSource.volume = Mathf.Lerp(startValue, newValue, i);
                yield return null;

                // Unscaled time, as in the other fades: it takes about half a second, also while
                // timeScale is 0.
                i += Time.unscaledDeltaTime * 2;
            }

            menuBgSource.volume = newValue;
        }
        #endregion
    }
}
