/*
 * Moves the player object down at a fall speed that grows with each theme change, and moves it
 * sideways by a horizontal touch drag, clamped to a fixed band. Game events from
 * Common.EventsManager and ShopMenu drive its states: restart hides it and puts it back at its
 * start, start-fall fades it in and then allows falling and input, game over stops falling, and
 * revive resumes falling with a blinking invincible period. Update adds each frame's movement to
 * the public distance, which DistanceCounter reads. DropTom hands movement to 2D physics by
 * throwing the body at a target.
 */
using System.Collections;
using UnityEngine;

namespace Scripts.Core 
{
    public class PlayerController : MonoBehaviour
    {
        private readonly Vector3 fallDirection = Vector3.down;
        [SerializeField] private float fallSpeed;
        [SerializeField] private float increaseSpeedStep;
        [SerializeField] private float inputSens;
        [HideInInspector] public float distance;
        [SerializeField] private float invincibleDuration;

        [Space(10)]
        [SerializeField] private SpriteRenderer tomSpriteRenderer;
        private TrailRenderer trailRenderer;
        private Transform _transform;

        private bool fall;
        private bool allowInput;

        private Vector3 startPosition;
        private Vector3 defaultScale;
        private Vector3 mirrorScale;
        private float currentFallSpeed;

        private Rigidbody2D rigidbody;
        private Animator skinAnimator;
        private Transform skinTransform;
        private Quaternion defaultSkinRotation;
        private SpriteRenderer skinRenderer;

        private readonly WaitForSeconds delayBeforeInput = new WaitForSeconds(0.5f);
        private Color visibleColor;
        private Color notVisibleColor;
        private float screenWidth;

        public static bool invincible;

        private float previousX;
        private const float HorizontalClamp = 3.5f;
        private Vector3 tempPos;

        private bool mirrored;
        private bool previousMirrored;

        /// <summary>
        /// Caches components and derives the mirrored skin scale and the opaque and transparent
        /// sprite colours. It ends with OnGameRestart so the player starts hidden at its start
        /// position. Each subscription here is removed again in OnDestroy.
        /// </summary>
        private void Awake()
        {
            _transform = transform;
            startPosition = _transform.position;
            rigidbody = GetComponent<Rigidbody2D>();
            skinAnimator = GetComponentInChildren<Animator>();
            skinTransform = skinAnimator.transform;
            defaultSkinRotation = skinTransform.localRotation;
            defaultScale = skinTransform.localScale;
            mirrorScale = defaultScale;
            mirrorScale.x *= -1;
            skinRenderer = _transform.FindChild("Skin").GetComponent<SpriteRenderer>();
            trailRenderer = GetComponentInChildren<TrailRenderer>();
            visibleColor = tomSpriteRenderer.color;
            visibleColor.a = 1;
            notVisibleColor = visibleColor;
            notVisibleColor.a = 0;
            screenWidth = Screen.width;

            Common.EventsManager.StartFall += OnStartFall;
            Common.EventsManager.GameOver += OnGameOver;
            Common.EventsManager.ThemeChanged += OnThemeChanged;
            Common.EventsManager.GameRestart += OnGameRestart;
            ShopMenu.OnSelectItem += OnSelectItem;
            Common.EventsManager.OnRevive += OnRevive;
            OnGameRestart();
        }

        /// <summary>
        /// Order matters here: HideTom(false) clears fall, so fall has to be set after it for
        /// falling to resume at once.
        /// </summary>
        private void OnRevive()
        {
            ResetRigidBody();
            HideTom(false);
            fall = true;
            StartCoroutine(Invincible());
        }

