using UnityEngine;
internal class CharacterAction_Wait : CharacterAction
{   /// <summary>
	/// コンストラクタ
	/// </summary>
	/// <param name="parent">オーナーcharacter</param>
	public CharacterAction_Wait(Character parent) : base( parent )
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

        // Start and Update do nothing and this is always true, so the wait ends on its first
        // check.
        return true;

    }
}
