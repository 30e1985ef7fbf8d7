using UnityEngine;

/// <summary>
/// 生物の行動クラスinterface
/// </summary>
public abstract class CharacterAction
{
	protected Character			_parent;							//!< オーナーcharacter

	/// <summary>
	/// コンストラクタ
	/// </summary>
	/// <param name="parent">オーナーcharacter</param>
	protected CharacterAction( Character parent )
	{
		// The action is bound to this character for its whole life; subclasses reach it through
		// _parent.
		_parent				= parent;
	}

	/// <summary>
	/// 開始
	/// </summary>
	public abstract void Start();

	/// <summary>
	/// 更新
	/// </summary>
	public abstract void Update();

	/// <summary>
	/// 終了
	/// </summary>
	public abstract bool IsEnd();
}
