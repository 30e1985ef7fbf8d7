using System.Collections.Generic;

public class QuestCompleteSendParam {
    public string qt = string.Empty;
    public int gt;

    public List<int> destroyEnemyIds = new List<int>();

    public int guildevent = 0;

    public QuestCompleteSendParam(InGameManager.Result result)
    {
        // Each destroyed enemy is sent as its plain value, in a new list.
        destroyEnemyIds = new List<int>(result.destroyEnemyIds.ConvertAll<int>(val => val.value));
    }
}
