/*
 * Players use the inherited character rule unchanged, with DAMAGE syncs throttled.
 */
using UnityEngine;

public class PlayerStateContext : CharacterStateContext<Player>
{
}
