/*
 * Record of one retinue skill: id, name, description, weapon type, four numbered groups of
 * property, value type, initial value and four params, and the inipower and finpower floats.
 */
using System;

[Serializable]
public class RetinueSkillInfo
{
    public int id;
    public string name = string.Empty;
    public string description = string.Empty;
    public int weaponType;
    /// <summary>
    /// The fields ending in 1 to 4 form four parallel groups, each with the same seven members.
    /// </summary>
    public int prop1;
    public int valueType1;
    public int iniValue1;
    public int parama1;
    public int paramb1;
    public int paramc1;
    public int paramd1;
    public int prop2;
    public int valueType2;
    public int iniValue2;
    public int parama2;
    public int paramb2;
    public int paramc2;
    public int paramd2;
    public int prop3;
    public int valueType3;
    public int iniValue3;
    public int parama3;
    public int paramb3;
    public int paramc3;
    public int paramd3;
    public int prop4;
    public int valueType4;
    public int iniValue4;
    public int parama4;
    public int paramb4;
    public int paramc4;
    public int paramd4;
    public float inipower;
    public float finpower;
}
