using UnityEngine;

public class CardStar : MonoBehaviour
{
    //attention please ... Do not change array structure, this is the GameObject you wanna change name, not widget
    public GameObject[] starArry;

    public void setStar(string starName,int starNum)
    {
        // Always walks five slots, so starArry needs at least five entries. A starNum of 0 or less
        // hides every star, and values above 5 show all five.
        for (int i = 0; i < 5;++i )
        {
            if (starNum > i)
            {
                starArry[i].SetActive(true);
                starArry[i].GetComponent<UISprite>().spriteName = starName;
            }
            else
            {   
                starArry[i].SetActive(false);
            }
        }
    }
}
