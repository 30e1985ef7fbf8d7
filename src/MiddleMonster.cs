using UnityEngine;

/// <summary>
/// ミドルモンスター専用
/// </summary>
public class MiddleMonster : Monster
{
	/// <summary>
	/// 引き寄せ効果が有効かどうか
	/// </summary>
	public override bool IsAttractEnabled
	{
		// Attraction is ignored, but debuffs still apply because IsDebuffEnabled is not overridden
		// here.
		get
		{
			//中ボスは効かない
			return false;
		}
	}

    /// <summary>
    /// Awake
    /// </summary>
    protected override void Awake()
    {
        base.Awake();

		sizeType = SizeType.Middle;
		CreateTelepoCollision();
	}
	
	// Use this for initialization
	protected override void Start()
	{
		base.Start();

		if (Application.isPlaying)
		{
			SetupShadow();

			//索敵範囲の生成
			SetupSensorArea();
		}
	}

	public override float GetWalkSpeed()
	{
		// A fixed walk speed of 1.5, whatever the base class would return.
		return 1.5f;
	}
	
	/// <summary>
	/// 死亡終了時の処理
	/// </summary>
	public override void OnCompleteDead()
	{
        // The animation is stopped before the base death handling, as for bosses.
        animation.Stop();

		base.OnCompleteDead();
	}

	/// <summary>
	/// 影の初期設定
	/// </summary>
	protected virtual void SetupShadow()
	{
		SetupShadow(1.0f);
	}
	
	/// <summary>
	/// 対象を押し出していいかどうか
	/// </summary>
	/// <returns></returns>
	public override bool IsEnablePush()
	{
		// Returning false means the push listener never moves a middle monster.
		return false;
	}

	/// <summary>
	/// ノックバック移動ありかどうか
	/// </summary>
	/// <returns></returns>
	protected override bool IsKnockBackMove()
	{
		return false;
	}
}
