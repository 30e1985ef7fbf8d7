/*
 * Response model whose only data is a projectile weapon list, initially empty.
 */
using System.Collections.Generic;

public class ProjectileWeaponListModel : BaseModel
{
	public List<GlobalDataManager.ProjectileWeapon> pw = new List<GlobalDataManager.ProjectileWeapon>();
}
