/// <summary>
/// Request body naming the opponent, their rank and the battle id.
/// </summary>
public class PvpStartSender
{
    public int fight_user_id;
    public int fight_user_rank;
    public int battle_id;
}