        /// <summary>
        /// t grows by deltaTime * invincibleDuration, so the loop lasts 1 / invincibleDuration
        /// seconds; with invincibleDuration 0.5 it runs for 2 s. The skin alpha flips between its
        /// default and 0.35 each time more than 0.25 s has built up. The static flag is set for the
        /// whole period.
        /// </summary>
        private IEnumerator Invincible()
        {
            invincible = true;
            var defaultColor = skinRenderer.color;
            var invincibleColor = defaultColor;
            invincibleColor.a = 0.35f;
            HideTrailRender(true);
            var visible = false;
            float elapsed = 0;
            for(var t = 0f; t < 1; t += Time.deltaTime * invincibleDuration)
            {
                if (elapsed > 0.25f) {
                    skinRenderer.color = visible
                        ? defaultColor
                        : invincibleColor;
                    visible = !visible;
                    elapsed = 0;
                }
                elapsed += Time.deltaTime;
                yield return null;
            }
            HideTrailRender(false);
            skinRenderer.color = defaultColor;
            invincible = false;
        }

        /// <summary>
        /// Also sets the fall speed back to fallSpeed, which undoes every increase made by
        /// OnThemeChanged during the run.
        /// </summary>
        private void OnGameRestart()
        {
            HideTom(true);
            HideTrailRender(false);
            _transform.position = startPosition;
            skinTransform.localScale = defaultScale;
            currentFallSpeed = fallSpeed;

            ResetRigidBody();

            distance = 0;
        }

        /// <summary>
        /// Clears velocity and spin so that movement from an earlier DropTom throw does not carry
        /// over into the next fall.
        /// </summary>
        private void ResetRigidBody()
        {
            rigidbody.velocity = new Vector3(0f, 0f, 0f);
            rigidbody.angularVelocity = 0f;
            _transform.localRotation = defaultSkinRotation;
        }

        /// <summary>
        /// Plays the animator state whose name equals the item's ToString() text, on layer 0, from
        /// its start.
        /// </summary>
        public void OnSelectItem(Items item)
        {
            skinAnimator.Play(item.ToString(), 0, 0f);
        }

        /// <summary>
        /// Each theme change adds increaseSpeedStep to the current speed, so the player falls
        /// faster the longer the run goes on.
        /// </summary>
        private void OnThemeChanged(Background.Themes newTheme)
        {
            currentFallSpeed += increaseSpeedStep;
        }

        public float GetCurrentSpeed()
        {
            return currentFallSpeed;
        }

        private void OnGameOver(bool newRecord)
        {
            fall = false;
        }

        private void OnDestroy()
        {
            Common.EventsManager.StartFall -= OnStartFall;
            Common.EventsManager.GameOver -= OnGameOver;
            Common.EventsManager.ThemeChanged -= OnThemeChanged;
            ShopMenu.OnSelectItem -= OnSelectItem;
            Common.EventsManager.GameRestart -= OnGameRestart;
            Common.EventsManager.OnRevive -= OnRevive;
        }

        private void OnStartFall()
        {
            distance = 0;
            tempPos = _transform.position;
            HideTom(false);
            StartCoroutine(FadeFromAlpha());
        }

        /// <summary>
        /// The fade uses unscaled time at 8x, so it takes about 0.125 s even when timeScale is 0.
        /// After that, falling starts, and input follows after a further 0.5 s of scaled time.
        /// </summary>
        IEnumerator FadeFromAlpha()
        {
            allowInput = false;
            for(var t = 0f; t < 1; t += Time.unscaledDeltaTime * 8f) { 
                tomSpriteRenderer.color = Color.Lerp(notVisibleColor, visibleColor, t);
                yield return null;
            }
            tomSpriteRenderer.color = visibleColor;
            fall = true;
            yield return delayBeforeInput;
            allowInput = true;
        }

        /// <summary>
        /// Turns gravity on, since HideTom sets it to 0, and then applies the launch velocity as an
        /// impulse. The spin direction follows the mirrored state.
        /// </summary>
        public void DropTom(Vector3 target, float timeToFall)
        {
            rigidbody.gravityScale = 1f;
            Vector3 force = CalculateBestThrowSpeed(_transform.position, target, timeToFall);
            rigidbody.AddForce(force, ForceMode2D.Impulse);
            rigidbody.AddTorque(mirrored ? 10 : -10, ForceMode2D.Impulse);
        }

