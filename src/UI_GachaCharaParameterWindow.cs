/*
 * Writes a card's maximum HP, SP, attack, defense, hit and agility into labels, skipping any label
 * that is not assigned.
 */
using UnityEngine;

public class UI_GachaCharaParameterWindow : MonoBehaviour {

	[SerializeField]
	UnityEngine.GameObject root;

	[SerializeField]
	private UILabel	hp;
	[SerializeField] private UILabel	sp;
	[SerializeField] private UILabel	atk;
	[SerializeField] private UILabel	def;
	[SerializeField] private UILabel	hit;
	[SerializeField] private UILabel	agi;
	

	// キャラクター情報のセット
	public void Setup (GachaMaster.CardAd card) {
		if (hp != null){hp.text = card.maxHp.ToString();}
		if (sp != null){sp.text = card.maxSp.ToString();}

		if (atk != null){atk.text = card.maxAtk.ToString();}
		if (def != null){def.text = card.maxDef.ToString();}

		if (hit != null){hit.text = card.maxHit.ToString();}
		if (agi != null){agi.text = card.maxAgi.ToString();}
	}

	/// <summary>
	/// Deactivates the whole window object.
	/// </summary>
	public void	Close () {
		gameObject.SetActive(false);
	}

	// Use this for initialization
	void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {
	
	}
}
