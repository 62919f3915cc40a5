/*
 * Shop window that keeps one ShopButton per item in a dictionary keyed by item. Static events
 * connect it to the rest of the game. Loaded item data sets up the buttons. Clicks raise
 * TryUnlockItem for locked items and SelectItem for the rest. Unlock and select events change
 * button states and the current selection. Prices are coloured against the shown coin count when
 * the window opens or an item is unlocked. Goods entry i is assumed to be the entry for item value
 * i throughout.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.UI.Extensions;
using UnityEngine.Events;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.Analytics;

public class ShopMenu : BaseGUIWindow
{
    [SerializeField]
    private ShopGoods m_shopGoods;

    [SerializeField]
    private GameObject m_buttonPrefab;
    [SerializeField]
    private Transform m_buttonContainer;

    /// <summary>
    /// Filled by InitShopButtons; every handler below indexes it, so events arriving before that
    /// throw a NullReferenceException.
    /// </summary>
    private Dictionary<Items, ShopButton> m_buttons;
    private Items m_currentSelected;

    [SerializeField]
    private Color m_noMoneyColor;
    [SerializeField]
    private Color m_enoughMoneyColor;

    [SerializeField]
    private Text m_currentCurencyCount;

    [SerializeField]
    private ParticleSystem m_particles;

    [SerializeField]
    private ParticleSystem m_ambientParticles;

    #region Event Declaration
    /// <summary>
    /// Each raise helper below fires its static event only when it has subscribers, so raising with
    /// none does nothing.
    /// </summary>
    public delegate void TryUnlockItemEvent(Items item, int price);
    public static event TryUnlockItemEvent OnTryUnlockItem;
    public static void TryUnlockItem(Items item, int price)
    {
        if (OnTryUnlockItem != null)
            OnTryUnlockItem(item, price);
    }

    public delegate void ItemUnlockedEvent(Items item);
    public static event ItemUnlockedEvent ItemUnlockedHandler;
    public static void ItemUnlocked(Items item)
    {
        if (ItemUnlockedHandler != null)
            ItemUnlockedHandler(item);
    }

    public delegate void SelectItemEvent(Items item);
    public static event SelectItemEvent OnSelectItem;
    public static void SelectItem(Items item)
    {
        if (OnSelectItem != null)
            OnSelectItem(item);
    }

    public delegate void ItemsDataLoadedEvent(ShopItemData[] itemsData);
    public static event ItemsDataLoadedEvent OnItemsDataLoaded;
    public static void ItemsDataLoaded(ShopItemData[] itemsData)
    {
        if (OnItemsDataLoaded != null)
            OnItemsDataLoaded(itemsData);
    }
    #endregion

    protected override void Init()
    {
        // These subscriptions are static and so outlive a disabled window; OnDestroy removes them.
        OnItemsDataLoaded += InitShopButtons;
        ItemUnlockedHandler += OnItemUnlocked;
        OnSelectItem += OnItemSelected;
    }

    private void OnDestroy()
    {
        OnItemsDataLoaded -= InitShopButtons;
        ItemUnlockedHandler -= OnItemUnlocked;
        OnSelectItem -= OnItemSelected;
    }

    public void InitShopButtons(ShopItemData[] itemsData)
    {
        // The capacity is only a hint; the entries come from the existing children of
        // m_buttonContainer, keyed by each button's m_type, so two children with the same type
        // throw on Add.
        m_buttons = new Dictionary<Items, ShopButton>(m_shopGoods.Length);

        for(int i = 0; i < m_buttonContainer.childCount; i++)
        {
            var button = m_buttonContainer.GetChild(i).GetComponent<ShopButton>();
            m_buttons.Add(button.m_type, button);
        }

        for(int i = 0; i < itemsData.Length; i++)
        {
            // Copied for the closure; the listener passes (Items)index, the data's position, so
            // itemsData[i] must hold item value i.
            int index = i;

            var data = itemsData[i];
            // Setting State plays that state's clip on each button, and the entry marked Selected
            // becomes the current selection.
            m_buttons[data.item].State = data.state;
            if(data.state == ItemState.Selected)
            {
                m_currentSelected = data.item;
            }
            m_buttons[data.item].transform.GetComponent<Button>().onClick.AddListener(() => ItemClicked((Items)index));
        }

        // Hides the shop once its buttons are set up.
        gameObject.SetActive(false);
    }

    protected override void OnSetVisible(bool enabled)
    {
        // ParticleSystem.emission is a struct handle; setting enabled on this copy still changes
        // the system.
        var e = m_ambientParticles.emission;
        if (enabled)
        {
            RecalcPrices();
            e.enabled = true;
        }
        else
        {
            e.enabled = false;
        }
    }

    private void RecalcPrices()
    {
        for (int i = 0; i < m_buttons.Count; i++)
        {
            // Pairs goods entry i with the button for item value i.
            var price = m_shopGoods[i].price;
            var text = m_buttons[(Items)i].PriceText;
            // Parses the displayed coin text each time; non-numeric text throws a FormatException.
            int count = int.Parse(m_currentCurencyCount.text);
            // With 40 coins shown, a 50-price item gets m_noMoneyColor and a 40-price item gets
            // m_enoughMoneyColor.
            if (count < price)
            {
                text.color = m_noMoneyColor;
            }
            else
            {
                text.color = m_enoughMoneyColor;
            }
        }
    }

    private void OnItemUnlocked(Items unlockedItem)
    {
        // The old selection is demoted here because m_currentSelected is replaced next, so
        // OnItemSelected, raised by SelectItem below, then sees the new item as the current one.
        m_buttons[m_currentSelected].State = ItemState.Opened;

        m_currentSelected = unlockedItem;
        m_buttons[unlockedItem].Unlock();
        SelectItem(unlockedItem);

        // The button's position is treated as a screen point and turned into a world point for the
        // burst of 30 particles.
        var position = Camera.main.ScreenToWorldPoint(m_buttons[m_currentSelected].transform.position);
        m_particles.transform.position = position;
        m_particles.Emit(30);

        SoundManager.Play("WiningSkin");

        string evName = "SkinUnlocked";

        Dictionary<string, object> eventData = new Dictionary<string, object>();
        eventData.Add("skinId", unlockedItem.ToString());

        // Reports the unlock to Unity Analytics, with the item's name as skinId.
        Analytics.CustomEvent(evName, eventData);

        // The delayed recalculation needs a coroutine, which an inactive object cannot start, so a
        // hidden shop recalculates at once.
        if (gameObject.activeInHierarchy)
        {
            StartCoroutine(RecalcPricesDelayed());
        }
        else
        {
            RecalcPrices();
        }
    }

    private IEnumerator RecalcPricesDelayed()
    {
        // Waits in real time, so it completes even if Time.timeScale is zero.
        yield return new WaitForSecondsRealtime(1f);
        RecalcPrices();
    }

    /// <summary>
    /// Demotes the current item to Opened before promoting the new one; selecting the current item
    /// again sets it to Opened, then Selected, replaying its Selected clip.
    /// </summary>
    private void OnItemSelected(Items item)
    {
        m_buttons[m_currentSelected].State = ItemState.Opened;
        m_buttons[item].State = ItemState.Selected;
        m_currentSelected = item;
    }

    private void BuildItems()
    {
        //Delete previous buttons
        for (int i = m_buttonContainer.childCount - 1; i >= 0; i--)
        {
            // Removes child 0 on each pass; DestroyImmediate detaches it at once, so the loop runs
            // once per original child.
            DestroyImmediate(m_buttonContainer.GetChild(0).gameObject);
        }
        //Build buttons
        m_buttons = new Dictionary<Items, ShopButton>(m_shopGoods.Length);
        for (int i = 0; i < m_shopGoods.Length; i++)
        {
            int index = i;
            var goodItem = m_shopGoods[i];
            var item = Instantiate(m_buttonPrefab, m_buttonContainer);
            var butt = item.transform.GetComponent<ShopButton>();
            // Keyed by the goods' item, but the lines below look up (Items)i, so entry i must hold
            // item value i.
            m_buttons.Add(goodItem.item, butt);
            butt.Price = goodItem.price.ToString();
            m_buttons[(Items)i].m_type = goodItem.item;
            // The clip order closed, opened, selected matches the state values ShopButton indexes
            // by.
            m_buttons[(Items)i].m_clips = new AnimationClip[3];
            m_buttons[(Items)i].m_clips[0] = goodItem.clipsClosed;
            m_buttons[(Items)i].m_clips[1] = goodItem.clipsOpened;
            m_buttons[(Items)i].m_clips[2] = goodItem.clipsSelected;

            item.transform.localScale = Vector3.one;
            Button btn = item.transform.GetComponent<Button>();
            btn.onClick.AddListener(() => ItemClicked((Items)index));
        }
    }

    private void ItemClicked(Items item)
    {
        Debug.Log("Item " + item + " clicked");
        SoundManager.Play("NewChar");
        // Locked items ask for an unlock at their catalogue price; opened and selected items are
        // both simply selected.
        switch (m_buttons[item].State)
        {
            case ItemState.Locked:
                TryUnlockItem(item, m_shopGoods[(int)item].price);
                break;
            case ItemState.Opened:
                SelectItem(item);
                break;
            case ItemState.Selected:
                SelectItem(item);
                break;
        }
    }
}
