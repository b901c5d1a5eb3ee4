/*
 * A show-cards button on the pad that collects hole-card indices and sends them in one selection.
 * The SetButton overloads put it either in NO_CARD mode with a plain label, or in WITH_CARD mode
 * with up to two card images looked up by card string in btnSprite. ActionForBtn may replace a
 * single index with the cardIndex of the matching hole card in gameModel. It then plays a sound,
 * sends cardIndex, calls startDownGButtons on the pad and empties the list.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using TMPro;

public class ShowCardButton : MonoBehaviour
{
    public RectTransform padView;
    public List<int> cardIndex;

    public TextMeshProUGUI btnTextWithCard;
    public TextMeshProUGUI btnText;

    public RectTransform firstCard;
    public RectTransform secondCard;
    public RectTransform cards;

    public StringSpriteDictionary btnSprite;

    /// <summary>
    /// The setter copies the given entries into btnSprite with CopyFrom instead of replacing the
    /// dictionary.
    /// </summary>
    public System.Collections.Generic.IDictionary<string, Sprite> StringSpriteDictionary
    {
        get
        {
            return btnSprite;
        }

        set
        {
            btnSprite.CopyFrom(value);
        }
    }

    private enum SHOWCARD_BTN_MODE
    {
        NO_CARD = 0, WITH_CARD = 1
    }

    private SHOWCARD_BTN_MODE btnMode;

    private string card = "";
    private int index = -1;
    private int channel = -1;
    public int getId()
    {
        if (this.channel < 0)
            return this.GetComponentInParent<gameModel>().channel;
        else
            return this.channel;
    }


    public void onChannel(int _channel)
    {
        this.channel = _channel;
    }

    void Start()
    {
        SetLocalizableString();
    }

    /// <summary>
    /// Indices are appended to cardIndex without clearing it, so entries from an earlier call
    /// remain until Clear runs. Cards get indices 0, 1, 2 in list order, and only 0 and 1 show an
    /// image. A null list switches to NO_CARD and leaves cardIndex untouched.
    /// </summary>
    public void SetButton(List<string> cards)
    {
        if (cards == null)
        {
            this.SetShowCardBtnMode(SHOWCARD_BTN_MODE.NO_CARD);
            return;
        }

        this.SetShowCardBtnMode(SHOWCARD_BTN_MODE.WITH_CARD);

        int index = 0;
        cards.ForEach(card =>
        {
            cardIndex.Add(index);
            this.SetCard(index, card);
            index++;
        });
    }

    public void SetButton(int index, string card = "")
    {
        this.SetShowCardBtnMode(SHOWCARD_BTN_MODE.WITH_CARD);
        cardIndex.Add(index);
        this.SetCard(index, card);
    }

    public void SetButton()
    {
        this.cardIndex = null;
        this.SetShowCardBtnMode(SHOWCARD_BTN_MODE.NO_CARD);
    }

    public void ActionForBtn()
    {
        // The index is replaced only when exactly one index is selected and the model has hole
        // cards.
        if (Kpoker.kpoker.gView[this.getId()].GetComponent<gameModel>().myHoleCards != null && this.cardIndex.Count == 1)
        {
            if (lib_pokerrule.pokerrule.isOmaha(Kpoker.kpoker.gView[this.getId()].GetComponent<gameModel>().gameType) ||
                lib_pokerrule.pokerrule.isOmahaHiLo(Kpoker.kpoker.gView[this.getId()].GetComponent<gameModel>().gameType) ||
                lib_pokerrule.pokerrule.is5CardOmaha(Kpoker.kpoker.gView[this.getId()].GetComponent<gameModel>().gameType) ||
                lib_pokerrule.pokerrule.is5CardOmahaHiLo(Kpoker.kpoker.gView[this.getId()].GetComponent<gameModel>().gameType) ||
                lib_pokerrule.pokerrule.isHoldem(Kpoker.kpoker.gView[this.getId()].GetComponent<gameModel>().gameType))
            {
                // Each hole card whose cards string equals the card last passed to SetCard
                // overwrites cardIndex[0], so the last match wins. With no match, the index set by
                // SetButton is sent.
                foreach (JSONObject card in Kpoker.kpoker.gView[this.getId()].GetComponent<gameModel>().myHoleCards)
                {
                    if (Format.ToString(card["cards"]) == this.card)
                    {
                        this.cardIndex[0] = Format.ToInt(card["cardIndex"]);
                    }
                }
            }
        }


        lib_sound.sound.playSound(this.getId(), inc_mode.SOUND_BUTTONACTION);
        GamesApiSelection.gamesApiSelection.sendMessage_SelectionForShowCards(this.getId(), this.cardIndex);
        padView.GetComponent<padViewController>().startDownGButtons();
        // Clearing after sending means the next SetButton starts from an empty list.
        this.Clear();
    }

    public void Clear()
    {
        cardIndex.Clear();
    }

    /// <summary>
    /// Both card images are hidden on every mode change, and SetCard turns them back on one at a
    /// time. NO_CARD shows the plain label; WITH_CARD shows the card area and the with-card label.
    /// </summary>
    private void SetShowCardBtnMode(SHOWCARD_BTN_MODE mode)
    {
        this.btnMode = mode;

        bool modeToBool = true;   // TRUE : WITH_CARD

        switch (this.btnMode)
        {
            case SHOWCARD_BTN_MODE.NO_CARD:
                modeToBool = false;
                break;
            case SHOWCARD_BTN_MODE.WITH_CARD:
                modeToBool = true;
                break;
        }

        this.cards.gameObject.SetActive(modeToBool);
        this.firstCard.gameObject.SetActive(false);
        this.secondCard.gameObject.SetActive(false);

        this.btnTextWithCard.gameObject.SetActive(modeToBool);
        this.btnText.gameObject.SetActive(!modeToBool);
    }

    private void SetCard(int index, string card)
    {
        this.index = index;
        this.card = card;
        // A card string missing from btnSprite leaves its image hidden, but the index and card are
        // still recorded.
        if (this.btnSprite.ContainsKey(card))
        {
            if (index == 0)
            {
                this.firstCard.gameObject.SetActive(true);
                this.firstCard.GetComponent<Image>().sprite = this.btnSprite[card];
            }
            else if (index == 1)
            {
                this.secondCard.gameObject.SetActive(true);
                this.secondCard.GetComponent<Image>().sprite = this.btnSprite[card];
            }
        }
    }

    private void SetLocalizableString()    // localize 
    {
        this.btnText.text = Format.ToString(Global.global.langGameView["padbutton_new"]["show-card-button"]["text"]);
        this.btnTextWithCard.text = Format.ToString(Global.global.langGameView["padbutton_new"]["show-card-button"]["text"]);
    }

    public void stopTimersAndAnimations()
    {
    }

}
