using UnityEngine;

/// <summary>A chasing shot of a player: the bullet turns toward the player's target while it flies.</summary>
public class PlayerChaseBulletListener : MonoBehaviour
{
	Player player;
	BulletController bullet;
	const float TurnSpeed = 5.0f;

	public void Setup(Player player, BulletController bulletController)
	{
		this.player = player;
		bullet = bulletController;
	}

	void Update()
	{
		if (bullet == null || player == null)
		{
			Destroy(this);
			return;
		}
		if (player.TargetObject == null || !bullet.IsMoving)
		{
			return;
		}
		Vector3 toTarget = player.TargetObject.GetCenterPosition() - bullet.transform.position;
		if (toTarget.sqrMagnitude > 0.0001f)
		{
			bullet.transform.rotation = Quaternion.Slerp(bullet.transform.rotation, Quaternion.LookRotation(toTarget), TurnSpeed * Time.deltaTime);
		}
	}
}
