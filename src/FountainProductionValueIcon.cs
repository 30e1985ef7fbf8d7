/*
 * Keeps a production-value icon floating above a building and fades it in or out. Show chooses the
 * target and the fade direction. LateUpdate then pins the icon above the building's model every
 * frame. While a fade runs, it writes the current alpha to every child sprite and steps it by 0.2.
 * When a fade-out ends, the object is deactivated and the target is dropped. ChangeEvent switches
 * the main sprite between two looks, each with its own size.
 */
using UnityEngine;

public class FountainProductionValueIcon : MonoBehaviour
{
    [SerializeField] private GameObject fountainObject;

    Building targetBuilding;
    float alphaValue;
    bool bShow;
    bool bProcess;

    void LateUpdate()
    {
        if (null != targetBuilding && null != targetBuilding.ModelObject)
        {
            Vector3 worldPos = targetBuilding.ModelObject.transform.position;
            worldPos.y += 4.0f;

            // The point 4 units above the model goes through the 3D camera into viewport space
            // (0..1), then back out through the 2D UI camera, so the icon lands on the matching
            // screen spot; z is flattened onto the UI plane.
            Vector3 pos = Singleton<CameraManager>.I.root3D.camera.WorldToViewportPoint(worldPos);
            pos = Singleton<CameraManager>.I.root2D.camera.ViewportToWorldPoint(pos);
            pos.z = 0.0f;

            transform.position = pos;
        }


        if (false == bProcess)
            return;

        UpdateSpriteAlpha();
        if (true == bShow)
        {
            if (1.0f <= alphaValue)
                bProcess = false;
            else
                alphaValue += 0.2f;
        }
        else
        {
            if (true == gameObject.activeInHierarchy)
            {
                if (0.0f >= alphaValue)
                {
                    gameObject.SetActive(false);
                    targetBuilding = null;

                    bProcess = false;
                }
                else
                    alphaValue -= 0.2f;
            }
        }
    }

    void UpdateSpriteAlpha()
    {
        UISprite[] spriteArray = GetComponentsInChildren<UISprite>();
        foreach (UISprite sprite in spriteArray)
        {
            sprite.alpha = alphaValue;
        }
    }

    public void Show(bool show, Building target = null)
    {
        // Asking for the current state again is ignored, so a running fade is not restarted; since
        // bShow starts false, a first Show(false) does nothing.
        if (show == bShow)
            return;

        gameObject.SetActive(true);
        if (null != target)
            targetBuilding = target;

        bProcess = true;
        bShow = show;

        if (show == true)
            alphaValue = 0.0f;
        else
            alphaValue = 1.0f;
    }

    void OnButton()
    {
        if (null == targetBuilding)
            return;

        targetBuilding.PickingProductionValue();

    }

    public bool IsShow()
    {
        return bShow;
    }

    public void ChangeEvent(bool isEvent)
    {
        // Event mode uses the 'wish_up' sprite at 100x28, otherwise 'icon_inner' at 64x58.
        fountainObject.GetComponent<UISprite>().spriteName = isEvent ? "wish_up" : "icon_inner";
		fountainObject.GetComponent<UISprite>().width  = isEvent ? 100 :  64;
		fountainObject.GetComponent<UISprite>().height = isEvent ?  28 :  58;
    }
}
