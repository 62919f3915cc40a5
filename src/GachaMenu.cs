/*
 * Runs a prize wheel with a 12-hour cooldown counted from the last spin. Spin draws a prize index
 * by weight, and the SpinTheWheel coroutine turns the circle along a randomly chosen animation
 * curve so that it stops on that index, then fills in the prize display and fires the animator's
 * Show trigger. EmitPrizeParticles, which nothing in this class calls, plays a sound, raises
 * OnPrizeEarned and emits particles. itemNumber carries the chosen index from Spin to every later
 * step.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using Scripts.Sound;

public class GachaMenu : BaseGUIWindow
{
    [SerializeField]
    private Image m_circle;

    [SerializeField]
    private GachaPrizes m_prizes;

    [SerializeField]
    private ShopGoods m_shopGoods;

    private bool spinning = false;

    private float anglePerItem;
    private int spinTime;
    private int itemNumber;

    private Coroutine spinigCoroutine;

    [SerializeField]
    private bool canSpin = false;

    [Header("Prize settings")]
    [SerializeField]
    private ParticleSystem m_particles;

    [SerializeField]
    private Transform[] m_prizeTransforms;

    [SerializeField]
    private Text m_cooldownText;

    [SerializeField]
    private List<AnimationCurve> animationCurves;

    /// <summary>
    /// Static, so it outlives this window; it is set by LastSpinDateLoaded and by Spin. Left at
    /// DateTime's default minimum, it makes the elapsed time far exceed the cooldown, so the wheel
    /// is open.
    /// </summary>
    private static DateTime m_lastSpinTime;
    private TimeSpan m_cooldown;

    private Animator m_animator;

    private BackgroundSoundController _backgroundSoundController;
    public static event PrizeEarnedEvent OnPrizeEarned;

    public delegate void PrizeEarnedEvent(GachaPrize prize);

    protected override void Init()
    {
        _backgroundSoundController = BackgroundSoundController.Instance;
        m_animator = GetComponent<Animator>();
        m_cooldown = new TimeSpan(12, 0, 0);
    }

    public static void LastSpinDateLoaded(DateTime lastSpin)
    {
        m_lastSpinTime = lastSpin;
        Debug.Log("last spin date loaded: " + m_lastSpinTime);
    }

    protected override void OnSetVisible(bool enabled)
    {
        if (enabled)
        {
            // The menu music drops to 0.2 while the wheel is open and goes back to 1 when it
            // closes.
            _backgroundSoundController.MenuBgVolume = 0.2f;
            m_circle.transform.eulerAngles = Vector3.zero;
            TimeSpan elapsedTime = DateTime.Now - m_lastSpinTime;
            Debug.Log(elapsedTime);
            if (DateTime.Now - m_lastSpinTime >= m_cooldown)
            {
                canSpin = true;
                m_animator.SetTrigger("Enable");
                m_cooldownText.gameObject.SetActive(false);
            }
            else
            {
                m_cooldownText.gameObject.SetActive(true);
                m_animator.SetTrigger("Disable");
            }

        } else
        {
            _backgroundSoundController.MenuBgVolume = 1f;
            // Closing during a spin stops the wheel where it is and shows no prize; canSpin and
            // the spin time were already set in Spin, so that spin still counts toward the
            // cooldown.
            StopAllCoroutines();
            this.spinning = false;
        }
    }

    private void Update()
    {
        if(!canSpin)
        {
            TimeSpan remainingTime = m_cooldown - (DateTime.Now - m_lastSpinTime);
            // The wheel unlocks once the cooldown runs out while the window is open.
            if (remainingTime <= TimeSpan.Zero)
            {
                canSpin = true;
                m_animator.SetTrigger("Enable");
                m_cooldownText.gameObject.SetActive(false);
            }
            // For example, 3 h 5 min 9 s left shows "03:05:09"; within a 12-hour cooldown the
            // Hours field covers the whole span.
            m_cooldownText.text = string.Format("{0:D2}:{1:D2}:{2:D2}", remainingTime.Hours, remainingTime.Minutes, remainingTime.Seconds);
        }
    }

    public void Spin(BaseEventData eventData)
    {
        if (spinning || !canSpin)
            return;

        canSpin = false;
        m_lastSpinTime = DateTime.Now;

        int pieces = m_prizes.Length;
        // The coroutine sets spinning to true once it starts.
        this.spinning = false;
        // Float division: 7 prizes give 51.43 degrees a piece.
        this.anglePerItem = 360f / pieces;
        this.spinTime = 5;

        itemNumber = GetRandomPrizeIndex();
        // spinTime / 2 is integer 2. For 8 prizes and index 3, that gives 720 + 3 * 45 = 855
        // degrees.
        float maxAngle = 360 * (this.spinTime / 2) + itemNumber * this.anglePerItem;
        StartCoroutine(SpinTheWheel(this.spinTime, maxAngle));
    }

    IEnumerator SpinTheWheel(float time, float maxAngle)
    {
        spinning = true;

        float timer = 0.0f;
        float startAngle = m_circle.transform.eulerAngles.z;
        // Made relative to the start angle, so the wheel ends at the absolute angle maxAngle
        // wherever it began; opening the window resets that angle to 0.
        maxAngle = maxAngle - startAngle;
        int animationCurveNumber = UnityEngine.Random.Range(0, animationCurves.Count);
        Debug.Log("Animation Curve No. : " + animationCurveNumber);
        while (timer < time)
        {

            float angle = maxAngle * animationCurves[animationCurveNumber].Evaluate(timer / time);
            m_circle.transform.eulerAngles = new Vector3(0.0f, 0.0f, angle + startAngle);
            // Uses scaled time, unlike the window fades, so the spin follows Time.timeScale.
            timer += Time.deltaTime;
            yield return null;
        }
        // The final angle is set exactly, whatever value the curve reaches at its end.
        m_circle.transform.eulerAngles = new Vector3(0.0f, 0.0f, maxAngle + startAngle);
        spinning = false;
        GachaPrize prize = m_prizes[itemNumber];
        if(prize.type == GachaPrize.Type.ShopItem)
        {
            // The skin is picked before it is shown, so the skin shown is the skin given. The
            // integer Range excludes its upper bound: with 6 goods this picks 1 to 5, any skin but
            // the first.
            int target = UnityEngine.Random.Range(1, m_shopGoods.Length);
            prize.value = target;
        }
        ShowPrize(prize);
    }

    private void EarnPrize()
    {
        GachaPrize prize = m_prizes[itemNumber];
        PrizeEarned(prize);
        canSpin = false;
        m_cooldownText.gameObject.SetActive(true);
        Debug.Log(itemNumber + "   " + "Prize: " + prize.type.ToString() + "  (" + prize.value + ")");
    }

    private void ShowPrize(GachaPrize prize)
    {
        switch (prize.type)
        {
            case GachaPrize.Type.Currency:
                m_prizeTransforms[0].gameObject.SetActive(true);
                m_prizeTransforms[1].gameObject.SetActive(false);
                m_prizeTransforms[0].GetComponentInChildren<Text>().text = m_prizes[itemNumber].value.ToString();
                break;
            case GachaPrize.Type.ShopItem:
                m_prizeTransforms[0].gameObject.SetActive(false);
                m_prizeTransforms[1].gameObject.SetActive(true);
                // Sets the second Image that GetComponentsInChildren finds, a list that includes
                // the transform's own Image if it has one.
                m_prizeTransforms[1].GetComponentsInChildren<Image>()[1].sprite = m_shopGoods[prize.value].openedImage;
                break;
            default:
                break;
        }

        m_animator.SetTrigger("Show");
    }

    /// <summary>
    /// Pays out the prize that itemNumber points to. It plays a sound by prize type, hands the
    /// prize on through OnPrizeEarned and emits 30 particles.
    /// </summary>
    public void EmitPrizeParticles()
    {
        switch (m_prizes[itemNumber].type)
        {
            case GachaPrize.Type.Currency:
                SoundManager.Play("WiningCoins");
                break;
            case GachaPrize.Type.ShopItem:
                SoundManager.Play("WiningSkin");
                break;
            default:
                break;
        }
        EarnPrize();
        m_particles.Emit(30);
    }

    /// <summary>
    /// Weighted draw: with probabilities 50, 30 and 20, the sum is 100 and the target falls in 0 to
    /// 99. A target of 65 misses [0, 50) and lands in [50, 80), returning index 1. A prize with
    /// probability 0 is never picked.
    /// </summary>
    private int GetRandomPrizeIndex()
    {
        int sumOfProbabilities = 0;
        for (int i = 0; i < m_prizes.Length; i++)
        {
            sumOfProbabilities += m_prizes[i].probability;
        }

        int target = UnityEngine.Random.Range(0, sumOfProbabilities);
        int s = 0;
        for (int i = 0; i < m_prizes.Length; i++)
        {
            if (s <= target && target < s + m_prizes[i].probability)
            {
                return i;
            }
            s = s + m_prizes[i].probability;
        }
        // Reached only when no range holds the target, for example when every probability is 0 and
        // Range(0, 0) gives 0.
        return -1;
    }

    public static void PrizeEarned(GachaPrize prize)
    {
        OnPrizeEarned?.Invoke(prize);
    }
}
