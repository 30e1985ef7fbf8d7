/*
 * Holds one character card's data in the serializable nested Param, reached through the result
 * field, and derives from it the names, flags, sprite names and asset paths that other code loads.
 * The weapon type is not stored: it is computed from one digit of the card ID. That weapon type
 * picks sprite names and model-path suffixes, and together with motionType it feeds the Motion
 * helper that returns animation names. Each GetMotionPath method joins those names with a shared
 * directory and extension into a list of animation assets for one scene. The in-game list also
 * reads the player's charge, rolling and rod settings and the current quest from global
 * singletons, and looks up action skills in ActionSkillTable and AttackTable. The + operator
 * copies detail-screen fields from a DeckUserCardDetailModel.CardDetail into an existing Param.
 */
using System;
using System.Collections.Generic;

/// <summary>
/// Adds only the result field to BaseModel; every value and derived property for the card lives on
/// the nested Param.
/// </summary>
public class CardModel : BaseModel
{
    /// <summary>
    /// Has no initializer, so it is null until something assigns it; every member below is reached
    /// through this field.
    /// </summary>
    public Param result;

    /// <summary>
    /// パラメータ
    /// </summary>
    [Serializable]
    public class Param
    {
        /// <summary>
        /// 今持っているキャラクターのUniqueID
        /// </summary>
        public string ucId = 0.ToString();
        /// <summary>
        /// Typed view over the string field ucId. The getter parses it with UInt64.Parse, so text
        /// that is empty, non-numeric or below zero throws instead of returning a number. The
        /// setter writes the decimal text back. The default "0" lets a freshly built Param be read
        /// without throwing.
        /// </summary>
        public UInt64 UcId
        {
            get
            {
                // Example: ucId "42" gives 42, while "-1" throws OverflowException because the
                // target type is unsigned and cannot hold it.
                return UInt64.Parse(ucId);
            }
            set
            {
                // The default UInt64 format has no group separators or sign, so the text written
                // here parses back to the same value in the getter.
                ucId = value.ToString();
            }
        }
        /// <summary>
        /// キャラクターID
        /// </summary>
        public int cId = 0;
        /// <summary>
        /// 名前
        /// </summary>
        public string name = string.Empty;
        /// <summary>
        /// 二つ名
        /// </summary>
        public string preName = string.Empty;
        /// <summary>
        /// 説明
        /// </summary>
        public string desc = string.Empty;
        /// <summary>
        /// キャラクターモデルID
        /// </summary>
        public int modelId = 0;
        /// <summary>
        /// レアリティ
        /// </summary>
        public int rar = 0;
        /// <summary>
        /// 孤高レベル
        /// </summary>
        public int originRarity = 0;
        /// <summary>
        /// 主人公か
        /// </summary>
        public int isMajorChara = 0;
        /// <summary>
        /// コスト
        /// </summary>
        public int cost = 0;
        /// <summary>
        /// CV名
        /// </summary>
        public string cvName;
        /// <summary>
        /// 英雄フラグ
        /// </summary>
        public int heroFlag = 0;
        /// <summary>
        /// Lv
        /// </summary>
        public int lv = 0;        
        /// <summary>
        /// 追加特技カテゴリー
        /// </summary>
        public int extraSkillCategory = 0;        
        /// <summary>
        /// 連結スロット最大数
        /// </summary>
        public int skillComboNum = 0;
        /// <summary>
        /// 体力
        /// </summary>
        public XorInt hp;
        /// <summary>
        /// 術力
        /// </summary>
        public XorInt sp;
        /// <summary>
        /// 攻撃力
        /// </summary>
        public XorInt atk;
        /// <summary>
        /// 防御力
        /// </summary>
        public XorInt def;
        /// <summary>
        /// 命中力
        /// </summary>
        public XorInt hit;
        /// <summary>
        /// 回避力
        /// </summary>
        public XorInt agi;
        /// <summary>
        /// 連撃最大段階
        /// </summary>
        public XorInt comboLevel;
        /// <summary>
        /// 連撃回数
        /// </summary>
        public XorInt comboNum;
        /// <summary>
        /// モーションタイプ
        /// </summary>
        public XorInt motionType;
        /// <summary>
        /// 上限突破回数
        /// </summary>
        public XorInt exceedCnt;
        /// <summary>
        /// 上限突破回数の上限
        /// </summary>
        public XorInt exceedMaxCnt;
        /// <summary>
        /// HP上昇増減値
        /// </summary>
        public XorInt addHp;
        /// <summary>
        /// SP上昇増減値
        /// </summary>
        public XorInt addSp;
        /// <summary>
        /// AT上昇増減値
        /// </summary>
        public XorInt addAtk;
        /// <summary>
        /// DEF上昇増減値
        /// </summary>
        public XorInt addDef;
        /// <summary>
        /// HIT上昇増減値
        /// </summary>
        public XorInt addHit;
        /// <summary>
        /// AGI上昇増減値
        /// </summary>
        public XorInt addAgi;
        /// <summary>
        /// 炎ブロック率(%)
        /// </summary>
        public XorInt flameBlock;
        /// <summary>
        /// 氷ブロック率(%)
        /// </summary>
        public XorInt slowBlock;
        /// <summary>
        /// 電撃ブロック率(%)
        /// </summary>
        public XorInt shockBlock;
        /// <summary>
        /// 暗撃ブロック率(%)
        /// </summary>
        public XorInt darkBlock;
        /// <summary>
        /// 睡眠ブロック率(%)
        /// </summary>
        public XorInt sleepBlock;
        /// <summary>
        /// 凍結ブロック率(%)
        /// </summary>
        public XorInt freezeBlock;
        /// <summary>
        /// 毒ブロック率(%)
        /// </summary>
        public XorInt poisonBlock;
        /// <summary>
        /// 猛毒ブロック率(%)
        /// </summary>
        public XorInt spPoisonBlock;
        /// <summary>
        /// 禁特技ブロック率(%)
        /// </summary>
        public XorInt skillBanBlock;
        /// <summary>
        /// 変換ブロック率(%)
        /// </summary>
        public XorInt conversionBlock;
        /// <summary>
        /// 混乱ブロック率(%)
        /// </summary>
        public XorInt confusionBlock;
        /// <summary>
        /// 魅了ブロック率(%)
        /// </summary>
        public XorInt chocolateCoveredBlock;
        /// <summary>
        /// 斬属性に対する耐性(%)
        /// </summary>
        public XorInt slashBlock;
        /// <summary>
        /// 打属性に対する耐性(%)
        /// </summary>
        public XorInt beatBlock;
        /// <summary>
        /// 突属性に対する耐性(%)
        /// </summary>
        public XorInt stabBlock;
        /// <summary>
        /// 呪霊属性に対する耐性(%)
        /// </summary>
        public XorInt magicBlock;
        /// <summary>
        /// 炎属性に対する耐性(%)
        /// </summary>
        public XorInt fireBlock;
        /// <summary>
        /// 水属性に対する耐性(%)
        /// </summary>
        public XorInt waterBlock;
        /// <summary>
        /// 雷属性に対する耐性(%)
        /// </summary>
        public XorInt thunderBlock;
        /// <summary>
        /// 闇属性に対する耐性(%)
        /// </summary>
        public XorInt elementDarkBlock;
        /// <summary>
        /// 光属性に対する耐性(%)
        /// </summary>
        public XorInt lightBlock;
        /// <summary>
        /// リーダー特技NUM1
        /// </summary>
        public XorInt lsNum1;
        /// <summary>
        /// リーダー特技NUM2
        /// </summary>
        public XorInt lsNum2;
        /// <summary>
        /// リーダー特技NUM3
        /// </summary>
        public XorInt lsNum3;
        /// <summary>
        /// リーダー特技NUM4
        /// </summary>
        public XorInt lsNum4;
        /// <summary>
        /// リーダー特技を取得したか(0:なし 1:あり)
        /// </summary>
        public int lsLearned = -1;
        /// <summary>
        /// リーダー特技ID(連撃S)
        /// </summary>
        public XorInt lsId = -1;
        /// <summary>
        /// リーダー特技名(連撃S)
        /// </summary>
        public string lsName = string.Empty;
        /// <summary>
        /// リーダー特技説明(連撃S)
        /// </summary>
        public string lsDesc = string.Empty;
        /// <summary>
        /// アクションスキルID1
        /// </summary>
        public XorInt asId1 = -1;
        /// <summary>
        /// アクションスキル名1
        /// </summary>
        public string asName1 = string.Empty;
        /// <summary>
        /// アクションスキル説明1
        /// </summary>
        public string asDesc1 = string.Empty;
        /// <summary>
        /// Further values for action skill slot 1. The + operator copies all five of them from a
        /// CardDetail, together with asId1 and asDesc1, but it leaves asName1 unchanged.
        /// </summary>
        public XorInt asSp1;
        public float asRange1 = 0f;
        public XorInt asCancel1;
        public XorInt asRecast1;
        public XorInt asHitFlg1;
        /// <summary>
        /// アクションスキルID2
        /// </summary>
        public XorInt asId2 = -1;
        /// <summary>
        /// アクションスキル名2
        /// </summary>
        public string asName2 = string.Empty;
        /// <summary>
        /// アクションスキル説明2
        /// </summary>
        public string asDesc2 = string.Empty;
        /// <summary>
        /// Same group for action skill slot 2; the + operator copies these five, asId2 and asDesc2,
        /// but not asName2.
        /// </summary>
        public XorInt asSp2;
        public float asRange2 = 0f;
        public XorInt asCancel2;
        public XorInt asRecast2;
        public XorInt asHitFlg2;
        /// <summary>
        /// The extra-slot fields are never written by the + operator. GetMotionPathInGame reads
        /// asExtId1 and asExtId2 after the two main slots: it adds their skill motions and checks
        /// them for the effect-73 and effect-83 hits.
        /// </summary>
        public XorInt asExtSp1;
        public float asExtRange1 = 0f;
        public XorInt asExtCancel1;
        public XorInt asExtRecast1;
        public XorInt asExtHitFlg1;
        public XorInt asExtSp2;
        public float asExtRange2 = 0f;
        public XorInt asExtCancel2;
        public XorInt asExtRecast2;
        public XorInt asExtHitFlg2;
        /// <summary>
        /// -1 is the unset ID. IsActionSkillData rejects any negative ID, and
        /// AddActionSkillMotionPath returns early for any ID that ActionSkillTable does not
        /// contain, so an unset slot adds no paths.
        /// </summary>
        public XorInt asExtId1 = -1;
        public string asExtName1 = string.Empty;
        public string asExtDesc1 = string.Empty;
        public XorInt asExtId2 = -1;
        public string asExtName2 = string.Empty;
        public string asExtDesc2 = string.Empty;
        /// <summary>
        /// パッシブスキルID1
        /// </summary>
        public XorInt ps1Id = -1;
        /// <summary>
        /// パッシブスキル名1
        /// </summary>
        public string ps1Name;
        /// <summary>
        /// パッシブスキル説明1
        /// </summary>
        public string ps1Desc;
        /// <summary>
        /// 有効率1
        /// </summary>
        public float ps1Power = 0;
        /// <summary>
        /// 種類1
        /// </summary>
        public XorInt ps1Type;
        /// <summary>
        /// NUM11
        /// </summary>
        public XorInt ps1Num1;
        /// <summary>
        /// NUM21
        /// </summary>
        public XorInt ps1Num2;
        /// <summary>
        /// NUM31
        /// </summary>
        public XorInt ps1Num3;
        /// <summary>
        /// NUM41
        /// </summary>
        public XorInt ps1Num4;
        /// <summary>
        /// NUM51
        /// </summary>
        public XorInt ps1Num5 = -1;
        /// <summary>
        /// NUM61
        /// </summary>
        public XorInt ps1Num6 = -1;
        /// <summary>
        /// パッシブスキル種別1
        /// </summary>
        public XorInt ps1DType = 0;
        /// <summary>
        /// パッシブスキルID2
        /// </summary>
        public XorInt ps2Id = -1;
        /// <summary>
        /// パッシブスキル名2
        /// </summary>
        public string ps2Name;
        /// <summary>
        /// パッシブスキル説明2
        /// </summary>
        public string ps2Desc;
        /// <summary>
        /// 有効率2
        /// </summary>
        public float ps2Power = 0;
        /// <summary>
        /// 種類2
        /// </summary>
        public XorInt ps2Type;
        /// <summary>
        /// NUM12
        /// </summary>
        public XorInt ps2Num1;
        /// <summary>
        /// NUM22
        /// </summary>
        public XorInt ps2Num2;
        /// <summary>
        /// NUM32
        /// </summary>
        public XorInt ps2Num3;
        /// <summary>
        /// NUM42
        /// </summary>
        public XorInt ps2Num4;
        /// <summary>
        /// NUM52
        /// </summary>
        public XorInt ps2Num5 = -1;
        /// <summary>
        /// NUM62
        /// </summary>
        public XorInt ps2Num6 = -1;
        /// <summary>
        /// パッシブスキル種別2
        /// </summary>
        public XorInt ps2DType = 0;
        /// <summary>
        /// パッシブスキルID3
        /// </summary>
        public XorInt ps3Id = -1;
        /// <summary>
        /// パッシブスキル名3
        /// </summary>
        public string ps3Name;
        /// <summary>
        /// パッシブスキル説明3
        /// </summary>
        public string ps3Desc;
        /// <summary>
        /// 有効率3
        /// </summary>
        public float ps3Power = 0;
        /// <summary>
        /// 種類3
        /// </summary>
        public XorInt ps3Type;
        /// <summary>
        /// NUM13
        /// </summary>
        public XorInt ps3Num1;
        /// <summary>
        /// NUM23
        /// </summary>
        public XorInt ps3Num2;
        /// <summary>
        /// NUM33
        /// </summary>
        public XorInt ps3Num3;
        /// <summary>
        /// NUM43
        /// </summary>
        public XorInt ps3Num4;
        /// <summary>
        /// NUM53
        /// </summary>
        public XorInt ps3Num5 = -1;
        /// <summary>
        /// NUM63
        /// </summary>
        public XorInt ps3Num6 = -1;
        /// <summary>
        /// パッシブスキル種別3
        /// </summary>
        public XorInt ps3DType = 0;

