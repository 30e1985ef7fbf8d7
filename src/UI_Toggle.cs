/*
 * Shows onObj and hides offObj while valid, and the reverse while not; the button handler flips
 * IsValid, and its setter applies the new state to both objects.
 */
using UnityEngine;

public class UI_Toggle : MonoBehaviour
{
    [SerializeField]
    private GameObject onObj;
    [SerializeField]
    private GameObject offObj;
    [SerializeField]
    private bool isValid = true;

    public bool IsValid 
    { 
        get { return isValid; }
        set {
            isValid = value;
            SetValid(isValid);
        }
    }
    
    

	// Use this for initialization
	void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {
	
	}

    public void SetValid(bool isValid)
    {
        onObj.SetActive(isValid);
        offObj.SetActive(!isValid);
    }

    public void OnButton(GameObject obj)
    {
        // Goes through the property so the objects are switched along with the flag.
        IsValid = !IsValid;
    }
}
