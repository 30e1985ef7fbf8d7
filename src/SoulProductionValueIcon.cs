/*
 * Anchors a soul production-value icon above a building and fades it. Show gives the target and
 * whether to appear or vanish. Each LateUpdate moves the icon to the projected point, then
 * advances the fade in steps of 0.2. A completed fade-out turns the icon off and drops the
 * building.
 */
using UnityEngine;

public class SoulProductionValueIcon : MonoBehaviour
{
    [SerializeField] private GameObject soulObject;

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

            // Converting through viewport coordinates maps the 3D camera's view of the building
            // onto the 2D UI camera's space.
            Vector3 pos = Singleton<CameraManager>.I.root3D.camera.WorldToViewportPoint(worldPos);
            pos = Singleton<CameraManager>.I.root2D.camera.ViewportToWorldPoint(pos);
            pos.z = 0.0f;

            transform.position = pos;
        }


        if (false == bProcess)
            return;

        // Writing the alpha before stepping means a fade-in from 0 needs about six frames to write
        // full opacity.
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
        if (show == bShow)
            return;

        gameObject.SetActive(true);
        // A null target keeps the previous building, so hiding can be requested without passing
        // one.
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

        // Forwards the press to the tracked building; without one the press is ignored.
        targetBuilding.PickingProductionValue();
    }

    public bool IsShow()
    {
        return bShow;
    }
}