        /// <summary>
        /// A tribe slot counts for TribeNames and TribeTypes only when its type is above zero; the
        /// name beside it is read only in that case and has no initializer, so it can be null.
        /// </summary>
        public int tribeType1 = 0;
        public string tribeName1;
        public int tribeType2 = 0;
        public string tribeName2;
        public int personalityId = 0;

        /// <summary>
        /// 愛情度
        /// </summary>
        public XorInt love;
        /// <summary>
        /// isLoveMax compares love with loveMax and loveLevel with loveMaxLevel; these XorInt
        /// values are compared directly, without casts.
        /// </summary>
        public XorInt loveMax;
        public XorInt loveLevel;
        public XorInt loveMaxLevel;
        public XorInt lovePrev;
        public XorInt loveNext;
        public XorInt addLove;
        public XorInt awakeFlag;
        /// <summary>
        /// evolveStep of 2 or more marks the soul board as evolved and selects the purple star in
        /// MajorStarName; GetRaritySpriteName switches to the evolved star only when it equals
        /// exactly 2.
        /// </summary>
        public XorInt evolveStep;

        /// <summary>
        /// Builds a new list on every read, with slot 1 before slot 2 and each slot only if its
        /// type is above zero. Example: tribeType1 = 3 and tribeType2 = 0 give a list holding only
        /// tribeName1; both at zero give an empty list.
        /// </summary>
        public List<string> TribeNames
        {
            get
            {
                var retvals = new List<string>();
                if (tribeType1 > 0)
                {
                    retvals.Add(tribeName1);
                }
                if (tribeType2 > 0)
                {
                    retvals.Add(tribeName2);
                }

                return retvals;
            }
        }

        /// <summary>
        /// Backing cache for TribeTypes; null means the list has not been built yet.
        /// </summary>
        private List<int> _TribeTypes;
        /// <summary>
        /// Unlike TribeNames, this list is built once on first read and the same instance is
        /// returned afterwards. Later changes to tribeType1 or tribeType2 do not rebuild it. The
        /// capacity of 2 matches the two tribe slots.
        /// </summary>
        public List<int> TribeTypes
        {
            get
            {
                if (_TribeTypes == null)
                {
                    _TribeTypes = new List<int>(2);
                    if (tribeType1 > 0)
                    {
                        _TribeTypes.Add(tribeType1);
                    }
                    if (tribeType2 > 0)
                    {
                        _TribeTypes.Add(tribeType2);
                    }
                }
                return _TribeTypes;
            }
        }

        /// <summary>
        /// Compares the argument with both raw slot values by equality; it does not apply the
        /// above-zero filter that TribeNames and TribeTypes use.
        /// </summary>
        public bool IsTribe(int tribeType)
        {
            return tribeType1 == tribeType || tribeType2 == tribeType;
        }

        /// <summary>
        /// ムービング有効か
        /// </summary>
        /// <returns></returns>
        public bool isMajor2()
        {
            // True only for two fixed card IDs, the same pair IsStoryEvolvUnit tests. isLoveMax
            // treats these cards as being at maximum affection no matter what their love values
            // are.
            return (cardId == 10100000 || cardId == 20600000);
        }

        /// <summary>
        /// メインか
        /// </summary>
        /// <returns></returns>
        public bool isMajorCharacter()
        {
            // Only the exact value 1 counts. Any other value, including 0 and negatives, is false.
            // A true result makes rarity report 1 and gives MajorStarName a star icon.
            return (isMajorChara == 1);
        }

        /// <summary>
        /// ソウルボードを進化済みか(紫星ありならtrue)
        /// </summary>
        public bool IsSoulBoardEvolved { get { return this.evolveStep >= 2; } }

	    /// <summary>
	    /// Returns an empty string for cards that are not major characters. For major characters
	    /// evolveStep decides the icon: 2 or more gives the purple star, and anything lower gives
	    /// the color star.
	    /// </summary>
	    public string MajorStarName
	    {
		    get {
			    if (isMajorCharacter ()) {
					if (this.evolveStep >= 2) {
						return "icn_purplestar";
					}
					return "icn_colorstar";
			    }
			    else {
				    return string.Empty;
			    }
		    }
	    }
        /// <summary>
        /// 愛情度が上限か
        /// </summary>
        /// <returns></returns>
        public bool isLoveMax()
        {
            // && binds tighter than ||, so this reads (loveLevel >= loveMaxLevel && love >=
            // loveMax) || isMajor2(). Example: level 5 of max 5 with love 80 of max 100 is false,
            // unless the card is one of the two isMajor2 IDs.
            return (loveLevel >= loveMaxLevel && love >= loveMax || isMajor2());
        }

        /// <summary>
        /// 二つ名付きの名前
        /// </summary>
        public string FullName
        {
            get
            {
                // nickName returns preName. A space goes between the two parts only when preName
                // is non-empty. Example: preName "A" and name "B" give "A B". An empty or null
                // preName gives just name, because string.Format writes a null argument as
                // nothing.
                return string.Format("{0}{1}{2}", nickName, !string.IsNullOrEmpty(nickName) ? " " : string.Empty, name);
            }
        }

        /// <summary>
        /// Alias for cId. The weapon type, the image paths and the two fixed-ID checks all read the
        /// card ID through one of these two names, so setting either name changes all of them.
        /// </summary>
        public int cardId
        {
            get
            {
                return cId;
            }
            set
            {
                cId = value;
            }
        }

        /// <summary>
        /// Alias for lv with no extra logic.
        /// </summary>
        public int level
        {
            get
            {
                return lv;
            }
            set
            {
                lv = value;
            }
        }

        /// <summary>
        /// Major characters report 1 whatever rar holds. That puts them in the lowest band of
        /// GetFrameSpriteName and on star 01 in GetRaritySpriteName unless evolveStep is 2. The
        /// setter writes rar directly, so a value read back after setting can differ for a major
        /// character.
        /// </summary>
        public int rarity
        {
            get
            {
                if (isMajorCharacter ())
                {
                    return 1;
                }                
                return rar;
            }
            set
            {
                rar = value;
            }
        }

        #region
        /// <summary>
        /// nextCardId 0 is the no-target value; any other number, including a negative one, counts
        /// as having an evolution.
        /// </summary>
        public bool HasEvolv 
        { 
            get 
            { 
                return nextCardId != 0;
            }
        }

        /// <summary>
        /// True only when a next card exists and the card is not one of the two fixed IDs listed in
        /// IsStoryEvolvUnit.
        /// </summary>
        public bool IsEnableShowEvolvPotential
        {
            get
            {
                return HasEvolv && !IsStoryEvolvUnit;
            }
        }

        public bool IsStoryEvolvUnit
        {
            get
            {
               // Uses the same ID pair as isMajor2, but the two checks are written separately, so
               // changing one list does not change the other.
               return cardId == 10100000 ||
                    cardId == 20600000;
            }
        }
            
        #endregion

