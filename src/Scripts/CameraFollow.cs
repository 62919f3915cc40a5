/*
 * Keeps the camera on the player's height while its x stays fixed at 0. It starts zoomed out: the
 * orthographic size is enlarged by observFovValue, and the camera sits at its scene position. On
 * GameStarted it eases the size back to default along fovCurve, then slides to the player over
 * about a second, raises StartFall and tracks the player every frame. A collision stops all of its
 * coroutines, so the camera freezes. Revive resumes tracking, and restart returns to the start
 * position and zoomed-out size. It subscribes to the static EventsManager events in Awake and
 * unsubscribes in OnDestroy.
 */
using Scripts.Common;
using Scripts.Core;
using UnityEngine;

namespace Scripts
{
    /// <summary>
    /// Bind camera to player
    /// </summary>
    public class CameraFollow : MonoBehaviour 
    {
        [SerializeField] private AnimationCurve fovCurve;
        [SerializeField] private float fovSpeed;

        /// <summary>
        /// Only the z component is read; it becomes the depth of offset.
        /// </summary>
        private Vector3 cameraPlayStartPosition = new Vector3(0, 1, -10);
        [SerializeField] private float observFovValue;
        [SerializeField] private float playerYoffset;

        private Transform cameraTransform;
        private Transform playerTransform;

        private Vector3 offset;
        private Vector3 tempPosition;
        private Vector3 startPosition;
        private Camera camera;

        private float defaultFov;
        private float observFov;

        private void Awake()
        {
            cameraTransform = transform;
            // Captured before anything moves the camera, so restart can return here.
            startPosition = cameraTransform.position;
            
            InitCamera();

            // A PlayerController must exist in the scene at Awake, otherwise accessing transform
            // on the null result throws.
            playerTransform = FindObjectOfType<PlayerController>().transform;

            // offset.x stays 0, and both movement loops copy it into the x position, so the camera
            // never moves horizontally.
            offset = Vector3.zero;
            offset.y = playerYoffset;
            offset.z = cameraPlayStartPosition.z;

            // Subscribe to events
            EventsManager.GameStarted += OnGameStarted;
            EventsManager.GameRestart += OnGameRestarted;
            EventsManager.CollisionWithObstacle += OnCollisionWithObstacle;
            EventsManager.OnRevive += OnRevive;
            Debug.Log(camera.pixelRect);
        }

        private void OnDestroy()
        {
            EventsManager.GameStarted -= OnGameStarted;
            EventsManager.GameRestart -= OnGameRestarted;
            EventsManager.CollisionWithObstacle -= OnCollisionWithObstacle;
            EventsManager.OnRevive -= OnRevive;
        }
        private void OnRevive()
        {
            // Revive skips the zoom and slide and snaps straight back to following.
            StartCoroutine(FollowPlayer());
        }
        private void OnGameRestarted()
        {
            // Without stopping first, a running FollowPlayer would pull the camera back to the
            // player on the next frame.
            StopAllCoroutines();
            cameraTransform.position = startPosition;
            camera.orthographicSize = observFov;
        }

        /// <summary>
        /// Init camera start values
        /// </summary>
        private void InitCamera()
        {
            camera = GetComponent<Camera>();
            defaultFov = camera.orthographicSize;
            // Example: a default size of 5 with observFovValue 3 gives an observe size of 8.
            observFov = defaultFov + observFovValue;
            camera.orthographicSize = observFov;
        }

        /// <summary>
        /// Reset all current animations that relate to player
        /// </summary>
        private void OnCollisionWithObstacle()
        {
            // This halts FollowPlayer, and also LerpFov if it is still animating, in which case
            // StartFall is never raised.
            StopAllCoroutines();
        }

        /// <summary>
        /// Start zoom and move to player
        /// </summary>
        private void OnGameStarted()
        {
            StartCoroutine(LerpFov(observFov, defaultFov));
        }

        /// <summary>
        /// Animating of change camera fov
        /// </summary>
        /// <param name="startFov"></param>
        /// <param name="targetFov"></param>
        /// <returns></returns>
        private System.Collections.IEnumerator LerpFov(float startFov, float targetFov)
        {
            //Change fov
            for (float t = 0f; t < 1; t += Time.deltaTime * fovSpeed)
            {
                camera.orthographicSize = Mathf.Lerp(startFov, targetFov, fovCurve.Evaluate(t));
                yield return null;
            }

            // The start point is fixed once, while the target is recomputed each frame from the
            // moving player.
            Vector3 startPos = cameraTransform.position;

            //lerp position
            for (float t = 0f; t < 1; t += Time.deltaTime)
            {
                tempPosition = playerTransform.position + offset;
                tempPosition.x = offset.x;
                cameraTransform.position = Vector3.Lerp(startPos, tempPosition, t);
                yield return null;
            }

            // The fall is raised only after the camera has reached the player.
            EventsManager.TriggerStartFall();
            StartCoroutine(FollowPlayer());
        }

        /// <summary>
        /// Camera move by player when he move
        /// </summary>
        /// <returns></returns>
        private System.Collections.IEnumerator FollowPlayer()
        {
            // Runs until StopAllCoroutines on collision or restart, or until the object is
            // disabled or destroyed.
            while (true)
            {
                tempPosition = playerTransform.position + offset;
                tempPosition.x = offset.x;
                cameraTransform.position = tempPosition;
                yield return null;
            }
        }
    }
}
