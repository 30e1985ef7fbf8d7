/*
 * Declares the request and response shapes for three fragment synthesis calls: card, weapon and
 * rune. Each model pairs a fixed endpoint with a result object filled from the reply, plus a
 * SendParam naming what to combine. Card and weapon requests carry a single fragment id; the rune
 * request carries a stone id and a string of fragments. Every reply includes updated items, user
 * status and fragment info.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

/// <summary>
/// 素材合成(カード)API
/// </summary>
public class CardSynthesisResultModel : BaseModel
{
    // 通信URL
    public const string URL = "ajax/fragment/cardcombine";
   
    //素材合成 Res.
    [System.Serializable]
    public class Param
	{
		/// <summary>
		/// Stays null unless the reply contains a unit.
		/// </summary>
		public UnitModel.Param unit     = null;
		public List<CardModel.Param> user_card = new List<CardModel.Param>();
        public List<ItemModel.Param> item = new List<ItemModel.Param>();
		
	    public List<RetinueModel.Param> retinues = new List<RetinueModel.Param>();
        public UserStatusModel.Param user_status = new UserStatusModel.Param();   // ユーザのステータス

        public PresentReceiveModel.Param.FragmentInfo fragment_info = new PresentReceiveModel.Param.FragmentInfo(); //素材シリアル
    }

    // 最終出力格納先
    public Param result = new Param();

    //素材合成(リクエスト) Req.
    public class SendParam
    {
        /// <summary>
        /// Id of the single fragment to combine.
        /// </summary>
        public int fragment;
    }
}


/// <summary>
/// 素材合成(武器)API
/// </summary>
public class WeaponSynthesisResultModel : BaseModel
{
    // 通信URL
    public const string URL = "ajax/fragment/weaponcombine";

    //素材合成 Res.
    [System.Serializable]
    public class Param
    {
        /// <summary>
        /// Stays false when the reply omits it.
        /// </summary>
        public bool present_flag = false;
		public WeaponModel.Param weapon = new WeaponModel.Param ();
        public List<ItemModel.Param> item = new List<ItemModel.Param>();
        public UserStatusModel.Param user_status = new UserStatusModel.Param();   // ユーザのステータス

        public PresentReceiveModel.Param.FragmentInfo fragment_info = new PresentReceiveModel.Param.FragmentInfo(); //素材シリアル
    }

    // 最終出力格納先
    public Param result = new Param();

    //素材合成(リクエスト) Req.
    public class SendParam
    {
        public int fragment;
    }
}


/// <summary>
/// 素材合成(レインボー)API
/// </summary>
public class RuneSynthesisResultModel : BaseModel
{
    // 通信URL
    public const string URL = "ajax/fragment/rainbowrunecombine";

    //素材合成 Res.
    [System.Serializable]
    public class Param
    {
        public List<ItemModel.Param> item = new List<ItemModel.Param>();
        public UserStatusModel.Param user_status = new UserStatusModel.Param();   // ユーザのステータス

        public PresentReceiveModel.Param.FragmentInfo fragment_info = new PresentReceiveModel.Param.FragmentInfo(); //素材シリアル
    }

    // 最終出力格納先
    public Param result = new Param();

    //素材合成(リクエスト) Req.
    public class SendParam
    {
        public int rainbow_stone_id;
        /// <summary>
        /// Sent as one string rather than a list; empty by default.
        /// </summary>
        public string fragments = string.Empty;
    }
}
