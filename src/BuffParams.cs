using System.Collections.Generic;
using UnityEngine;

public class CounterBuffParam
{
}

public class KillBuffParam
{
}

public class KillBuffParamUnit
{
}

public class MentalUpsageParam
{
}

public class ParameterUpBuffNumBoost
{
}
