/*
 * Plays the crash scene after a game over and then opens the matching game-over screen. On
 * GameOver the object is placed below the player and its renderers are shown. The player is then
 * dropped from fallPoint, and a coroutine slides the car up into place. After that the coroutine
 * pauses the game by setting timeScale to 0 and picks the record or normal screen. Restart and
 * Revive events hide the renderers and return the object to where it stood at Awake.
 */
using System.Collections;
using UnityEngine;
using Scripts.Gui;
using Scripts.Common;

namespace Scripts.Core
{
    public class GameOverController : MonoBehaviour
    {
        private GUIController guiController;

        /// <summary>
        /// Movement and drop speed in units of progress per second; the slide lasts about
        /// 1/crashSpeed seconds, so 2 gives about half a second. The value must be positive for the
        /// slide loop to end.
        /// </summary>
        [SerializeField] private float crashSpeed;

        [Space(10)]
        [SerializeField] private SpriteRenderer carRenderer;
        [SerializeField] private SpriteRenderer groundRenderer;
        [SerializeField] private Transform fallPoint;
        [SerializeField] private PlayerController playerController;
        private Transform playerTransform;


        private Transform _transform;
        private Vector3 startPosition;

        [SerializeField]
        private SpriteRenderer spriteRenderer;

        private void Awake()
        {
            _transform = transform;
            // The scene position is stored so OnGameRestart can put the object back after each
            // crash moves it.
            startPosition = _transform.position;
            Hide(true);

            guiController = Singleton<GUIController>.Instance;
            playerTransform = playerController.transform;
            EventsManager.GameOver += OnGameOver;
            EventsManager.GameRestart += OnGameRestart;
            EventsManager.OnRevive += OnGameRestart;
        }

        private void OnGameRestart()
        {
            Hide(true);
            _transform.position = startPosition;
        }

        private void Hide(bool hide)
        {
            carRenderer.enabled = !hide;
            spriteRenderer.enabled = !hide;
            groundRenderer.enabled = !hide;
        }

        private void OnDestroy()
        {
            EventsManager.GameOver -= OnGameOver;
            EventsManager.GameRestart -= OnGameRestart;
            EventsManager.OnRevive -= OnGameRestart;
        }

        private void OnGameOver(bool newRecord)
        {
            Vector3 carTarget = _transform.position;
            // The car's target is 2 units below the player. It starts 5 units below that target
            // and slides up to it.
            carTarget.y = playerTransform.position.y - 2;
            _transform.position = carTarget;

            // fallPoint's position is read before this object moves again, so the drop starts from
            // where fallPoint sits at the moment of the hit.
            var tomPosition = fallPoint.position;

            Vector3 hitPoint = carTarget;
            hitPoint.y -= 5;
            _transform.position = hitPoint;

            Hide(false);
            SoundManager.Play("CarHit");
            playerController.DropTom(tomPosition, crashSpeed);
            StartCoroutine(CrashAnimation(carTarget, newRecord));
        }

        private IEnumerator CrashAnimation(Vector3 carTarget, bool newRecord)
        {
            var carStart = _transform.position;
            float t = 0;

            while (t < 1)
            {
                // t is advanced after the yield, so the first frame shows the start position. The
                // last drawn step is below 1 and the target is only nearly reached.
                _transform.position = Vector3.Lerp(carStart, carTarget, t);
                yield return null;
                t += Time.deltaTime * crashSpeed;
            }

            playerController.HideTom(true);
            // The one-second wait runs on scaled time, so it must come before timeScale is set to
            // 0, or it would never finish.
            yield return new WaitForSeconds(1);

            // Time stays frozen until GameManager's Restart, Revive or OnHomeClick sets timeScale
            // back to 1.
            Time.timeScale = 0;
            if (newRecord)
            {
                guiController.SwitchGameOverRecord();
            }
            else
            {
                guiController.SwitchGameOver();
            }
        }
    }
}