        private void HideTrailRender(bool hide)
        {
            trailRenderer.Clear();
            trailRenderer.enabled = !hide;
        }

        /// <summary>
        /// Showing the player also clears fall, so callers have to set fall again themselves,
        /// either directly or through FadeFromAlpha. Gravity is always set back to 0 here.
        /// </summary>
        public void HideTom(bool hide)
        {
            skinTransform.localRotation = defaultSkinRotation;
            tomSpriteRenderer.enabled = !hide;
            rigidbody.gravityScale = 0f;
            rigidbody.simulated = !hide;
            if (!hide)
            {
                fall = false;
            }
        }

        /// <summary>
        /// Vy = Sy / t + 0.5 * g * t is the launch speed that covers Sy in time t against gravity
        /// g. For example, with Sy = -2, t = 1 and g = 10, Vy = -2 + 5 = 3. The horizontal part is
        /// the distance with y set to zero, divided by t. timeToTarget must be nonzero.
        /// </summary>
        private static Vector3 CalculateBestThrowSpeed(Vector3 origin, Vector3 target, float timeToTarget)
        {
            // Определяем расстояние в проекции на Ox и Oy
            Vector3 toTarget = target - origin;
            Vector3 toTargetXZ = toTarget;
            toTargetXZ.y = 0;

            float Sy = toTarget.y;
            float Sxz = toTargetXZ.magnitude;

            float Vxz = Sxz / timeToTarget;
            float Vy =  (Sy / timeToTarget + 0.5f * Physics.gravity.magnitude * timeToTarget); 

            Vector3 result = toTargetXZ.normalized;        
            result *= Vxz;
            result.y = Vy;

            return result;
        }

        private void Update()
        {
            if (!fall) {
                return;
            }
            // fallDirection points down, so distance becomes more negative as the player falls.
            Vector3 move = fallDirection * currentFallSpeed * Time.deltaTime;
            distance += move.y;
            _transform.position += move;

            if (Input.touchCount > 0)
            {
                var touch = Input.GetTouch(0);
                switch (touch.phase)
                {
                    case TouchPhase.Began:
                        previousX = touch.position.x;
                        break;
                    // The drag delta is the previous x minus the current x, so a drag to the right
                    // is negative here; FollowFinger negates it.
                    case TouchPhase.Moved:
                        FollowFinger(previousX - touch.position.x);
                        previousX = touch.position.x;
                        break;
                    default:
                        break;
                }
            }
        }

        /// <summary>
        /// The pixel delta is scaled by the screen width. For example, on a 1000 px wide screen, a
        /// drag from x 400 to x 500 gives -100, which becomes -0.1 and moves the player 0.1 *
        /// inputSens to the right, clamped to ±3.5. Input is ignored until FadeFromAlpha allows it.
        /// </summary>
        private void FollowFinger(float deltaMove) {
            if (!allowInput) {
                return;
            }
            deltaMove /= screenWidth;
            tempPos = _transform.position;
            tempPos.x += deltaMove * inputSens * -1;
            tempPos.x = Mathf.Clamp(tempPos.x, -HorizontalClamp, HorizontalClamp);
            SetMirror(_transform.position.x, tempPos.x);
            _transform.position = tempPos;
        }

        /// <summary>
        /// The skin is mirrored while the player moves right. When x has not changed, for example
        /// while held at the clamp edge, the current state is kept and its scale is reapplied.
        /// Otherwise the scale changes only when the direction flips.
        /// </summary>
        void SetMirror(float prevInputX, float currentInputX) {
            previousMirrored = mirrored;
            if (prevInputX == currentInputX){
                mirrored = previousMirrored;
                skinTransform.localScale = mirrored ? mirrorScale : defaultScale;
                return;
            }

            mirrored = prevInputX < currentInputX;
            if (previousMirrored == mirrored) {
                return;
            }
            skinTransform.localScale = mirrored ? mirrorScale : defaultScale;
        }

    }
}
