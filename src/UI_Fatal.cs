/*
 * Shows the fatal-error screen: Open closes open menus and common UI, replaces the current world,
 * area, location, quest, generated-quest and PvP selections with fresh empty values, and stops
 * notifications. It reports completion at once while a coroutine waits one second before opening
 * an OK dialog, and confirming that dialog soft-resets the game.
 */
using UnityEngine;
using System;
using System.Collections;


public class UI_Fatal : UIController
{
    public override void Open(Action<bool> onComplete)
    {
        // Systemタブの中を洗浄
        if (Singleton<OutGameManager>.I.Menu != null) 
        {
            Singleton<OutGameManager>.I.Menu.CloseAll();
        }

        Singleton<UIManager>.I.CommonUI.CloseAll();


        Singleton<GlobalDataManager>.I.m_CurrentWorld = new WorldModel.Param();
        Singleton<GlobalDataManager>.I.m_CurrentArea = new AreaModel.Param();
        Singleton<GlobalDataManager>.I.m_CurrentLocation = new LocationModel.Param();
        Singleton<GlobalDataManager>.I.m_CurrentQuest = new QuestModel.Param();
        Singleton<GlobalDataManager>.I.m_CurrentGeneratedQuest = new QuestGenerateModel.Param();
        Singleton<GlobalDataManager>.I.m_CurrentPvpStart = new PvpStartModel.Param();

        // ダウンロード中を考慮して停止
        if (Singleton<NotificationManager>.IsValid())
        {
            Singleton<NotificationManager>.I.Cleanup();
        }

        // 呼び出し時の後にする為ストック表示をずらす
        StartCoroutine(ShowDialog(1.0f));

        // The callback runs before the dialog appears, because the coroutine has only been started
        // at this point.
        if (onComplete != null)
        {
            onComplete(true);
        }
    }

    
    private IEnumerator ShowDialog(float delaySec)
    {
        yield return new WaitForSeconds(delaySec);

        // 即座に演出が出来る様にする
        Singleton<UIManager>.I.CommonUI.FrontalCollider = false;

        Singleton<UIManager>.I.CommonUI.OpenDialog(Dialog.Type.OK,
                                                   Singleton<MessageManager>.I.GetMessage(Message.Common_msg.SYS_FATAL_ERROR),
                                                   (sel) =>
                                                   {
                                                       // Whatever the selection, closing the dialog leads
                                                       // to SoftReset.
                                                       Singleton<GlobalDataManager>.I.SoftReset();
                                                   },
                                                   false);
    }
}
