/*
 * Plays an area-clear presentation: a logo prefab holding the joined unit's character model, then
 * a message that scales in, dismissed by a button press. Open starts a coroutine that loads the
 * card model, instantiates the logo under the out-game manager, seats the character, plays the
 * logo's IN clip and then pops the message. isOpen turns true only when the message tween
 * finishes, and OnButton ignores presses until then. Close plays the OUT clip before invoking the
 * callback given to Open. The logo object is destroyed in OnDestroy.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class UI_AreaClear : MonoBehaviour
{
    [SerializeField]
    private GameObject messageObject;

    [SerializeField]
    private UILabel messageLabel;

    private GameObject logoObject;

    private Animation logoAnimation;

    private System.Action completeCallback;

    /// <summary>
    /// Gates OnButton: false while opening or closing, set true by the message tween's oncomplete.
    /// </summary>
    private bool isOpen = false;

    private void OnDestroy()
    {
        if (null != logoObject)
        {
            Destroy(logoObject);
            logoObject = null;
        }

        completeCallback = null;

    }

    public void Open(UnitModel.Param unit, System.Action onComplete = null)
    {
        isOpen = false;
        this.StartCoroutine(OpenImp(unit, onComplete));
    }

    private IEnumerator OpenImp(UnitModel.Param unit, System.Action onComplete)
    {
        // Blocks input through the common UI's front collider while the model loads and the logo
        // is built; it is released once the character is placed, before the IN clip plays.
        Singleton<UIManager>.I.CommonUI.FrontalCollider = true;

        messageObject.SetActive(false);
        this.completeCallback = onComplete;

        var cards = new List<CardModel.Param>();
        cards.Add(unit.Card);
        // Waits for the card's model to load so that PopJoinCharacter below can create the
        // character.
        yield return this.StartCoroutine(Singleton<CharacterManager>.I.LoadJoinCardModels(cards, null));

        this.logoObject = Instantiate(Resources.Load("Logo/Prefabs/logo_missioncomplete_island")) as GameObject;
        this.logoObject.transform.parent = Singleton<OutGameManager>.I.transform;

        var completeLogo = this.logoObject.transform.FindChild("logo_missioncomplete_island");
        var positionChara = completeLogo.FindChild("base").FindChild("posision");

        var chara = Singleton<CharacterManager>.I.PopJoinCharacter(unit, Vector3.zero, Quaternion.identity, positionChara.gameObject.layer);
        chara.StateContext.SetState(null, true);
        chara.transform.parent = positionChara;
        chara.transform.localPosition = new Vector3(0f, 0f, -0.5f);
        chara.transform.localScale = Vector3.one;
        chara.transform.localRotation = Quaternion.Euler(0f, 180f, 0f);
        // The unlit shader is applied when the character's OnStart fires, not at once.
        chara.OnStart = () =>
           {
               chara.SetupUnlitShader();
        };

        Singleton<UIManager>.I.CommonUI.FrontalCollider = false;
        Singleton<SoundManager>.I.Play(SoundManager.JINGLE.Areaclear, false);

        this.logoAnimation = completeLogo.GetComponent<Animation>();
        this.logoAnimation.Play("IN");
        // Polled once per frame until the IN clip ends, so the message appears only after the logo
        // finishes.
        while (this.logoAnimation.isPlaying)
        {
            yield return new WaitForEndOfFrame();
        }

        messageLabel.text = string.Format(Singleton<MessageManager>.I.GetMessage(Message.Common_msg.AREA_CLEAR_GET), unit.Card.FullName);
        messageObject.SetActive(true);
        messageObject.transform.localScale = Vector3.zero;
        // Scales the message from zero to full size over 0.5 seconds; only its completion sets
        // isOpen and so enables OnButton.
        iTween.ScaleTo(messageObject,
            iTween.Hash(
                "scale", Vector3.one,
                "islocal", true,
                "time", 0.5f,
                "oncomplete", new System.Action(() => { isOpen = true; })
            ));
    }

    public void Close()
    {
        this.StartCoroutine(this.CloseImp());
    }

    private IEnumerator CloseImp()
    {
        this.messageObject.SetActive(false);

        // Relies on logoAnimation having been assigned by OpenImp.
        this.logoAnimation.Play("OUT");
        while (this.logoAnimation.isPlaying)
        {
            yield return new WaitForEndOfFrame();
        }

        // The callback from Open runs only after the OUT clip has finished.
        if (this.completeCallback != null)
        {
            this.completeCallback();
        }

        isOpen = false;
    }

    private void OnButton()
    {
        if (!isOpen)
        {
            return;
        }

        // Cleared before Close so that further presses during the close start no second CloseImp.
        isOpen = false;
        this.Close();
    }
}
