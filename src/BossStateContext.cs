/*
 * Boss characters get the time-limited character sync rule with nothing added.
 */
using UnityEngine;

public class BossStateContext : CharacterStateContext<Monster>
{
}
