/*
 * Shows a card's face icon. display stores the card, then asks the network manager for the icon
 * texture and its mask in one request, and passes both to Setup once the request succeeds. The
 * element sprite, background, evolution, rarity and stars are set at once, before the textures
 * arrive. setStar shows either the major-character star sprite or the regular CardStar row, never
 * both.
 */
using UnityEngine;

public class UI_FaceIcon_CN : UI_FaceIcon
{
    public GameObject m_starObj;
    public GameObject m_elmObj;
    public GameObject m_majorStarObj;

    /// <summary>
    /// Public backing field for Card; writing either one changes the same card.
    /// </summary>
    public CardModel.Param m_CachedCard;
    public CardModel.Param Card
    {
        get
        {
            return m_CachedCard;
        }
        set
        {
            m_CachedCard = value;
        }
    }

    public void display(CardModel.Param card, bool showStar, System.Action onLoadIcon = null)
    {
        Card = card;
        int cardId = Card.cId;
        string fileName = CardModel.Param.GetImagePath(CardModel.Param.ImageKind.Icon, cardId);
        string maskPath = CardModel.Param.GetIconMaskPath(cardId);

        var paths = new System.Collections.Generic.List<string>();
        paths.Add(fileName);
        paths.Add(maskPath);

        // The results are keyed by the same path strings added to the list above. The callback
        // runs later, after the rest of display has finished.
        Singleton<NetworkManager>.I.RequestAssets(paths, (assets) =>
        {
            if (assets.Error == App.Network.Error.None)
            {
                Setup(assets.results[fileName].asset as Texture2D, assets.results[maskPath].asset as Texture2D);
            }
            // Runs whether or not the request failed, so this callback alone does not mean the
            // textures were set up.
            if (onLoadIcon != null)
            {
                onLoadIcon();
            }
        });


        setElm(Card.GetWeaponIconSpriteName());
        SetBG(Card.WeaponType);
        SetEvol((int)Card.evolveStep);
       

        SetRare(Card.rarity);
        if (showStar)
        {
            setStar();
        }
        else
        {
            m_starObj.SetActive(false);
            m_majorStarObj.SetActive(false);
        }
    }

    public void  setStar()
    {
        // Major characters return early, so the CardStar row is left untouched and hidden.
        if (Card.isMajorCharacter())
        {
            m_majorStarObj.SetActive(true);
            UISprite sprite = m_majorStarObj.GetComponent<UISprite>();
            if(sprite != null)
            {
                sprite.spriteName = Card.MajorStarName;
            }
            m_starObj.SetActive(false);
            return;
        }
        else
        {
            m_majorStarObj.SetActive(false);
            m_starObj.SetActive(true);
        }
      
        CardStar star = m_starObj.GetComponent<CardStar>();
        // The regular row gets the rarity sprite name together with Card.rar.
        star.setStar(Card.GetRaritySpriteName(),Card.rar);
    }

    public void setElm(string elmName)
    {
        m_elmObj.GetComponent<UISprite>().spriteName = elmName;
    }
}
