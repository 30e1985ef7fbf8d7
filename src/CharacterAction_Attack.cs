using UnityEngine;

/// <summary>
/// attack action
/// </summary>
public class CharacterAction_Attack : CharacterAction
{
	public Character	target;
	public bool			isResume;


	/// <summary>
	/// コンストラクタ
	/// </summary>
	/// <param name="parent">オーナーcharacter</param>
	public CharacterAction_Attack( Character parent )
		:	base( parent )
	{

	}


	/// <summary>
	/// 開始
	/// </summary>
	public override void Start()
	{

	}

	/// <summary>
	/// 更新
	/// </summary>
	public override void Update()
	{

	}

	/// <summary>
	/// 終了
	/// </summary>
	public override bool IsEnd()
	{
		// The attack counts as finished once the parent has no child named "AttackEffect"; only
		// direct children are searched.
		Transform	attackEffect = _parent.myTransform.FindChild( "AttackEffect" );
		if ( attackEffect == null )
		{
			// With no effect object present, this returns true even on the first check.
			return true;
		}

		return false;
	}
}
