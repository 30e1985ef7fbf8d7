/*
 * Reports whether a friendly player that is not appearing is down, with equals choosing the
 * polarity. Which players are checked depends on the coop mode read from CoopManager.
 */
using UnityEngine;
using System;

namespace AISystem
{
    [Serializable]
    [Category("Character")]
    public class IsPossiblePuppetPlayer : BaseCondition
    {
        public bool equals = false;

        public override bool Validate()
        {
            // Proceeds when either manager is valid; false comes back only when both are missing.
            if (Singleton<CharacterManager>.IsValid() == false && Singleton<InGameManager>.IsValid() == false)
            {
                return false;
            }

            bool is_dead = false;
            if (Singleton<CoopManager>.IsValid() && Singleton<CoopManager>.I.IsCoop)
            {
                // Two-player coop checks only the controlled slot and the buddy slot. Either one
                // being dead, not appearing and not an enemy sets is_dead.
                if (Singleton<CoopManager>.I.IsCoop2p)
                {
                    Player controolable = Singleton<InGameManager>.I.players[Singleton<InGameManager>.I.CurrentCharacterSlotNo];
                    Player ai = Singleton<InGameManager>.I.players[Singleton<CoopManager>.I.buddyPlayerSlotNo];
                    if (null != controolable && null != ai)
                    {
                        if (controolable.IsDead() && controolable.IsAppearing == false && controolable.IsEnemy() == false)
                        {
                            is_dead = true;
                        }
                        else if (ai.IsDead() && ai.IsAppearing == false && ai.IsEnemy() == false)
                        {
                            is_dead = true;
                        }
                    }
                }
                else if (Singleton<CoopManager>.I.IsCoop4)
                {
                    // Four-player coop counts living friendly players, and any friendly player
                    // that is not alive sets is_dead.
                    int controolable_player_num = 0;
                    foreach (var player in Singleton<InGameManager>.I.players)
                    {
                        if (null == player)
                        {
                            continue;
                        }
                        if (player.IsEnemy())
                        {
                            continue;
                        }
                        if (player.IsAppearing)
                        {
                            continue;
                        }
                        if (player.IsAlive())
                        {
                            controolable_player_num++;
                        }
                        else
                        {
                            is_dead = true;
                        }
                    }
                    // With no friendly player alive, is_dead is cleared. All four down counts as
                    // none down, while one dead among three alive gives true.
                    if (0 == controolable_player_num)
                    {
                        is_dead = false;
                    }
                }
            }
            else
            {
                // Outside coop, only the helper from CharacterManager is checked.
                Player helper = Singleton<CharacterManager>.I.helper as Player;
                if (null != helper && helper.IsDead() && helper.IsAppearing == false && helper.IsEnemy() == false)
                {
                    is_dead = true;
                }
            }

            // A coop mode that is neither two- nor four-player leaves is_dead false.
            return (is_dead == equals);
        }
    }
}
