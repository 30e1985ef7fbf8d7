/*
 * Plays a rank-up celebration for the main character. Open resets two flags and starts a coroutine
 * that blocks input and loads the card model. The coroutine then instantiates a logo prefab, shows
 * the star object matching the card's rarity and places the character under the logo's position
 * node. After unblocking input it plays a jingle and the logo animation, then scales a message in.
 * The flags showInfo and isOpen make OnButton act in steps. The first press after the message has
 * finished scaling opens the parameter window. A later press closes the screen and runs the
 * completion callback.
 */
using UnityEngine;
using System;
using System.Collections;

public class UI_MainCharaRankUp : MonoBehaviour
{
    [SerializeField]
    GameObject messageObject;
    [SerializeField]
    UILabel messageLabel;
    [SerializeField]
    GameObject overAll;


    [SerializeField]
    UI_UnitLevelUpDetailParameterWindow pageParam;

    GameObject logoObject;
    Animation logoAnimation;

    UnitModel.Param mainCharaParam;
    Action completeCallback;
    bool showInfo = false;
    bool isOpen = false;


    /// <summary>
    /// The logo is parented under OutGameManager rather than under this object, so it must be
    /// destroyed here or it would outlive this screen.
    /// </summary>
    void OnDestroy()
    {
        if (null != logoObject)
        {
            Destroy(logoObject);
            logoObject = null;
        }

        completeCallback = null;
    }

    public void Open(UnitModel.Param mainChara, Action onComplete = null)
    {
        // Both flags start false, so button presses during the whole opening sequence do nothing.
        showInfo = false;
        isOpen = false;
        StartCoroutine(OpenLevelUpImp(mainChara, onComplete));
    }

   

    // 開啟畫面
    IEnumerator OpenLevelUpImp(UnitModel.Param mainChara, Action onComplete)
    {
        // 點擊封鎖
        Singleton<UIManager>.I.CommonUI.FrontalCollider = true;

        //start label
        messageObject.SetActive(false);

        mainCharaParam = mainChara;
        completeCallback = onComplete;

        System.Collections.Generic.List<CardModel.Param> cards = new System.Collections.Generic.List<CardModel.Param>();
        cards.Add(mainChara.Card);
        // Waits for the card model to load, because PopJoinCharacter needs it.
        yield return StartCoroutine(Singleton<CharacterManager>.I.LoadJoinCardModels(cards, null));

        // 建立圖示
        logoObject = Instantiate(Resources.Load("Resources_CN/Logo/Prefabs/logo_main_chara_rank_up")) as GameObject;
        logoObject.transform.parent = Singleton<OutGameManager>.I.transform;

        Transform completeLogo = logoObject.transform;
        // The child is looked up by the name "posision" exactly as written in the prefab; the
        // character is parented here and placed on this node's layer.
        Transform positionChara = logoObject.transform.FindChild("posision");
		Transform rarObj = null;

        //角色的星星數
        switch (mainChara.Card.rar)
        {
            // Rarities 1–5 enable the matching star child; any other rarity shows no star.
            case 1: rarObj = logoObject.transform.FindChild("star_01"); break;
            case 2: rarObj = logoObject.transform.FindChild("star_02"); break;
            case 3: rarObj = logoObject.transform.FindChild("star_03"); break;
            case 4: rarObj = logoObject.transform.FindChild("star_04"); break;
            case 5: rarObj = logoObject.transform.FindChild("star_05"); break;
            default: break;
        }

		if (rarObj!=null){ rarObj.gameObject.SetActive(true); }

        Player chara = Singleton<CharacterManager>.I.PopJoinCharacter(mainChara, Vector3.zero, Quaternion.identity, positionChara.gameObject.layer);
        // IdleStateを入れないと、Charaの上にRoadがいると死ぬ
        chara.StateContext.SetState(new CharacterStateIdle(chara));
        chara.transform.parent = positionChara;
        chara.transform.localPosition = new Vector3(0f, 0f, 0);

        // The character is shrunk to 70% and turned 180 degrees about Y.
        chara.transform.localScale = new Vector3(0.7f, 0.7f, 0.7f);
        chara.transform.localRotation = Quaternion.Euler(0f, 180f, 0f);
        // The unlit shader is applied when the character's own OnStart runs, not immediately.
        chara.OnStart = () =>
        {
            chara.SetupUnlitShader();
        };

        // 點擊封鎖解除
        Singleton<UIManager>.I.CommonUI.FrontalCollider = false;
        Singleton<SoundManager>.I.Play(SoundManager.JINGLE.Levelup_love, false);

        logoAnimation = completeLogo.GetComponent<Animation>();
        logoAnimation.Play("Take 001");

        // Polls every frame until the logo clip ends, so the message only appears after it.
        while (logoAnimation.isPlaying)
        {
            yield return new WaitForEndOfFrame();
        }

        //message initial position
        messageLabel.text = string.Format(
                                        Singleton<MessageManager>.I.GetMessage(Message.Common_msg.AREA_CLEAR_MAIN_CHARACTER_LV_UP)
                                        , mainChara.Card.name, mainChara.Card.rar);


        // The message text fills its two placeholders with the card name and rarity.
        messageLabel.pivot = UIWidget.Pivot.Center;
        messageObject.SetActive(true);
        messageObject.transform.localScale = Vector3.zero;
        // Scales the message from zero to full size over 0.5 seconds. showInfo turns true only
        // when the scale finishes, so a press before that is ignored.
        iTween.ScaleTo(messageObject, iTween.Hash("scale", Vector3.one, "islocal", true, "time", 0.5f
            , "oncomplete", (Action)(() =>
            {
             showInfo = true;
            })));
    }

    IEnumerator OpenInfoImp(UnitModel.Param mainChara)
    {
        yield return new WaitForEndOfFrame();

        // Hides the celebration objects and shows only the parameter window.
        logoObject.SetActive(false);
        messageObject.SetActive(false);
        overAll.SetActive(false);
        pageParam.gameObject.SetActive(true);
        // isOpen becomes true only after a one-frame wait, so a press in that frame does nothing.
        isOpen = true;
    }

    /// <summary>
    /// 関閉じるを使わず閉じる
    /// </summary>
    public void Close()
    {
        StartCoroutine(CloseImp());
    }

    IEnumerator CloseImp()
    {
        yield return new WaitForEndOfFrame();

        // The callback stays set after running, so each Close call invokes it again.
        if (completeCallback != null)
        {
            completeCallback();
        }

        isOpen = false;
    }

    void OnButton()
    {
        // 開始過度動作完成之前是點擊，顯示參數表視窗
        if (showInfo)
        {
            // showInfo is cleared in the same call, so repeated presses before the coroutine runs
            // cannot start it twice.
            StartCoroutine(OpenInfoImp(mainCharaParam));
            showInfo = false;
        }
        else if (isOpen)
        { 
             // CN端結束動作
            Close();
           
        }
    }
}
