using UnityEngine;

/// <summary>
/// A button of the emotion menu: the emotion it plays.
/// </summary>
public class UI_EmotionButton : MonoBehaviour
{
    public Refer.EmotionType emotionType;
}
