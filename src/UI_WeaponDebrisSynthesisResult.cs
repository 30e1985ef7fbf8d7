/*
 * Shows a weapon's stats after debris synthesis, and can color each stat that rose above a compare
 * weapon. Setting Weapon redraws without a compare, so every stat uses the default color. Any
 * click passed to OnButton reports false through m_OnButton when it is set.
 */
using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// 武器錬成の結果を表示する UI です.
/// </summary>
public class UI_WeaponDebrisSynthesisResult : MonoBehaviour
{
	public UILabel m_LabelName;
	public UILabel m_LabelLevel;
	public UILabel m_LabelAtk;
	public UILabel m_LabelDef;
	public UILabel m_LabelHit;
	public UILabel m_LabelAgi;
	public UILabel m_LabelElm;
	public UISprite m_SpriteElm;
	public UISprite m_SpriteElmName;
	public UISprite m_SpriteBad;
	public UISprite m_SpriteBadName;
	public UILabel m_LabelBad;
	public List<UISprite> m_SpritesRarity;
	/// <summary>
	/// The default color marks unchanged or lower values; m_ColorImprove marks only values strictly
	/// higher than the compare weapon's.
	/// </summary>
	[SerializeField] private Color m_ColorDefault;
	[SerializeField] private Color m_ColorImprove;

	public System.Action<bool> m_OnButton = null;

	private WeaponModel.Param m_Weapon;
	public WeaponModel.Param Weapon
	{
		get
		{
			return m_Weapon;
		}
		set
		{
			// The setter redraws at once, without a compare weapon.
			m_Weapon = value;
			UpdateView( m_Weapon );
		}
	}

	public void UpdateView( WeaponModel.Param weapon, WeaponModel.Param compare = null )
	{
		// A null weapon leaves every label as it was.
		if ( weapon == null )
		{
			return;
		}
		
		m_LabelName.text = weapon.name;

		m_LabelLevel.text = weapon.level.ToString();
		m_LabelAtk.text = weapon.atk.ToString();
		m_LabelDef.text = weapon.def.ToString();
		m_LabelHit.text = weapon.hit.ToString();
		m_LabelAgi.text = weapon.agi.ToString();
		// The element and bad-status texts set here are replaced below by whichever branch
		// applies.
		m_LabelElm.text = weapon.elemAtk.ToString();
		
		m_LabelBad.text = string.Format( "{0}{1}", Singleton<MessageManager>.I.GetMessage( Message.Common_msg.CMN_LV ),
			weapon.statLv );

		// Each stat uses m_ColorImprove only when strictly above the compare weapon: atk 120
		// against 100 is highlighted, 100 against 100 is not.
		m_LabelLevel.color = compare != null ? ( weapon.level > compare.level ? m_ColorImprove : m_ColorDefault ) : m_ColorDefault;
		m_LabelAtk  .color = compare != null ? ( weapon.atk   > compare.atk   ? m_ColorImprove : m_ColorDefault ) : m_ColorDefault;
		m_LabelDef  .color = compare != null ? ( weapon.def   > compare.def   ? m_ColorImprove : m_ColorDefault ) : m_ColorDefault;
		m_LabelHit  .color = compare != null ? ( weapon.hit   > compare.hit   ? m_ColorImprove : m_ColorDefault ) : m_ColorDefault;
		m_LabelAgi  .color = compare != null ? ( weapon.agi   > compare.agi   ? m_ColorImprove : m_ColorDefault ) : m_ColorDefault;
		m_LabelElm  .color = compare != null ? ( weapon.elemAtk > compare.elemAtk ? m_ColorImprove : m_ColorDefault ) : m_ColorDefault;
		m_LabelBad  .color = compare != null ? ( weapon.statLv  > compare.statLv  ? m_ColorImprove : m_ColorDefault ) : m_ColorDefault;

		if( weapon.HasElementDamage() )
		{
			m_LabelElm.text = weapon.elemAtk.ToString();
			m_SpriteElmName.spriteName= weapon.GetSpriteElementName();
			m_SpriteElmName.gameObject.SetActive( true );
			m_SpriteElm.gameObject.SetActive( true );
		}
		else
		{
			// In compare mode a weapon with no element shows an empty label; without a compare it
			// shows the none message.
			m_LabelElm.text = ( compare != null ) ? string.Empty : Singleton<MessageManager>.I.GetMessage( Message.Common_msg.WEAPON_ATTRIBUTE_EFFECT_NONE );
			m_SpriteElmName.gameObject.SetActive( false );
			m_SpriteElm.gameObject.SetActive( false );
		}
		if( weapon.HasBadStatus() )
		{
			m_LabelBad.text = string.Format( "{0}{1}", Singleton<MessageManager>.I.GetMessage( Message.Common_msg.CMN_LV ),
				weapon.statLv );
			m_SpriteBadName.spriteName= weapon.GetSpriteBadStatusName();
			m_SpriteBadName.gameObject.SetActive( true );
			m_SpriteBad.gameObject.SetActive( true );
		}
		else
		{
			// Likewise, with a compare the bad-status label is blank; otherwise it shows the
			// weapon's bad status name.
			m_LabelBad.text = ( compare != null ) ? string.Empty : weapon.GetBadStatusName();
			m_SpriteBadName.gameObject.SetActive( false );
			m_SpriteBad.gameObject.SetActive( false );
		}

		// Every star sprite gets the same name, and only the first rarity entries stay active.
		for( int index = 0; index < m_SpritesRarity.Count; index++ )
		{
			m_SpritesRarity[ index ].spriteName = weapon.GetRarityStarSpriteName( false );
			m_SpritesRarity[ index ].gameObject.SetActive( index < weapon.rarity );
		}
	}

	private void OnButton( GameObject buttonObj )
	{
		// The BG Collider case adds nothing, so every button ends up reporting false.
		switch( buttonObj.name )
		{
		case "BG Collider":
			{
			}
			break;
		}
		if( m_OnButton != null )
		{
			m_OnButton( false );
		}
	}
}
