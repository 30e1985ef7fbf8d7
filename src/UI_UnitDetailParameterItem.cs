/*
 * Shows one stat row of a unit's detail view: a base value, signed weapon, town and skill bonuses,
 * and a total. The total's colour follows the stored skill bonus. So SetSkillValue must run before
 * SetTotalValue, in the same frame, because Update resets that stored value every frame.
 */
using UnityEngine;

public class UI_UnitDetailParameterItem : MonoBehaviour
{
	public UILabel baseValue;
	public UILabel weaponValue;
	public UILabel townValue;
	public UILabel skillValue;
	public UILabel totalValue;

	public Color SkillBoostColor		= new Color( 0, 46.0f / 255.0f, 255.0f / 255.0f );
	public Color SkillBoostMinusColor	= new Color( 255.0f / 255.0f, 46.0f / 255.0f, 0 );
	public Color DefaultColor			= new Color( 120.0f / 255.0f, 17.0f / 255.0f, 17.0f / 255.0f );

    /// <summary>
    /// Skill bonus kept for SetTotalValue's colour; Update resets it to 0.
    /// </summary>
    private int m_nSkillValue = 0;

	private string GetParam( int val )
	{
		string stResult = string.Empty;

		// A sign is always put in front: 7 gives "+7", -5 gives "-5" and 0 gives "+0".
		stResult += ( val < 0 ) ? "-" : "+";
		stResult += Mathf.Abs( val ).ToString();

		return stResult;
	}

    /// <summary>
    /// A positive value uses the boost colour, a negative value the minus colour, and zero the
    /// default colour.
    /// </summary>
    private Color GetColor(int val)
	{
		if ( val > 0 )
		{
			return SkillBoostColor;
		}
		else if ( val < 0 )
		{
			return SkillBoostMinusColor;
		}

		return DefaultColor;
	}

 	public void SetBaseValue(int val)
	{
		if ( null != baseValue )
		{
			baseValue.text = val.ToString();
		}
	}

	public void SetWeaponValue(int val)
	{
		if ( null != weaponValue )
		{
			weaponValue.text = GetParam( val );
		}
	}

	public void SetTownValue(int val)
	{
		if ( null != townValue )
		{
			townValue.text = GetParam( val );
		}
	}

	public void SetSkillValue(int val)
	{
		if ( null != skillValue )
		{
			skillValue.text = GetParam( val );
            // The skill label's colour is set from the same signed value shown in its text.
            skillValue.color = GetColor(val);
		}
        m_nSkillValue = val;
	}

 	public void SetTotalValue(int val)
	{
		if ( null != totalValue )
		{
			totalValue.text = val.ToString();
            totalValue.color = GetColor(m_nSkillValue);
		}     
	}
 
    public void InitParam()
    {
        // Expects all five labels to be assigned; the setters above skip any label that is
        // missing.
        baseValue.text = string.Empty;
		weaponValue.text = string.Empty;
		townValue.text = string.Empty;
		skillValue.text = string.Empty;
		totalValue.text = string.Empty;        
    }

	// Use this for initialization
	void Start()
    {
	
	}
	
	// Update is called once per frame
	void Update()
    {
        m_nSkillValue = 0;    
	}
}
