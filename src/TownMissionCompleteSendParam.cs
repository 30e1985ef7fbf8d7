/*
 * Request body for completing town missions: the page to return plus the ids of the missions to
 * complete.
 */
using UnityEngine;
using System.Collections.Generic;
using MiniJSON;
using Network;

/// <summary>
/// タウンミッション完了APIのリクエストパラメータ.
/// </summary>
public class TownMissionCompleteSendParam
{
    public int page;
    public List<string> ids = new List<string>();
}
