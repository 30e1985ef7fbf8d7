using UnityEngine;

/// <summary>
/// The number picker of the birthday screen (its year and month selectors); UI_InputBirthday
/// reads the chosen numbers from its labels.
/// </summary>
public class UI_NumSelector : MonoBehaviour
{
}
