using System.Collections.Generic;
using UnityEngine;

public partial class UI_IMBoard
{
    /// <summary>
    /// Shows a channel's messages in the list, oldest at the top: the channel keeps at most limit
    /// messages (the oldest go), each message gets its row (the sender's own kind or the other's, from
    /// the message's prefab path), rows of messages that went are removed, and the list scrolls to the
    /// newest.
    /// </summary>
    void UpdateView(ref List<IMMessageBase> messages, ref List<UI_IMMessage> items, int limit)
    {
        if (messages.Count > limit)
        {
            messages.RemoveRange(0, messages.Count - limit);
        }

        List<UI_IMMessage> rows = new List<UI_IMMessage>();
        foreach (IMMessageBase message in messages)
        {
            UI_IMMessage row = items.Find(item => item.message.Equals(message));
            if (row == null)
            {
                GameObject obj = Instantiate(Resources.Load(message.getPrefabPath())) as GameObject;
                obj.transform.parent = m_MessageList.transform;
                obj.transform.localScale = Vector3.one;
                row = obj.GetComponent<UI_IMMessage>();
                row.Open(message, false);
            }
            rows.Add(row);
        }
        foreach (UI_IMMessage item in items)
        {
            if (!rows.Contains(item))
            {
                item.gameObject.SetActive(false);
                Destroy(item.gameObject);
            }
        }
        items = rows;

        float y = 0;
        foreach (UI_IMMessage row in items)
        {
            row.gameObject.SetActive(true);
            row.transform.localPosition = new Vector3(0, y, 0);
            y -= row.getHeight();
        }

        SetDisplayLatestMessage(m_MessageList.gameObject);
    }
}
