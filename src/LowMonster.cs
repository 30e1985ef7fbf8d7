using UnityEngine;

/// <summary>
/// スモールモンスター専用
/// </summary>
public class LowMonster : Monster
{
    /// <summary>
    /// Awake
    /// </summary>
    protected override void Awake()
    {
        base.Awake();

		sizeType = SizeType.Small;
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

	/// <summary>
	/// 影の初期設定
	/// </summary>
	protected virtual void SetupShadow()
	{
		// With no "Root" transform, no shadow is set up at all.
		Transform cachedTransform = SearchTransform("Root");
		if (cachedTransform == null)
		{
			return;
		}

		// Root joins shadows before the base setup runs with size 0.4.
		shadows.Add(cachedTransform.gameObject);
		base.SetupShadow(0.4f);
	}

	/// <summary>
	/// 死亡終了時の処理
	/// </summary>
	public override void OnCompleteDead()
	{
		base.OnCompleteDead();
	}

	/// <summary>
	/// DamageDataの計算の追記用
	/// </summary>
	/// <param name="damage">対象のDamageData</param>
	protected override int EvaluateDamageData(DamageData damage)
	{
		int remainHp = base.EvaluateDamageData(damage);
		
		// 一撃死系判定
		if (damage.IsInstantDeath)
		{
			// For instant-death damage, the result is replaced by the current Hp, whatever the
			// base calculation returned.
			remainHp = Hp;
		}
		
		return remainHp;
	}
}