        #region リーダー特技
        /// <summary>
        /// Read-only pass-through to lsName; the + operator is the only code here that writes
        /// lsName and lsDesc.
        /// </summary>
        public string LeaderSkillName
        {
            get
            {
                return lsName;
            }
        }
        public string LeaderSkillDescription
        {
            get
            {
                return lsDesc;
            }
        }
        #endregion
        
        #region 台詞イベント
        /// <summary>
        /// 台詞イベント名(キャラ解放時に開放された物)
        /// </summary>
        public string talkEventName0 = null;
        /// <summary>
        /// Each talk event name has a matching status int. talkEvents casts that int to
        /// TalkEventStatus by declaration order, so 0 is Lock, 1 is Open and 2 is EventEnd.
        /// </summary>
        public int talkEventName0Status = 0;
        /// <summary>
        /// 台詞イベント名(上限突破した時に開放される物)
        /// </summary>
        public string talkEventName1 = null;
        public int talkEventName1Status = 0;
        /// <summary>
        /// 台詞イベント名(愛情度が上昇にした時に開放される物)
        /// </summary>
        public string talkEventName2 = null;
        public int talkEventName2Status = 0;
        /// <summary>
        /// 台詞イベント名(転職した時に開放される物)
        /// </summary>
        public string talkEventName3 = null;
        public int talkEventName3Status = 0;
        /// <summary>
        /// Slots 4 to 7 follow the same name and status pairing; talkEvents reads all eight slots
        /// in ascending order.
        /// </summary>
        public string talkEventName4 = null;
        public int talkEventName4Status = 0;
        public string talkEventName5 = null;
        public int talkEventName5Status = 0;
        public string talkEventName6 = null;
        public int talkEventName6Status = 0;
        public string talkEventName7 = null;
        public int talkEventName7Status = 0;
        #endregion
        
        /// <summary>
        /// Read-only view of preName; with no setter, the prefix can only be changed through
        /// preName itself.
        /// </summary>
        public string nickName
        {
            get
            {
                return preName;
            }

        }

        public int eventStep = 0;

        public int excludeFlag = 0;

        #region レアリティ
        public int powerRarity
        {
            get
            {
                // Clamps originRarity into the range 1 to 4. For example, 0 or a negative value
                // gives 1, and 6 gives 4. Unlike rarity, this ignores isMajorChara.
                return UnityEngine.Mathf.Clamp(this.originRarity, 1, 4);
            }
        }
        #endregion

        /// <summary>
        /// 0 means no linked card for both fields; HasEvolv and HasPrevCardId test against exactly
        /// 0.
        /// </summary>
        public int nextCardId = 0;
        public int prevCardId = 0;
        public bool HasPrevCardId { get { return prevCardId != 0; } }

        /// <summary>
        /// 台詞イベント達成情報
        /// </summary>
        public List<TalkEvent> talkEvents
        {
            get
            {
                // Builds a new list on each read, in slot order 0 to 7. It skips a slot whose name
                // is null or empty and keeps a slot with a status of 0. Example: names only in
                // slots 0 and 2 give two entries, and the second one comes from slot 2.
                var list = new List<TalkEvent>();
                if (!string.IsNullOrEmpty(talkEventName0))
                {
                    list.Add(new TalkEvent(talkEventName0, talkEventName0Status));
                }
                if (!string.IsNullOrEmpty(talkEventName1))
                {
                    list.Add(new TalkEvent(talkEventName1, talkEventName1Status));
                }
                if (!string.IsNullOrEmpty(talkEventName2))
                {
                    list.Add(new TalkEvent(talkEventName2, talkEventName2Status));
                }
                if (!string.IsNullOrEmpty(talkEventName3))
                {
                    list.Add(new TalkEvent(talkEventName3, talkEventName3Status));
                }
                if (!string.IsNullOrEmpty(talkEventName4))
                {
                    list.Add(new TalkEvent(talkEventName4, talkEventName4Status));
                }
                if (!string.IsNullOrEmpty(talkEventName5))
                {
                    list.Add(new TalkEvent(talkEventName5, talkEventName5Status));
                }
                if (!string.IsNullOrEmpty(talkEventName6))
                {
                	list.Add(new TalkEvent(talkEventName6, talkEventName6Status));
                }
                if (!string.IsNullOrEmpty(talkEventName7))
                {
                	list.Add(new TalkEvent(talkEventName7, talkEventName7Status));
                }
                
                return list;
            }
        }

        /// <summary>
        /// Serializable name and status pair. The parameterless constructor leaves name null and
        /// status at the enum's zero value, Lock.
        /// </summary>
        [Serializable]
        public class TalkEvent
        {
            public TalkEvent()
            {
            }
            public TalkEvent(string _name, int _status)
            {
                name = _name;
                // Enum casts in C# do not check the range, so a status outside 0 to 2 becomes an
                // unnamed TalkEventStatus value.
                status = (TalkEventStatus)_status;
            }

            public string name;
            public TalkEventStatus status;
        }
        #region 武器タイプ
        /// <summary>
        /// 武器タイプ
        /// </summary>
        public Refer.WeaponType WeaponType
        {
            get
            {
                // Recomputed from cId on every read, so it follows any later change to cardId.
                return cIdToWeaponType(cId);
            }
        }

        /// <summary>
        /// カードIDから武器タイプを取得
        /// </summary>
        /// <param name="cId"></param>
        /// <returns></returns>
        public static Refer.WeaponType cIdToWeaponType(int cId)
        {
            // Keeps the sixth digit from the right: dividing by 100000 drops five digits, and % 10
            // keeps one. Example: 12345678 / 100000 = 123, and 123 % 10 = 3. The result is cast
            // without a check, and a negative cId gives a negative digit.
            return (Refer.WeaponType)(cId / 100000 % 10);
        }
        #endregion
        #region 画像の種類
        /// <summary>
        /// Each member's integer value becomes the last number in the file name GetImagePath
        /// builds: Icon is 0, Bust 1, Full 2, Evol 3, Bust_XiaoXin_LoveListItem 4, Bust3 5, and so
        /// on up to Real at 11. Reordering or inserting members changes existing paths.
        /// </summary>
        public enum ImageKind
        {
            Icon,
            Bust,
            Full,
            Evol,
            Bust_XiaoXin_LoveListItem,
            // The kinds below are looked up in the icon folder (the default of GetImagePath).
            Bust3,
            EvolvedFull,
            CrystalSprite_kan1,
            CrystalSprite_male1,
            AVATOR_FACE,
            GACHA_LIST,
            Real,
        }
        #endregion
        /// <summary>
        /// Values 0, 1 and 2 line up with the raw status ints stored beside each talk event name.
        /// </summary>
        public enum TalkEventStatus
        {
            Lock,
            Open,
            EventEnd,
        }
        #region ギルマスキャラのモーションのパス
        /// <summary>
        /// Passed to the Motion name lookups and to the extension helpers below. For RiderLance,
        /// InGame, Area, Town and Gacha select the "_rider" suffix. Inn, TeamEdit, Equip,
        /// SoulBoard, Evolu and Portal select "_walker" in GetAnimationTypeExtension. None gets no
        /// suffix in any of them.
        /// </summary>
        public enum JobStyleScene
        {
            None,
            Area,
            Inn,
            TeamEdit,
            Equip,
            SoulBoard,
            Gacha,                         
            Town,                           
            Evolu,
            Portal,
            InGame,
        }

        #region フィールド用パス
        /// <summary>
        /// Every motion path is directoryPath plus a name plus a suffix. Most use extention. Split
        /// motions write their own ending, such as "_s.anim", "_l.anim", "_e.anim", "_i.anim",
        /// "_r.anim" or "_tap_N.anim".
        /// </summary>
        const string directoryPath = "Character/Animations/Player/";
        const string extention = ".anim";
        


        /// <summary>
        /// Three type motions, 0, 1 and 2, for this card's motionType and weapon type in the Area
        /// scene, in that order. Like every path builder here, it returns a new list on each call.
        /// </summary>
        public List<string> GetMotionPathArea()
        {
            List<string> retVal = new List<string>();
            // The casts turn the XorInt and the enum into plain ints for Motion. The local
            // motionType hides the field of the same name, and every builder below repeats this
            // pattern.
            int motionType = (int)this.motionType;
            int weaponType = (int)this.WeaponType;

            retVal.Add(directoryPath + Motion.GetAnimationNameByType(0, motionType, weaponType, JobStyleScene.Area) + extention);
            retVal.Add(directoryPath + Motion.GetAnimationNameByType(1, motionType, weaponType, JobStyleScene.Area) + extention);
            retVal.Add(directoryPath + Motion.GetAnimationNameByType(2, motionType, weaponType, JobStyleScene.Area) + extention);

            return retVal;
        }
        #endregion

        #region イン拠点用パス
        /// <summary>
        /// Seven paths in a fixed order: type motions 0 to 2, the walk motion at type ID 10, then
        /// common motions 0 to 2. The walk motion passes 0 as the motion type instead of this
        /// card's value.
        /// </summary>
        public List<string> GetMotionPathInn()
        {
            List<string> retVal = new List<string>();
            int motionType = (int)this.motionType;
            int weaponType = (int)this.WeaponType;

            retVal.Add(directoryPath + Motion.GetAnimationNameByType(0, motionType, weaponType, JobStyleScene.Inn) + extention);
            retVal.Add(directoryPath + Motion.GetAnimationNameByType(1, motionType, weaponType, JobStyleScene.Inn) + extention);
            retVal.Add(directoryPath + Motion.GetAnimationNameByType(2, motionType, weaponType, JobStyleScene.Inn) + extention);

            //歩行用アクション
            retVal.Add(directoryPath + Motion.GetAnimationNameByType(10, 0, weaponType, JobStyleScene.Inn) + extention);

            //共通アクション
            retVal.Add(directoryPath + Motion.GetAnimationNameByCommon(0, motionType, weaponType, JobStyleScene.Inn) + extention);
            retVal.Add(directoryPath + Motion.GetAnimationNameByCommon(1, motionType, weaponType, JobStyleScene.Inn) + extention);
            retVal.Add(directoryPath + Motion.GetAnimationNameByCommon(2, motionType, weaponType, JobStyleScene.Inn) + extention);
            return retVal;
        }
        #endregion

