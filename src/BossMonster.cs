using UnityEngine;

/// <summary>
/// ボスモンスター専用
/// </summary>
public class BossMonster : Monster
{
	/// <summary>
	/// デバフが有効かどうか
	/// </summary>
	public override bool IsDebuffEnabled
	{
		// Bosses ignore every debuff and attraction effect, whatever the source.
		get
		{
			//ボスは効かない
			return false;
		}
	}

	/// <summary>
	/// 引き寄せ効果が有効かどうか
	/// </summary>
	public override bool IsAttractEnabled
	{
		get
		{
			//ボスは効かない
			return false;
		}
	}

    /// <summary>
    /// Awake
    /// </summary>
    protected override void Awake()
    {
        base.Awake();

		// Set after base.Awake, so it overrides any size the base assigns.
		sizeType = SizeType.Large;

		CreateTelepoCollision();
	}
	
	// Use this for initialization
	protected override void Start()
	{
		base.Start();

		// The shadow and sensor area are built only in play mode, not when the script runs in the
		// editor.
		if (Application.isPlaying)
		{
			SetupShadow();

			//索敵範囲の生成
			SetupSensorArea();
		}
	}

	/// <summary>
	/// 影の初期設定
	/// </summary>
	protected virtual void SetupShadow()
	{
		// Shadow size 4.0, against 1.0 for middle monsters and 0.4 for small ones.
		SetupShadow(4.0f);
	}

	/// <summary>
	/// 死亡終了時の処理
	/// </summary>
	public override void OnCompleteDead()
	{
        animation.Stop();

		base.OnCompleteDead();
	}
	
	/// <summary>
	/// 対象を押し出していいかどうか
	/// </summary>
	/// <returns></returns>
	public override bool IsEnablePush()
	{
		// Returning false means the push listener never moves a boss.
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
