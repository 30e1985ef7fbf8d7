/*
 * Request body for a retire, built from an in-game result whose destroyEnemyIds are unwrapped to
 * plain ints through their value. qt, gt and guildevent keep their defaults.
 */
using System.Collections.Generic;

public class QuestRetireSendParam {
    public string qt = string.Empty;
    public int gt;

    public List<int> destroyEnemyIds = new List<int>();

    public int guildevent = 0;

    public QuestRetireSendParam(InGameManager.Result result)
    {
        destroyEnemyIds = new List<int>(result.destroyEnemyIds.ConvertAll<int>(val => val.value));
    }
}
