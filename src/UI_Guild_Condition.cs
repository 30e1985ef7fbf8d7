/*
 * Lets the player step through a guild condition with left and right arrows. The open type chooses
 * between two message texts, and the level type chooses a limit from 1 to maxLv. Open sets the
 * type, starting value and title. Each arrow press steps the value by one, wraps it at either end
 * and redraws the label through UpdateValue. Awake loads the two option texts.
 */
using UnityEngine;


public class UI_Guild_Condition : FeatureBase
{
    public const string UI_PATH = "guild/UI_Guild_Condition";

    public enum ConditionType 
    { 
        Open,  //公会开放
        Limit, //等级限制
    }


    public UIButton leftArrowButton;
    public UISprite leftArrowSprite;
    public UIButton rightArrowButton;
    public UISprite rightArrowSprite;
    /// <summary>
    /// 显示条件
    /// </summary>
    public UILabel condition;
    public UILabel title;

    /// <summary>
    /// 自身类型
    /// </summary>
    protected ConditionType type;
    /// <summary>
    /// 当前值
    /// </summary>
    public int value {get; private set;}

    /// <summary>
    /// 开放条件
    /// </summary>
    protected string[] LimitCondition = new string[2];
    /// <summary>
    /// Upper end of the level range: stepping right from 200 wraps to 1, and stepping left from 1
    /// wraps to 200.
    /// </summary>
    protected int maxLv = 200;



    public void Awake()
    {
        LimitCondition[0] = Singleton<MessageManager>.I.GetMessage(Message.Common_msg.GUILD_JOIN_OPTION1);
        LimitCondition[1] = Singleton<MessageManager>.I.GetMessage(Message.Common_msg.GUILD_JOIN_OPTION2);
    }

    /// <summary>
    /// 按钮点击
    /// </summary>
    /// <param name="obj"></param>
    public void OnButton(GameObject obj)
    {
        switch (obj.name)
        {
            // Matched by GameObject name, so the arrow objects must keep these names.
            case "Sprite (l arrow)":
                OnClickArrow(true);
                break;
            case "Sprite (r arrow)":
                OnClickArrow(false);
                break;

        }
    }

    public void OnClickArrow(bool isLeft)
    {
        // For the open type, index 2 wraps to 0 and -1 wraps to 1.
        this.value = isLeft ? this.value - 1 : this.value + 1;

        if (type == ConditionType.Open)
        {
            if (value > (LimitCondition.Length - 1))
                value = 0;
            if (value < 0)
                value = LimitCondition.Length - 1;
        }
        else
        {
            if (value > maxLv)
                value = 1;
            if (value < 1)
            {
                value = maxLv;
            }
        }

        UpdateValue();
    }
    /// <summary>
    /// 更新显示值
    /// </summary>
    public void UpdateValue()
    {
        if (type == ConditionType.Open)
            condition.text = LimitCondition[value];
        else
            condition.text = value.ToString();
    }

    /// <summary>
    /// 打开
    /// </summary>
    /// <param name="t"></param>
    /// <param name="defaultValue"></param>
    public void Open(ConditionType t, int defaultValue = 0)
    {
        this.type = t;
        // defaultValue is not range-checked; for the open type it must be 0 or 1, since
        // UpdateValue uses it to index LimitCondition.
        this.value = defaultValue;
        
        title.text = type == ConditionType.Open ? "[5e3a26]公会开放[-]" : "[5e3a26]最小等级限制[-]";

        UpdateValue();
    }

}