        #region コーヒーバー（Top画面）用パス
        /// <summary>
        /// Starts with type motion 0 in scene None. If CharacterManager reports cId as a XiaoXin
        /// player, three more motions follow: IDs 1060 and 1061 with motion and weapon type 0, and
        /// ID 1 with motion type 1. The last entry is always the coffee bar prefab path, not an
        /// .anim file.
        /// </summary>
        public List<string> GetMotionPathCoffeeBar()
        {
            List<string> retVal = new List<string>();
            int motionType = (int)this.motionType;
            int weaponType = (int)this.WeaponType;

            retVal.Add(directoryPath + Motion.GetAnimationNameByType(0, motionType, weaponType, JobStyleScene.None) + extention);
            //追加モーション
            if(Singleton<CharacterManager>.I.IsXiaoXinPlayer(cId))
            {
                retVal.Add(directoryPath + Motion.GetAnimationNameByType(1060, 0, 0, JobStyleScene.None) + extention);
                retVal.Add(directoryPath + Motion.GetAnimationNameByType(1061, 0, 0, JobStyleScene.None) + extention);
                retVal.Add(directoryPath + Motion.GetAnimationNameByType(1, 1, 0, JobStyleScene.None) + extention);
            }
            //コーヒーバー
            retVal.Add("OutGame/CoffeeBar/animation.prefab");
            
            return retVal;
        }
        #endregion

        #region 調整所用パス
        /// <summary>
        /// One entry: type motion 0 for this card in the Equip scene.
        /// </summary>
        public List<string> GetMotionPathEquip()
        {
            List<string> retVal = new List<string>();
            int motionType = (int)this.motionType;
            int weaponType = (int)this.WeaponType;

            retVal.Add(directoryPath + Motion.GetAnimationNameByType(0, motionType, weaponType, JobStyleScene.Equip) + extention);

            return retVal;
        }
        #endregion

        #region チーム編成・詳細シーン用パス
        /// <summary>
        /// チーム編成・詳細シーン用パス
        /// </summary>
        /// <returns></returns>
        public List<string> GetMotionPathsTeamEdit()
        {
            // Same three type motion IDs as GetMotionPathArea, but looked up with the TeamEdit
            // scene.
            List<string> retVal = new List<string>();
            int motionType = (int)this.motionType;
            int weaponType = (int)this.WeaponType;

            retVal.Add(directoryPath + Motion.GetAnimationNameByType(0, motionType, weaponType, JobStyleScene.TeamEdit) + extention);
            retVal.Add(directoryPath + Motion.GetAnimationNameByType(1, motionType, weaponType, JobStyleScene.TeamEdit) + extention);
            retVal.Add(directoryPath + Motion.GetAnimationNameByType(2, motionType, weaponType, JobStyleScene.TeamEdit) + extention);

            return retVal;
        }
        #endregion

        #region 街用パス
        /// <summary>
        /// 街用パス
        /// </summary>
        /// <returns></returns>
        public List<string> GetMotionPathsForTown()
        {
            List<string> retVal = new List<string>();
            int motionType = (int)this.motionType;
            int weaponType = (int)this.WeaponType;

            //TownPlayer参照するスクリプトがあるので共通アクションの4,5,6番は絶対に変更しないでください。
            retVal.Add(directoryPath + Motion.GetAnimationNameByCommon(4, motionType, weaponType, JobStyleScene.Town) + extention);
            retVal.Add(directoryPath + Motion.GetAnimationNameByCommon(5, motionType, weaponType, JobStyleScene.Town) + extention);
            retVal.Add(directoryPath + Motion.GetAnimationNameByCommon(6, motionType, weaponType, JobStyleScene.Town) + extention);

            return retVal;
        }
        #endregion

        #region 進化用パス
        /// <summary>
        /// 進化主人公用パス
        /// </summary>
        /// <returns></returns>
        public List<string> GetMotionPathsForEvolutionPlayer()
        {
            // Four paths from one common name, ID 3 in the Evolu scene. The "_s_hero" and
            // "_l_hero" variants come first, then the plain "_s" and "_l" pair that
            // GetMotionPathsForEvolution returns on its own. The name is looked up four times with
            // identical arguments.
            List<string> retVal = new List<string>();
            int motionType = (int)this.motionType;
            int weaponType = (int)this.WeaponType;

            retVal.Add(directoryPath + Motion.GetAnimationNameByCommon(3, motionType, weaponType, JobStyleScene.Evolu) + "_s_hero.anim");
            retVal.Add(directoryPath + Motion.GetAnimationNameByCommon(3, motionType, weaponType, JobStyleScene.Evolu) + "_l_hero.anim");
            retVal.Add(directoryPath + Motion.GetAnimationNameByCommon(3, motionType, weaponType, JobStyleScene.Evolu) + "_s.anim");
            retVal.Add(directoryPath + Motion.GetAnimationNameByCommon(3, motionType, weaponType, JobStyleScene.Evolu) + "_l.anim");

            return retVal;
        }

        /// <summary>
        /// 進化それ以外
        /// </summary>
        /// <returns></returns>
        public List<string> GetMotionPathsForEvolution()
        {
            List<string> retVal = new List<string>();
            int motionType = (int)this.motionType;
            int weaponType = (int)this.WeaponType;

            retVal.Add(directoryPath + Motion.GetAnimationNameByCommon(3, motionType, weaponType, JobStyleScene.Evolu) + "_s.anim");
            retVal.Add(directoryPath + Motion.GetAnimationNameByCommon(3, motionType, weaponType, JobStyleScene.Evolu) + "_l.anim");

            return retVal;
        }

        /// <summary>
        /// Returns a new list with the same two paths as GetMotionPathsForSecondEvolution; unlike
        /// the first evolution, no hero variants are added here.
        /// </summary>
        public List<string> GetMotionPathsForSecondEvolutionPlayer()
        {
            var list = new List<string>();
            list.AddRange(GetMotionPathsForSecondEvolution());
            return list;
        }

        /// <summary>
        /// Wraps the two bare names below with the shared directory and ".anim", start first and
        /// loop second.
        /// </summary>
        public List<string> GetMotionPathsForSecondEvolution()
        {
            List<string> retVal = new List<string>();
            retVal.Add(directoryPath + this.MotionNameSecondEvolutionStart + extention);
            retVal.Add(directoryPath + this.MotionNameSecondEvolutionLoop + extention);

            return retVal;
        }

        /// <summary>
        /// Bare clip name: common motion 8 in the Evolu scene plus "_s", with no directory or
        /// extension. MotionNameSecondEvolutionLoop gives the "_l" counterpart.
        /// </summary>
        public string MotionNameSecondEvolutionStart
        {
            get
            {
                int motionType = (int)this.motionType;
                int weaponType = (int)this.WeaponType;

                return Motion.GetAnimationNameByCommon(8, motionType, weaponType, JobStyleScene.Evolu) + "_s";
            }
        }
        public string MotionNameSecondEvolutionLoop
        {
            get
            {
                int motionType = (int)this.motionType;
                int weaponType = (int)this.WeaponType;

                return Motion.GetAnimationNameByCommon(8, motionType, weaponType, JobStyleScene.Evolu) + "_l";
            }
        }
        #endregion

        #region ソウルボード用パス
        /// <summary>
        /// ソウルボード用パス
        /// </summary>
        /// <returns></returns>
        public List<string> GetMotionPathsSoulBoard()
        {
            // One entry: type motion 0 for this card in the SoulBoard scene.
            List<string> retVal = new List<string>();
            int motionType = (int)this.motionType;
            int weaponType = (int)this.WeaponType;

            retVal.Add(directoryPath + Motion.GetAnimationNameByType(0, motionType, weaponType, JobStyleScene.SoulBoard) + extention);

            return retVal;
        }
        #endregion

        #region ガチャ用パス
        /// <summary>
        /// ガチャプレビュー用パス
        /// </summary>
        /// <returns></returns>
        public List<string> GetMotionPathsGachaPreview()
        {
            // Common motions 9 and 10 pass 0 as the motion type, so only the weapon type varies
            // them. The third entry is this card's type motion 0 in the Gacha scene.
            List<string> retVal = new List<string>();
            int motionType = (int)this.motionType;
            int weaponType = (int)this.WeaponType;

            //シーン共通のアクション
            retVal.Add(directoryPath + Motion.GetAnimationNameByCommon(9, 0, weaponType, JobStyleScene.Gacha) + extention);                               
            retVal.Add(directoryPath + Motion.GetAnimationNameByCommon(10, 0, weaponType, JobStyleScene.Gacha) + extention);
            retVal.Add(directoryPath + Motion.GetAnimationNameByType(0, motionType, weaponType, JobStyleScene.Gacha) + extention);

            return retVal;
        }
        /// <summary>
        /// ガチャ演出用パス
        /// </summary>
        /// <returns></returns>
        public List<string> GetMotionPathsCharaGacha(bool isMulti)
        {
            // Common 6 comes first, then the common 7 "_s"/"_l" pair and the type 3 pair for this
            // card's motionType. isMulti appends the common 12 pair at the end. Example: isMulti
            // false gives 5 paths, and true gives 7.
            List<string> retVal = new List<string>();
            int motionType = (int)this.motionType;
            int weaponType = (int)this.WeaponType;

            retVal.Add(directoryPath + Motion.GetAnimationNameByCommon(6, 0, weaponType, JobStyleScene.Gacha) + extention);
            //	キャラガチャ演出共通モーションパス
            retVal.Add(directoryPath + Motion.GetAnimationNameByCommon(7, 0, weaponType, JobStyleScene.Gacha) + "_s.anim");
            retVal.Add(directoryPath + Motion.GetAnimationNameByCommon(7, 0, weaponType, JobStyleScene.Gacha) + "_l.anim");
            retVal.Add(directoryPath + Motion.GetAnimationNameByType(3, motionType, weaponType, JobStyleScene.Gacha) + "_s.anim");
            retVal.Add(directoryPath + Motion.GetAnimationNameByType(3, motionType, weaponType, JobStyleScene.Gacha) + "_l.anim");
            //	キャラガチャ演出共通モーションパス
            if (isMulti)
            {
                retVal.Add(directoryPath + Motion.GetAnimationNameByCommon(12, 0, weaponType, JobStyleScene.Gacha) + "_s.anim");
                retVal.Add(directoryPath + Motion.GetAnimationNameByCommon(12, 0, weaponType, JobStyleScene.Gacha) + "_l.anim");
            }
                
            return retVal;
        }
        /// <summary>
        /// ガチャ→結果用パス
        /// </summary>
        /// <returns></returns>
        public List<string> GetMotionPathsGachaResult()
        {
            // One entry, identical to the last path of GetMotionPathsGachaPreview.
            List<string> retVal = new List<string>();
            int motionType = (int)this.motionType;
            int weaponType = (int)this.WeaponType;

            retVal.Add(directoryPath + Motion.GetAnimationNameByType(0, motionType, weaponType, JobStyleScene.Gacha) + extention);

            return retVal;
        }

