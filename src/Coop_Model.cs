using System.Collections.Generic;
using UnityEngine;

public class Coop_Model_ACK : Coop_Model_Base
{
}

public class Coop_Model_ActionSkillMove : Coop_Model_Base
{
}

public class Coop_Model_Base
{
}

public class Coop_Model_Charge : Coop_Model_Base
{
}

public class Coop_Model_Collide : Coop_Model_Base
{
}

public class Coop_Model_Damage : Coop_Model_Base
{
}

public class Coop_Model_FailQuest : Coop_Model_Base
{
}

public class Coop_Model_Hate : Coop_Model_Base
{
}

public class Coop_Model_Heal : Coop_Model_Base
{
}

public class Coop_Model_Position : Coop_Model_Base
{
}

public class Coop_Model_PumpkinBomCrush : Coop_Model_Base
{
}

public class Coop_Model_RemoveCarrying : Coop_Model_Base
{
}

public class Coop_Model_ShadowCloneCrush : Coop_Model_Base
{
}

public class Coop_Model_ShadowCloneFunnelCrush : Coop_Model_Base
{
}

public class Coop_Model_ShadowCloneRoundCrush : Coop_Model_Base
{
}

public class Coop_Model_ShadowCloneStandCrush : Coop_Model_Base
{
}

public class Coop_Model_Shield : Coop_Model_Base
{
}

public class Coop_Model_SkillTouch : Coop_Model_Base
{
}

public class Coop_Model_Sp : Coop_Model_Base
{
}

public class Coop_Model_SpDamage : Coop_Model_Base
{
}

public class Coop_Model_SpDistribute : Coop_Model_Base
{
}

public class Coop_Model_SpHeal : Coop_Model_Base
{
}

public class Coop_Model_Status : Coop_Model_Base
{
}

public class Coop_Model_StatusEnd : Coop_Model_Base
{
}

public class Coop_Model_Target : Coop_Model_Base
{
}