        /// <summary>
        /// ミニゲーム座り
        /// </summary>
        /// <returns></returns>
        public string GetMotionPathEventSitting()
        {
            // Common motion 7 with this card's motionType in scene None. The Gacha builders use
            // the same common ID 7 but pass motion type 0 and the Gacha scene.
            int motionType = (int)this.motionType;
            int weaponType = (int)this.WeaponType;

            return directoryPath + Motion.GetAnimationNameByCommon(7, motionType, weaponType, JobStyleScene.None) + extention;
        }

        /// <summary>
        /// 鉱脈探索用
        /// </summary>
        /// <returns></returns>
        public string GetMotionPathExplore(int rankType)
        {
            int motionType = (int)this.motionType;
            int weaponType = (int)this.WeaponType;
            // rankType is used unchanged as the type motion ID, so whatever number the caller
            // passes selects the clip.
            int motionId = rankType;
            return directoryPath + Motion.GetAnimationNameByType(motionId, motionType, weaponType, JobStyleScene.None) + extention;
        }

        /// <summary>
        /// 鉱脈探索から出発するモーションのパス
        /// </summary>
        public string GetMotionPathExploreDepature(int slotIndex)
        {
            // Motion IDs count up from 14 by slot: slot 0 gives common motion 14, and slot 2 gives
            // 16. Motion type and weapon type are both passed as 0, so no field of this card
            // affects the result.
            int motionId = 14 + slotIndex;
            return directoryPath + Motion.GetAnimationNameByCommon(motionId, 0, 0, JobStyleScene.None) + extention;
        }
        #endregion

        #region インゲーム用アニメーションパス
        /// <summary>
        /// インゲーム用アニメーションパス
        /// </summary>
        /// <returns></returns>
        public List<string> GetMotionPathInGame()
        {
            // Builds the full in-game list in this order: common motions, type motions, the
            // post-combo motion, gimmicks, the normal attack chain, charge, just and dash attacks,
            // action and adventure skills, transform attacks, emotions, and changed normal
            // attacks. Several blocks read global player, quest and stage state at call time, so
            // the same card can produce different lists. The list is not deduplicated.
            List<string> retVal = new List<string>();
            int motionType = (int)this.motionType;
            int weaponType = (int)this.WeaponType;

            #region 共通アクション
            //待機
            retVal.Add(directoryPath + Motion.GetAnimationNameByCommon(0, 0, weaponType, JobStyleScene.InGame) + extention);
            //歩行
            retVal.Add(directoryPath + Motion.GetAnimationNameByCommon(1, 0, weaponType, JobStyleScene.InGame) + extention);
            //走行
            retVal.Add(directoryPath + Motion.GetAnimationNameByCommon(2, 0, weaponType, JobStyleScene.InGame) + extention);
            retVal.Add(directoryPath + Motion.GetAnimationNameByCommon(3, 0, weaponType, JobStyleScene.InGame) + extention);
            //勝利してすぐ戻るパターン。
            retVal.Add(directoryPath + Motion.GetAnimationNameByCommon(9, 0, weaponType, JobStyleScene.InGame) + extention);
            //勝利してループするパターン
            retVal.Add(directoryPath + Motion.GetAnimationNameByCommon(10, 0, weaponType, JobStyleScene.InGame) + extention);

            //ダウン
            retVal.Add(directoryPath + Motion.GetAnimationNameByCommon(6, motionType, weaponType, JobStyleScene.InGame) + extention);
            #endregion
            #region タイプアクション
            //待機アクション
            retVal.Add(directoryPath + Motion.GetAnimationNameByType(0, motionType, weaponType, JobStyleScene.InGame) + extention);
            //歩行
            retVal.Add(directoryPath + Motion.GetAnimationNameByType(1, motionType, weaponType, JobStyleScene.InGame) + extention);
            //走行
            retVal.Add(directoryPath + Motion.GetAnimationNameByType(2, motionType, weaponType, JobStyleScene.InGame) + extention);

            // These three type motions pass 0 as the motion type, unlike the block above. Type
            // motion 1 is split into "_s" and "_l" files, the same suffixes that
            // MotionNameSecondEvolutionStart and MotionNameSecondEvolutionLoop use.
            retVal.Add(directoryPath + Motion.GetAnimationNameByType(0, 0, weaponType, JobStyleScene.InGame) + extention);
            retVal.Add(directoryPath + Motion.GetAnimationNameByType(1, 0, weaponType, JobStyleScene.InGame) + "_s.anim");
            retVal.Add(directoryPath + Motion.GetAnimationNameByType(1, 0, weaponType, JobStyleScene.InGame) + "_l.anim");

            // True only when the player's rod flag is set and this card's weapon is Rod. Type
            // motion 6 then replaces the whole passive-skill search below.
            bool isRodSpecialAction = Singleton<GlobalDataManager>.I.m_Player.info.isRodSpecialAction && weaponType == (int)Refer.WeaponType.Rod;
            if (isRodSpecialAction)
            {
                retVal.Add(directoryPath + Motion.GetAnimationNameByType(6, 0, weaponType, JobStyleScene.InGame) + extention);
            }
            else
            {
                int selfAttackerTypeId = 72;//自己補助タイプのID(攻撃モーション連結終了フレーム用モーション経由)
                // A passive's type is its ID divided by 100000, using integer division. Example:
                // ps1Id 7200015 gives 72 and matches; the unset -1 gives 0 and never matches.
                // Slots are checked in the order 1, 2, 3, and only the first match whose Num2 is
                // above zero adds a motion, using that Num2 as the motion ID.
                int ps1Id_AttackerTypeId = (int)this.ps1Id / 100000;
                int ps2Id_AttackerTypeId = (int)this.ps2Id / 100000;
                int ps3Id_AttackerTypeId = (int)this.ps3Id / 100000;
                if (ps1Id_AttackerTypeId == selfAttackerTypeId && ps1Num2 > 0)
                {
                    retVal.Add(directoryPath + Motion.GetAnimationNameByType(ps1Num2, 0, weaponType, JobStyleScene.InGame) + extention);
                }
                else if (ps2Id_AttackerTypeId == selfAttackerTypeId && ps2Num2 > 0)
                {
                    retVal.Add(directoryPath + Motion.GetAnimationNameByType(ps2Num2, 0, weaponType, JobStyleScene.InGame) + extention);
                }
                else if (ps3Id_AttackerTypeId == selfAttackerTypeId && ps3Num2 > 0)
                {
                    retVal.Add(directoryPath + Motion.GetAnimationNameByType(ps3Num2, 0, weaponType, JobStyleScene.InGame) + extention);
                }
                else
                {
                    //攻撃モーション連結終了時のデフォルト
                    retVal.Add(directoryPath + Motion.GetAnimationNameByType(5, 0, weaponType, JobStyleScene.InGame) + extention);
                }
            }

            // Type motions 201 and 220 are added for every card, whatever its skills.
            retVal.Add(directoryPath + Motion.GetAnimationNameByType(201, 0, weaponType, JobStyleScene.InGame) + extention);
            retVal.Add(directoryPath + Motion.GetAnimationNameByType(220, 0, weaponType, JobStyleScene.InGame) + extention);
            #endregion
            #region ギミック
            // Each gimmick block is added when no valid InGameManager exists, or when the manager
            // reports that gimmick. Without a valid manager, all three blocks are loaded.
            if (!Singleton<InGameManager>.IsValid() || Singleton<InGameManager>.I.existCannonWarp)
            {
                //	ワープ
                retVal.Add(directoryPath + Motion.GetAnimationNameByCommon(13, 0, weaponType, JobStyleScene.InGame) + "_s.anim");
                retVal.Add(directoryPath + Motion.GetAnimationNameByCommon(13, 0, weaponType, JobStyleScene.InGame) + "_l.anim");
                retVal.Add(directoryPath + Motion.GetAnimationNameByCommon(13, 0, weaponType, JobStyleScene.InGame) + "_e.anim");
            }

            // The hot springs pair reuses common ID 9 but passes this card's motionType, unlike
            // the other gimmicks, and writes "_i" and "_r" files.
            if (!Singleton<InGameManager>.IsValid() || Singleton<InGameManager>.I.existHotSprings)
            {
                //温泉用
                retVal.Add(directoryPath + Motion.GetAnimationNameByCommon(9, motionType, weaponType, JobStyleScene.InGame) + "_i.anim");
                retVal.Add(directoryPath + Motion.GetAnimationNameByCommon(9, motionType, weaponType, JobStyleScene.InGame) + "_r.anim");
            }

            if (!Singleton<InGameManager>.IsValid() || Singleton<InGameManager>.I.existCarrying)
            {
                //	荷物（持ち上げ）
                retVal.Add(directoryPath + Motion.GetAnimationNameByCommon(22, 0, weaponType, JobStyleScene.InGame) + extention);
                //	荷物（待機時）
                retVal.Add(directoryPath + Motion.GetAnimationNameByCommon(23, 0, weaponType, JobStyleScene.InGame) + extention);
                //	荷物（投げる）
                retVal.Add(directoryPath + Motion.GetAnimationNameByCommon(24, 0, weaponType, JobStyleScene.InGame) + extention);
            }
            #endregion
            #region 通常攻撃
            // Normal attack motions are numbered from attackBase: 100 normally, or 130 for a Rod
            // card with the player's rod flag set. There is one motion per combo hit. Example:
            // comboNum 4 gives IDs 100 to 103, or 130 to 133. A comboNum of 0 or below adds none.
            int attackBase = 100;
            if (this.WeaponType == Refer.WeaponType.Rod && Singleton<GlobalDataManager>.I.m_Player.info.isRodSpecialAction)
            {
                attackBase = 130;
            }
            for (int i = 0; i < comboNum; i++)
            {
                retVal.Add(directoryPath + Motion.GetAnimationNameByType(attackBase + i, 0, weaponType, JobStyleScene.InGame) + extention);
            }
            #endregion
            #region タメ攻撃＆ダッシュ攻撃ID

            // chargeIndex is the weapon type minus 1 and indexes the per-weapon lists in the
            // player info. chargeOffset counts the IDs from 190 that are already used, so each
            // later kind takes the next free ID.
            int chargeIndex = (int)this.WeaponType - 1;
            int chargeOffset = 0;
            if (Singleton<GlobalDataManager>.I.m_Player.info.chargeTime.Count > chargeIndex)
            {
                // The 180 and 181 motions and the per-level charge motions are added only when
                // this weapon has at least one charge time entry.
                if (Singleton<GlobalDataManager>.I.m_Player.info.chargeTime[chargeIndex].ct.Count > 0)
                {
                    //溜めジャストの点滅アニメのモーション名が溜め攻撃とrollingで一緒なのでこのまま処理を残しています
                    retVal.Add(directoryPath + Motion.GetAnimationNameByType(180, 0, weaponType, JobStyleScene.InGame) + extention);
                    retVal.Add(directoryPath + Motion.GetAnimationNameByType(181, 0, weaponType, JobStyleScene.InGame) + extention);

                    #region タメ攻撃ID
                    chargeOffset = Singleton<GlobalDataManager>.I.m_Player.info.chargeTime[chargeIndex].ct.Count;
                    // One motion per charge level, with ID 190 + i. Weapon type 2 writes a split
                    // "_s"/"_e" pair instead of a single file. Example: three charge levels give
                    // 190, 191 and 192, and leave chargeOffset at 3.
                    for (int i = 0; i < Singleton<GlobalDataManager>.I.m_Player.info.chargeTime[chargeIndex].ct.Count; i++)
                    {
                        if (weaponType == 2)
                        {
                            retVal.Add(directoryPath + Motion.GetAnimationNameByType(190 + i, 0, weaponType, JobStyleScene.InGame) + "_s.anim");
                            retVal.Add(directoryPath + Motion.GetAnimationNameByType(190 + i, 0, weaponType, JobStyleScene.InGame) + "_e.anim");
                        }
                        else
                        {
                            retVal.Add(directoryPath + Motion.GetAnimationNameByType(190 + i, 0, weaponType, JobStyleScene.InGame) + extention);
                        }
                    }
                    #endregion
                }
                #region タメベストID
                // The best-charge motion takes the next free ID. It sits inside the outer Count
                // check, so it is considered whenever the chargeTime list covers this weapon. With
                // no charge levels it gets 190.
                if (Singleton<GlobalDataManager>.I.m_Player.info.chargeBestTime.Count > chargeIndex && Singleton<GlobalDataManager>.I.m_Player.info.chargeBestTime[chargeIndex].ct > 0)
                {
                    retVal.Add(directoryPath + Motion.GetAnimationNameByType(190 + chargeOffset, 0, weaponType, JobStyleScene.InGame) + extention);
                    chargeOffset++;
                }
                #endregion
            }

            #region タメジャストID
            // The just-touch and dash motions keep counting from chargeOffset. Example: three
            // charge levels, with best charge, just touch and dash all enabled, give 190 to 192,
            // then 193, 194 and 195.
            if (Singleton<GlobalDataManager>.I.m_Player.info.justTouchLimit[chargeIndex] > 0)
            {
                retVal.Add(directoryPath + Motion.GetAnimationNameByType(190 + chargeOffset, 0, weaponType, JobStyleScene.InGame) + extention);
                chargeOffset++;
            }
            #endregion
            #region ダッシュID
            if (Singleton<GlobalDataManager>.I.m_Player.info.rollingAttack.Count > chargeIndex &&
                  Singleton<GlobalDataManager>.I.m_Player.info.rollingAttack[chargeIndex].rt > 0)
            {
                retVal.Add(directoryPath + Motion.GetAnimationNameByType(190 + chargeOffset, 0, weaponType, JobStyleScene.InGame) + extention);
                chargeOffset++;
            }
            #endregion
            #endregion
            #region アクションスキル
            // Slots are handled in the order 1, 2, Ext1, Ext2, then the current quest's adventure
            // skill. A skill ID that is not in ActionSkillTable adds nothing.
            AddActionSkillMotionPath(asId1, retVal);
            AddActionSkillMotionPath(asId2, retVal);
            AddActionSkillMotionPath(asExtId1, retVal);
            AddActionSkillMotionPath(asExtId2, retVal);
            AddAdventureSkillMotionPath(retVal);
            // If any slot's skill has a hit with effect 73, one more chain of comboNum motions
            // starting at 160 is added. Example: comboNum 3 adds 160, 161 and 162.
            if (IsTransfromSkill(asId1) || IsTransfromSkill(asId2) ||
                IsTransfromSkill(asExtId1) || IsTransfromSkill(asExtId2))
            {
                //変身攻撃
                for (int i = 0; i < comboNum; i++)
                {
                    retVal.Add(directoryPath + Motion.GetAnimationNameByType(160 + i, 0, weaponType, JobStyleScene.InGame) + extention);
                }
            }
            #endregion
            
            #region エモーション
            // Emotion motions are added only for a XiaoXin player, looked up with the InGame
            // scene.
            if(Singleton<CharacterManager>.I.IsXiaoXinPlayer(cId))
            {
                //エモーション
                retVal.AddRange(GetMotionEmotionPaths(JobStyleScene.InGame));
            }
            #endregion
            #region 通常攻撃変更が入っているかどうかをチェック
            // Stays -1 unless a slot's skill has a hit with effect 83. The first such slot, in the
            // order 1, 2, Ext1, Ext2, wins, and that hit's num2 becomes the first motion ID.
            // Example: num2 140 with comboNum 3 adds 140, 141 and 142. A num2 below 0 adds
            // nothing.
            int base_normalId = -1;
            // トランスフォーム通常攻撃
            if (IsChangeNormalAttackSkill(asId1))
            {
                base_normalId = GetChangeNormalAttackSkillBassId(asId1);
            }
            else if (IsChangeNormalAttackSkill(asId2))
            {
                base_normalId = GetChangeNormalAttackSkillBassId(asId2);
            }
            else if (IsChangeNormalAttackSkill(asExtId1))
            {
                base_normalId = GetChangeNormalAttackSkillBassId(asExtId1);
            }
            else if (IsChangeNormalAttackSkill(asExtId2))
            {
                base_normalId = GetChangeNormalAttackSkillBassId(asExtId2);
            }
            if (base_normalId >= 0)
            {
                //変身時通常攻撃
                for (int i = 0; i < comboNum; i++)
                {
                    retVal.Add(directoryPath + Motion.GetAnimationNameByType(base_normalId + i, 0, weaponType, JobStyleScene.InGame) + extention);
                }
            }
            #endregion

            return retVal;
        }

        /// <summary>
        /// アクションスキルのモーションを追加
        /// </summary>
        /// <param name="actionSkillId"></param>
        /// <param name="list"></param>
        private void AddActionSkillMotionPath(int actionSkillId, List<string> list)
        {
            // Walks from the skill to its attack IDs, loads each attack's action through
            // CharacterManager, and adds the animation name of every action object. Attacks not in
            // AttackTable, a null action and objects with an empty name are skipped. For a
            // Touchable skill, each name also gets TouchActionLength "_tap_j" files. Example: name
            // x with length 2 adds x.anim, x_tap_0.anim and x_tap_1.anim.
            if (!ActionSkillTable.Datas.ContainsKey(actionSkillId))
            {
                return;
            }

            ActionSkillTable.Data actionSkillData = ActionSkillTable.Datas[actionSkillId];
            foreach (int attackId in actionSkillData.attackIds)
            {
                if (!AttackTable.Datas.ContainsKey(attackId))
                {
                    continue;
                }

                var obj = Singleton<CharacterManager>.I.LoadAction(AttackTable.Datas[attackId].actionId);
                if (obj == null)
                {
                    continue;
                }

                // A direct cast, so a non-null object of another type throws InvalidCastException
                // here instead of being skipped.
                var action = (ActionObjectTable)obj;

                foreach (ActionObject actionObject in action.actionObjects)
                {
                    if (string.IsNullOrEmpty(actionObject.animeName))
                    {
                        continue;
                    }

                    list.Add(directoryPath + actionObject.animeName + extention);

                    if (actionSkillData.Touchable && actionObject != null)
                    {
                        for (int j = 0; j < actionSkillData.TouchActionLength; j++)
                        {
                            var animeName = directoryPath + actionObject.animeName + "_tap_" + j + extention;
                            list.Add(animeName);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// アドベンチャースキル分のモーションを追加
        /// </summary>
        /// <param name="list"></param>
        private void AddAdventureSkillMotionPath(List<string> list)
        {
            // Does nothing unless the current generated quest is an adventure quest. RiderLance
            // cards use adSkillIdRider instead of adSkillId, and that skill goes through
            // AddActionSkillMotionPath. The names that Motion returns for the quest's adType and
            // this weapon are then appended with the shared directory and extension.
            if (!Singleton<GlobalDataManager>.I.m_CurrentGeneratedQuest.IsAdventureQuest)
            {
                return;
            }

            int advSkillId = Singleton<GlobalDataManager>.I.m_CurrentGeneratedQuest.adSkillId;
            if (this.WeaponType == Refer.WeaponType.RiderLance)
            {
                advSkillId = Singleton<GlobalDataManager>.I.m_CurrentGeneratedQuest.adSkillIdRider;
            }
            AddActionSkillMotionPath(advSkillId, list);

            Refer.AdventureSkill adSkill = (Refer.AdventureSkill)Singleton<GlobalDataManager>.I.m_CurrentGeneratedQuest.adType;
            List<string> motions = Motion.GetAdventureSkillAnimationNames(adSkill, this.WeaponType);
            foreach (string motion in motions)
            {
                list.Add(directoryPath + motion + extention);
            }
        }

        /// <summary>
        /// Rejects negative IDs, such as the -1 unset default, a null table and IDs not in the
        /// table. Both effect checks call it first, so that IsTargetStatus can index the table
        /// directly.
        /// </summary>
        private bool IsActionSkillData(int skillId)
        {
            if (skillId < 0)
            {
                return false;
            }
            if (ActionSkillTable.Datas == null)
            {
                return false;
            }
            if (!ActionSkillTable.Datas.ContainsKey(skillId))
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// Returns true at the first attack found in AttackTable that has a hit whose effect equals
        /// effectId, and skips attacks not found there. It indexes ActionSkillTable directly, so
        /// skillId must already have passed IsActionSkillData.
        /// </summary>
        private bool IsTargetStatus(int effectId, int skillId)
        {
            ActionSkillTable.Data actionSkillData = ActionSkillTable.Datas[skillId];
            foreach (int attackId in actionSkillData.attackIds)
            {
                if (!AttackTable.Datas.ContainsKey(attackId))
                {
                    continue;
                }
                AttackTable.Data attackData = AttackTable.Datas[attackId];
                if (attackData.hitDatas.Exists(hit => hit.effect == effectId))
                {
                    return true;
                }
            }

            return false;
        }

        private bool IsTransfromSkill(int skillId)
        {
            if (!IsActionSkillData(skillId))
            {
                return false;
            }
            // Tests for effect 73; GetMotionPathInGame adds the 160-based attack chain when any
            // slot returns true.
            return IsTargetStatus(73, skillId);
        }

        private bool IsChangeNormalAttackSkill(int skillId)
        {
            if (!IsActionSkillData(skillId))
            {
                return false;
            }
            // Tests for effect 83, the same value that GetChangeNormalAttackSkillBassId searches
            // for.
            return IsTargetStatus(83, skillId);
        }

        /// <summary>
        /// Returns num2 of the first effect-83 hit, scanning attacks in order and skipping those
        /// not in AttackTable, or -1 if none is found. Every call in GetMotionPathInGame comes
        /// after IsChangeNormalAttackSkill returned true, so the skill ID is present in the table.
        /// </summary>
        private int GetChangeNormalAttackSkillBassId(int skillId)
        {
            ActionSkillTable.Data actionSkillData = ActionSkillTable.Datas[skillId];
            if (actionSkillData == null)
            {
                return -1;
            }
            int ef = 83;
            foreach (int attackId in actionSkillData.attackIds)
            {
                if (!AttackTable.Datas.ContainsKey(attackId))
                {
                    continue;
                }
                AttackTable.Data attackData = AttackTable.Datas[attackId];
                AttackTable.HitData findData = attackData.hitDatas.Find(hit => hit.effect == ef);
                if (findData != null)
                {
                    return findData.num2;
                }
            }
            return -1;
        }
        #endregion

        #region ポータル用
        /// <summary>
        /// ポータル/街ロビー用モーションパス
        /// </summary>
        /// <returns></returns>
        public List<string> GetMotionPathsPortalLobby()
        {
            // Type motion 0 in the Portal scene followed by the six emotions, seven entries in
            // all. GetMotionPathsJoin returns only the first one.
            List<string> retVal = new List<string>();
            int motionType = (int)this.motionType;
            int weaponType = (int)this.WeaponType;

            retVal.Add(directoryPath + Motion.GetAnimationNameByType(0, motionType, weaponType, JobStyleScene.Portal) + extention);
            //エモーション
            retVal.AddRange(GetMotionEmotionPaths(JobStyleScene.Portal));
            
            return retVal;
        }

        /// <summary>
        /// ポータルルーム参加時用モーションパス
        /// </summary>
        /// <returns></returns>
        public List<string> GetMotionPathsJoin()
        {
            List<string> retVal = new List<string>();
            int motionType = (int)this.motionType;
            int weaponType = (int)this.WeaponType;

            retVal.Add(directoryPath + Motion.GetAnimationNameByType(0, motionType, weaponType, JobStyleScene.Portal) + extention);

            return retVal;
        }
        #endregion

        #region エモーションパス
        /// <summary>
        /// エモーションパス取得
        /// </summary>
        public List<string> GetMotionEmotionPaths(JobStyleScene scene)
        {
            // Six common motions, 30 to 35 in ascending order, using this card's motionType and
            // the scene the caller passes.
            List<string> retVal = new List<string>();
            int motionType = (int)this.motionType;
            int weaponType = (int)this.WeaponType;
            retVal.Add(directoryPath + Motion.GetAnimationNameByCommon(30, motionType, weaponType, scene) + extention);
            retVal.Add(directoryPath + Motion.GetAnimationNameByCommon(31, motionType, weaponType, scene) + extention);
            retVal.Add(directoryPath + Motion.GetAnimationNameByCommon(32, motionType, weaponType, scene) + extention);
            retVal.Add(directoryPath + Motion.GetAnimationNameByCommon(33, motionType, weaponType, scene) + extention);
            retVal.Add(directoryPath + Motion.GetAnimationNameByCommon(34, motionType, weaponType, scene) + extention);
            retVal.Add(directoryPath + Motion.GetAnimationNameByCommon(35, motionType, weaponType, scene) + extention);
            return retVal;
        }
        #endregion
        #endregion

        #region 共通スプライトパス
        /// <summary>
        /// フレームスプライトを取得
        /// </summary>
        /// <returns></returns>
        public string GetFrameSpriteName()
        {
            // Bands by the rarity property: 2 or below, including 0 and negatives, gives
            // card_frame_n, 3 and 4 give card_frame_s, and 5 and above give card_frame_g. Major
            // characters report rarity 1, so they get card_frame_n.
            if (rarity <= 2)
            {
                return "card_frame_n";
            }
            else if (rarity <= 4)
            {
                return "card_frame_s";
            }
            else
            {
                return "card_frame_g";
            }
        }

        /// <summary>
        /// 種族背景スプライトを取得
        /// </summary>
        /// <returns></returns>
        public string GetFrameBGSpriteName()
        {
            // Maps each of the eight named weapon types to a suffix. Any other value, including an
            // unnamed one produced by cIdToWeaponType, falls back to the sword sprite. The three
            // switches that follow use the same table with other prefixes.
            switch (this.WeaponType)
            {
                case Refer.WeaponType.Sword:
                    {
                        return "CharaBase_swd";
                    }
                case Refer.WeaponType.Axe:
                    {
                        return "CharaBase_axe";
                    }
                case Refer.WeaponType.Bow:
                    {
                        return "CharaBase_bow";
                    }
                case Refer.WeaponType.Rod:
                    {
                        return "CharaBase_rod";
                    }
                case Refer.WeaponType.Glove:
                    {
                        return "CharaBase_glv";
                    }
                case Refer.WeaponType.Spear:
                    {
                        return "CharaBase_lnc";
                    }
                case Refer.WeaponType.DoubleSword:
                    {
                        return "CharaBase_wswd";
                    }
                case Refer.WeaponType.RiderLance:
                    {
                        return "CharaBase_ride";
                    }
                default:
                    {
                        return "CharaBase_swd";
                    }
            }
        }

        /// <summary>
        /// 攻撃タイプスプライトを取得
        /// </summary>
        /// <returns></returns>
        public string GetWeaponBGSpriteName()
        {
            switch (this.WeaponType)
            {
                case Refer.WeaponType.Sword:
                    {
                        return "card_elm_swd";
                    }
                case Refer.WeaponType.Axe:
                    {
                        return "card_elm_axe";
                    }
                case Refer.WeaponType.Bow:
                    {
                        return "card_elm_bow";
                    }
                case Refer.WeaponType.Rod:
                    {
                        return "card_elm_rod";
                    }
                case Refer.WeaponType.Glove:
                    {
                        return "card_elm_glv";
                    }
                case Refer.WeaponType.Spear:
                    {
                        return "card_elm_lnc";
                    }
                case Refer.WeaponType.DoubleSword:
                    {
                        return "card_elm_wswd";
                    }
                case Refer.WeaponType.RiderLance:
                    {
                        return "card_elm_ride";
                    }
                default:
                    {
                        return "card_elm_swd";
                    }
            }
        }

        /// <summary>
        /// 攻撃タイプスプライトを取得
        /// </summary>
        /// <returns></returns>
        public string GetWeaponIconSpriteName()
        {
            // Passes the computed enum, so overload resolution picks the private switch rather
            // than the int overload.
            return GetWeaponIconSpriteName(this.WeaponType);
        }

        /// <summary>
        /// 攻撃タイプスプライトを取得
        /// </summary>
        /// <returns></returns>
        public static string GetWeaponIconSpriteName(int cardId)
        {
            // Repeats the digit rule of cIdToWeaponType inline. An int argument picks this
            // overload and is treated as a card ID, not as a weapon type value.
            Refer.WeaponType weaponType = (Refer.WeaponType)(cardId / 100000 % 10);
            return GetWeaponIconSpriteName(weaponType);
        }

        private static string GetWeaponIconSpriteName(Refer.WeaponType type)
        {
            switch (type)
            {
                case Refer.WeaponType.Sword:
                    {
                        return "elm_swd";
                    }
                case Refer.WeaponType.Axe:
                    {
                        return "elm_axe";
                    }
                case Refer.WeaponType.Bow:
                    {
                        return "elm_bow";
                    }
                case Refer.WeaponType.Rod:
                    {
                        return "elm_rod";
                    }
                case Refer.WeaponType.Glove:
                    {
                        return "elm_glv";
                    }
                case Refer.WeaponType.Spear:
                    {
                        return "elm_lnc";
                    }
                case Refer.WeaponType.DoubleSword:
                    {
                        return "elm_wswd";
                    }
                case Refer.WeaponType.RiderLance:
                    {
                        return "elm_ride";
                    }
                default:
                    {
                        return "elm_swd";
                    }
            }
        }

        /// <summary>
        /// 攻撃背景スプライトを取得
        /// </summary>
        /// <returns></returns>
        public string GetResultBGSpriteName()
        {
            switch (this.WeaponType)
            {
                case Refer.WeaponType.Sword:
                    {
                        return "bg_swd";
                    }
                case Refer.WeaponType.Axe:
                    {
                        return "bg_axe";
                    }
                case Refer.WeaponType.Bow:
                    {
                        return "bg_bow";
                    }
                case Refer.WeaponType.Rod:
                    {
                        return "bg_rod";
                    }
                case Refer.WeaponType.Glove:
                    {
                        return "bg_glv";
                    }
                case Refer.WeaponType.Spear:
                    {
                        return "bg_lnc";
                    }
                case Refer.WeaponType.DoubleSword:
                    {
                        return "bg_wswd";
                    }
                case Refer.WeaponType.RiderLance:
                    {
                        return "bg_ride";
                    }
                default:
                    {
                        return "bg_swd";
                    }
            }
        }

        /// <summary>
        /// レアリティスプライトを取得
        /// </summary>
        /// <returns></returns>
        public string GetRaritySpriteName()
        {
            // An evolveStep of exactly 2 gives the evolved star whatever the rarity; any other
            // step falls through to the numbered star. {0:00} pads to two digits: rarity 3 gives
            // icn_raritystar_03, and a major character gives icn_raritystar_01.
            switch(this.evolveStep)
            {
                //覚醒強化
                case 2:
                    return string.Format("icn_raritystar_evol");

            }
            return string.Format("icn_raritystar_{0:00}", this.rarity);

        }
        #endregion
        #region 画像の参照用

        /// <summary>
        /// 画像のパスを取得
        /// </summary>
        /// CardImage.load
        public string GetImagePath(ImageKind kind)
        {
            // Uses this card's cardId with the static overload.
            return GetImagePath(kind, cardId);
        }

        /// <summary>
        /// 画像のパスを取得
        /// </summary>
        /// CardImage.load
        public static string GetImagePath(ImageKind kind, int cardId)
        {
            // Bust and Bust_XiaoXin_LoveListItem share 1_bust, Full maps to 2_full and Evol to
            // 3_evol. Every other kind goes to 0_icon; listing default first does not change how
            // the case labels match. The file name ends with the kind's integer value, so kinds
            // sharing a folder still get different files.
            string dir = string.Empty;
            switch (kind)
            {
                default:
                    dir = "0_icon";
                    break;
                case ImageKind.Bust:
				case ImageKind.Bust_XiaoXin_LoveListItem:
                    dir = "1_bust";
                    break;
                case ImageKind.Full:
                    dir = "2_full";
                    break;
                case ImageKind.Evol:
                    dir = "3_evol";
                    break;
            }
            // Example: kind Full with cardId 12345678 gives Card/2_full/card_12345678_2.png.
            string path = string.Format("Card/{0}/card_{1}_{2}.png", dir, cardId, (int)kind);

            return path;
        }

        public string GetIconMaskPath()
        {
            return GetIconMaskPath(cardId);
        }

        public static string GetIconMaskPath(int cardId)
        {
            // Same as the Icon path (kind 0 in 0_icon) with "_m" before ".png".
            string path = string.Format("Card/0_icon/card_{0}_0_m.png", cardId);
            return path;
        }

        /// <summary>
        /// NPCの顔アイコンパスを取得
        /// </summary>
        /// CardImage.loadNPCTalkIcon
        public static string GetNPCTalkIconPath(NPCIndex npc)
        {
            // Uses the enum member's name in lower case; for example, NPCIndex.Baron gives
            // Card/Talk/icn_baron.png. Renaming a member changes the path.
            return string.Format("Card/Talk/icn_{0}.png", npc.ToString().ToLower());
        }

        /// <summary>
        /// NPCの縁アイコンパスを取得
        /// </summary>
        /// CardImage.loadNPCTalkIcon
        public static string GetNPCTalkIconMaskPath(NPCIndex npc)
        {
            return string.Format("Card/Talk/icn_{0}_m.png", npc.ToString().ToLower());
        }
        /// <summary>
        /// NPC武器タイプを取得
        /// </summary>
        /// CardImage.SetNPCTalkIcon
        public static Refer.WeaponType GetNPCTalkIconWeaponType(NPCIndex npc)
        {
            // Baron, Helena and Catra have their own weapon types; Raretta and Shefia fall to the
            // Sword default.
            switch (npc)
            {
                case NPCIndex.Baron:
                    return Refer.WeaponType.Axe;
                case NPCIndex.Helena:
                    return Refer.WeaponType.Bow;
                case NPCIndex.Catra:
                    return Refer.WeaponType.Glove;
                default:
                    return Refer.WeaponType.Sword;
            }
        }

        /// <summary>
        /// 進化先の下地画像を取得
        /// </summary>
        public static string GetEvolFrameImagePath(int rar)
        {
            string backPath = "Card/frame/";

            // Reads the raw rar argument rather than the rarity property: 4 or above gives
            // evol_rare.png, and anything lower gives evol_normal.png.
            if (4 <= rar)
            {
                backPath += "evol_rare.png";
            }
            else
            {
                backPath += "evol_normal.png";
            }
            return backPath;
        }
        #endregion

        #region actionのパス拡張子取得
        public static string GetActionCommonExtension(Refer.WeaponType weaponType, JobStyleScene scene)
        {
            string retVal = string.Empty;
            // Only RiderLance gets a suffix, and only in InGame, Area, Town and Gacha; every other
            // weapon and scene pair returns an empty string. GetAnimationCommonExtension and
            // GetModelTypeExtension apply the same rule.
            if (weaponType == Refer.WeaponType.RiderLance)
            {
                switch(scene)
                {
                    case JobStyleScene.InGame:
                    case JobStyleScene.Area:
                    case JobStyleScene.Town:
                    case JobStyleScene.Gacha:
                        retVal = "_rider";
                        break;
                }
            }
            return retVal;
        }
        public static string GetActionTypeExtension(Refer.WeaponType weaponType, JobStyleScene scene)
        {
            // Returns an empty string for every weapon type and scene.
            return string.Empty;
        }
        public static string GetAnimationCommonExtension(Refer.WeaponType weaponType, JobStyleScene scene)
        {
            string retVal = string.Empty;
            if (weaponType == Refer.WeaponType.RiderLance)
            {
                switch (scene)
                {
                    case JobStyleScene.InGame:
                    case JobStyleScene.Area:
                    case JobStyleScene.Town:
                    case JobStyleScene.Gacha:
                        retVal = "_rider";
                        break;
                }
            }
            return retVal;
        }
        public static string GetAnimationTypeExtension(Refer.WeaponType weaponType, JobStyleScene scene)
        {
            string retVal = string.Empty;
            // Uses the other scene set, Inn, TeamEdit, Equip, SoulBoard, Evolu and Portal, with
            // "_walker". The rider scenes and None get nothing here.
            if (weaponType == Refer.WeaponType.RiderLance)
            {
                switch (scene)
                {
                    case JobStyleScene.Inn:
                    case JobStyleScene.TeamEdit:
                    case JobStyleScene.Equip:
                    case JobStyleScene.SoulBoard:
                    case JobStyleScene.Evolu:
                    case JobStyleScene.Portal:
                        retVal = "_walker";
                        break;
                }
            }
            return retVal;
        }
        public static string GetModelTypeExtension(Refer.WeaponType weaponType, JobStyleScene scene)
        {
            string retVal = string.Empty;
            if (weaponType == Refer.WeaponType.RiderLance)
            {
                switch (scene)
                {
                    case JobStyleScene.InGame:
                    case JobStyleScene.Area:
                    case JobStyleScene.Town:
                    case JobStyleScene.Gacha:
                        retVal = "_rider";
                        break;
                }
            }
            return retVal;
        }

        #endregion

        #region モデルのパス取得
        /// <summary>
        /// モデルへのパス
        /// </summary>
        public string GetModelPath(JobStyleScene scene)
        {
            return GetModelPath(modelId, scene);
        }

        public static string GetModelPath(int modelId, JobStyleScene scene)
        {
            // The weapon type comes from modelId using the same sixth-digit rule as card IDs.
            // {0:d8} zero-pads to eight digits. Example: modelId 1234567 gives
            // Character/Prefabs/Player/ply_01234567.prefab when its digit is not RiderLance or the
            // scene is not a rider scene.
            string ext = GetModelTypeExtension((Refer.WeaponType)((modelId / 100000) % 10), scene);
            return string.Format("Character/Prefabs/Player/ply_{0:d8}{1}.prefab", modelId, ext);
        }

        #endregion

        #region その他

        /// <summary>
        /// The two cards that stand in a deck beside the characters: the familiar and the tarot.
        /// </summary>
        public const int CHARACTER_ID_FAMILIAR = 10400020;
        public const int CHARACTER_ID_TAROT = 10400030;

        /// <summary>
        /// Member names become part of talk icon file names after lower-casing, and
        /// GetNPCTalkIconWeaponType switches on them.
        /// </summary>
        public enum NPCIndex
        {
            Helena,
            Baron,
            Catra,
            Raretta,
            Shefia
        }
        public bool IsValidDetail()
        {
            // Returns false when desc is null or empty. Within this class, only the + operator
            // fills desc, copying it from the CardDetail text.
            if (string.IsNullOrEmpty(desc))
            {
                return false;
            }
            return true;
        }



        /// <summary>
        /// 加入済みか
        /// </summary>
        public bool HasAlreadyJoined
        {
            get
            {
                // Any non-zero haveFlag, negatives included, counts as joined.
                int joined = (haveFlag == 0) ? 0 : 1;
                return 0 != joined;
            }
        }

        /// <summary>
        /// 所持フラグ
        /// </summary>
        public int haveFlag = 0;

        /// <summary>
        /// 移籍状態
        /// </summary>
        public int tradeType = 0;

        public enum TradeState
        {
            Deny,
            Allow,
            Exchanged,
        }

        /// <summary>
        /// The cast does not check the range: 0 is Deny, 1 Allow and 2 Exchanged, and any other
        /// value gives an unnamed TradeState.
        /// </summary>
        public TradeState GetTradeState()
        {
            return (TradeState)tradeType;
        }

        public bool IsInDeckMember;
        public int isInExplore;
        /// <summary>
        /// Any non-zero isInExplore means true, and IsInExploreDeck applies the same rule to
        /// isInExploreDeck.
        /// </summary>
        public bool IsInExplore 
        { 
            get
            {
                int isIn = (isInExplore == 0) ? 0 : 1;
                return 0 != isIn;
            }
        }
        public int isInExploreDeck;
        public bool IsInExploreDeck
        {
            get
            {
                int isIn = (isInExploreDeck == 0) ? 0 : 1;
                return 0 != isIn;
            }
        }

        /// <summary>
        /// リストなどのキャラリストパラメータの操作向け
        /// </summary>
        public static Param operator +(Param p, DeckUserCardDetailModel.CardDetail t)
        {
            // Changes the left operand and returns that same object, so both p + t and p += t
            // modify p, and a null p throws. It assigns the description, voice actor name, leader
            // skill fields, both action skill slots (ID, description and the five values) and
            // retinueSkills. Action skill names, the extra slots, passives and stats keep their
            // values.
            p.desc = t.text;
            p.cvName = t.cvName;

            p.lsId = t.lsId;
            p.lsName = t.lsName;
            p.lsDesc = t.lsDesc;
            p.lsNum1 = t.lsNum1;
            p.lsNum2 = t.lsNum2;
            p.lsNum3 = t.lsNum3;
            p.lsNum4 = t.lsNum4;

            p.asId1 = t.asId1;
            p.asDesc1 = t.asDesc1;
            p.asSp1 = t.asSp1;
            p.asRange1 = t.asRange1;
            p.asCancel1 = t.asCancel1;
            p.asRecast1 = t.asRecast1;
            p.asHitFlg1 = t.asHitFlg1;

            p.asId2 = t.asId2;
            p.asDesc2 = t.asDesc2;
            p.asSp2 = t.asSp2;
            p.asRange2 = t.asRange2;
            p.asCancel2 = t.asCancel2;
            p.asRecast2 = t.asRecast2;
            p.asHitFlg2 = t.asHitFlg2;

            p.retinueSkills = t.retinueSkills;

            return p;
        }
        /// <summary>
        /// Starts as an empty list; the + operator replaces it with the CardDetail's retinueSkills.
        /// </summary>
        public List<RetinueSkillInfo> retinueSkills = new List<RetinueSkillInfo>();
        #endregion
    }
}
