/*
 * Acts as the scene-wide registry and factory for every Character. It builds player, human-shaped
 * enemy, monster and out-of-game display models from prefabs, attaches components, shaders and
 * animation clips, and records each one in the shared characters list that all the query methods
 * filter with predicates. Three of those queries keep per-frame caches, which Update empties and
 * rebuilds every frame. Enemy models can be built ahead of time into inactive pools keyed by a
 * GameObject instance ID, and the Pop methods take from a pool before falling back to a fresh
 * Instantiate. The Load coroutines gather asset path lists from the same path builders the Pop and
 * Attach methods use and hand them to ResourceManager.LoadAsync in one batch. Init must have
 * created FriendRoot and EnemyRoot before the in-game Pop methods run, because they parent
 * characters under those roots.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Shared state lives on this singleton instance and other classes reach it through
/// Singleton&lt;CharacterManager&gt;.I; only IsCommonAI and GetAIPath are static and need no
/// instance.
/// </summary>
public class CharacterManager : Singleton<CharacterManager>
{
	// モンスターはサイズが希望以下なので少し補正
	private const float monsterBaseScale = 1.25f;

	// モンスターや人のAIの指定の値の閾値
	private const int HumanMonsterCommonAiThreshold = 100;

	/// <summary>
	/// データ定義
	/// </summary>
	#region Instance fields

	#region Mon
	public List<Character> characters;
	/// <summary>
	/// 自分のキャラ
	/// </summary>
	[System.NonSerialized]
	public Character myChara;

	/// <summary>
	/// Helper
	/// </summary>
	[System.NonSerialized]
	public Character helper;	
	
	#endregion

	#region Shader
	/// <summary>
	/// Shader assets assigned in the inspector. metalicShader replaces the default toon shader for
	/// the two monster IDs tested in SetupShaderToChara.
	/// </summary>
	public Shader outlineShader;	
	public Shader stealthShader;
	public Shader metalicShader;
	public Shader stageObjectCutShader;
	#endregion

	// キャッシュ用
	private List<Character> validCharas;
	/// <summary>
	/// enemies and userPlayers, together with validCharas, are per-frame caches. Update empties
	/// them at the start of each frame and the matching Get methods refill them. Callers receive
	/// the cache list itself, so a caller that adds to or removes from a returned list changes what
	/// every other caller sees until the next Update.
	/// </summary>
	private List<Character> enemies;
	private List<Character> userPlayers;

	/// <summary>
	/// 事前生成した敵のプール
	/// </summary>
	private Dictionary<int, Queue<GameObject>> cachedEnemies = new Dictionary<int, Queue<GameObject>>();
	/// <summary>
	/// Pools of prebuilt, inactive enemy objects, keyed by the GameObject instance ID that
	/// PreCreateMonster and PreCreateHumanMonster write back into Enemy.instanceId.
	/// PopMonsterPrefab and PopHumanPrefab dequeue from them, and DestroyAllReserveMonsters
	/// destroys what is left. Monsters and human-shaped enemies use separate dictionaries, so a key
	/// in one never finds an object in the other.
	/// </summary>
	private Dictionary<int, Queue<GameObject>> cachedHumanEnemies = new Dictionary<int, Queue<GameObject>>();
	#endregion

	#region Constructor

	/// <summary>
	/// Initializes a new instance of the <see cref="CharacterManager"/> class.
	/// </summary>
	public CharacterManager()
	{
		// The capacity of 30 only presizes the two caches that are refilled every frame; they
		// still grow past 30 entries if more characters match.
		characters = new List<Character>();

		validCharas = new List<Character>(30);
		enemies = new List<Character>(30);
		userPlayers = new List<Character>();
	}
	#endregion

	#region Instance properties


	/// <summary>
	/// Parent objects created by Init. The in-game Pop methods put allies under FriendRoot and
	/// enemies under EnemyRoot and read these properties without a null check, so they need Init to
	/// have run and not been undone by CleanupAllCharacter or CleanupEnemy.
	/// </summary>
	public GameObject FriendRoot{get; private set;}
	public GameObject EnemyRoot{get; private set;}

	#endregion

	#region Instance methods

	#region CreateCharacter
	/// <summary>
	/// プレイヤーキャラクター生成
	/// </summary>
	/// <param name="modelId"></param>
	/// <param name="popPosition"></param>
	/// <param name="popRotation"></param>
	/// <returns></returns>
	public Player CreatePlayer(int modelId, Vector3 popPosition, Quaternion popRotation, CardModel.Param.JobStyleScene scene)
	{
		// The prefab path is built from the model ID and the scene variant, so one modelId gives
		// different prefabs for in-game, gacha, equip and the other scenes. If no prefab is found,
		// null is returned before anything is instantiated or registered.
		Object prefab = LoadPlayerPrefab(modelId, scene);
		if (prefab == null) {
			return null;	
		}
		GameObject obj = Instantiate(prefab, popPosition, popRotation) as GameObject;

		SetupPlayerCharacterController(obj);

		Player player = obj.AddComponent<Player>();
		// Gives the player empty baseData and questData objects instead of leaving them null; the
		// in-game Pop methods then fill its parameters from the unit model.
		player.baseData = new InGameManager.Data();
		player.baseData.questData = new StageObject.QuestData();

		player.jobStyleScene = scene;

		// The toon shader and outline colour are applied to the model's materials before the
		// player is registered in characters.
		SetupShaderToChara(player);
		characters.Add(player);

		// Hands the player a delegate to this manager's DePopCharacter, so the character can
		// remove itself from characters, and destroy its object if asked, without holding a
		// reference to the manager.
		player.DepopCharacter = DePopCharacter;

		player.TargetRotate = popRotation;

		// スキンメッシュ合成
		SkinnedMeshCombiner CombineMesh = obj.AddComponent<SkinnedMeshCombiner>();
		// Merges the skinned meshes of the model. The loop below then moves every renderer in
		// CombinedRenderers to the Player layer and gives it fixed bounds.
		CombineMesh.Combine();
		int layer = LayerMask.NameToLayer("Player");

		// 生成されたオブジェクトをレイヤー変更
		for (int i = 0; i < CombineMesh.CombinedRenderers.Length; i++) {
			CombineMesh.CombinedRenderers[i].gameObject.layer = layer;
			// Each combined renderer gets a 0.1-unit bounding box centred 0.5 units above its
			// origin, whatever the real size of the merged mesh.
			CombineMesh.CombinedRenderers[i].localBounds = new Bounds(new Vector3(0f, 0.5f, 0f), new Vector3(0.1f, 0.1f, 0.1f));
		}

		return player;
	}

	// プレイヤーのキャラクターコントローラーの設定
	public void SetupPlayerCharacterController (GameObject obj) {

		CharacterController cc = obj.GetComponent<CharacterController>();
		if (cc == null) {
			cc = obj.AddComponent<CharacterController>();
		}
		// Fixed capsule for every humanoid built here: 45 degree slope limit, 0.1 step offset,
		// radius 0.32 and height 3. A CharacterController already on the prefab is reused, but
		// these four values always overwrite its own.
		cc.slopeLimit = 45f;
		cc.stepOffset = 0.1f;
		cc.radius = 0.32f;
		cc.height = 3f;
		// Centres the capsule so its bottom sits just above the pivot: height 3 gives a centre of
		// 3 × 0.5 + 0.0001 = 1.5001 on the y axis, so the base of the capsule lies 0.0001 above
		// the object's origin.
		cc.center = Vector3.up * (cc.height * 0.5f + 0.0001f);
	}

	/// <summary>
	/// プレイヤーシェーダー
	/// </summary>
	/// <param name="target_chara"></param>
	private void SetupShaderToChara(Character target_chara){
		// Starts from the character's own default shader; a Monster whose MonsterId is 13 or 14
		// gets metalicShader instead. Every other character keeps the default.
		Shader setShader = target_chara.GetDefaultShader ();
		Monster m = target_chara as Monster;
		if (m != null) {
			if (m.MonsterId == 13 || m.MonsterId == 14 ) {
				setShader = metalicShader;
			}
		}
		// Goes through the renderers the character reports in ToonRenderers; particle renderers
		// are skipped before their materials are touched.
		foreach (Renderer renderer in target_chara.ToonRenderers) {
			// パーティクルが入っていたら露骨にエラー落ちする
			if (renderer.GetType() == typeof(ParticleSystemRenderer)) {
				continue;
			}

			// sharedMaterials returns the material assets themselves, not per-renderer copies, so
			// the shader and outline colour set here reach every object that shares those
			// materials, not only this character.
			foreach (Material mat in renderer.sharedMaterials) {
				// Materials named Shadow or AreaCircle keep their own shader and colour; every
				// other material is converted.
				if (mat.name == "Shadow") {
					continue;
				}
				if (mat.name == "AreaCircle") {
					continue;
				}
		
				mat.shader = setShader;
				// The same fixed, fully opaque outline colour is written to every converted
				// material.
				mat.SetColor("_OutlineColor", new Color(0.2509804f, 0.13333334f, 0.06666667f, 1f));
			}
		}
	}

	/// <summary>
	/// モンスターコンポーネントを付ける
	/// </summary>
	/// <param name="obj"></param>
	/// <param name="monsterId"></param>
	public Monster AddMonsterComponent(GameObject obj, int monsterId)
	{
		// The monster ID is split into fields by integer division: ID / 10,000,000 gives the size
		// class and (ID / 10) % 1000 gives the type. Example: 20001230 gives size 2 and type
		// 2000123 % 1000 = 123, so the integrated value is 2 × 1000 + 123 = 2123.
		Monster.SizeType size = (Monster.SizeType)(monsterId / 10000000);
		int monsterType = (monsterId / 10) % 1000;
		int integtedType = (int)size *1000 + monsterType;
		// D4 pads the integrated value to four digits, so 2123 becomes "Monster_2123" and a size 0
		// monster of type 123 becomes "Monster_0123".
		string nominal = string.Format("Monster_{0:D4}", integtedType);
		// AddComponent with a string looks up a component class by that name. A monster with its
		// own dedicated class gets it; when no class of that name can be added the result is null
		// and the switch below picks a generic class by size.
		var monster = obj.AddComponent(nominal) as Monster;
		if (null == monster) {
			//名称付きクラスが見つからなかったら、大中小ラベルにあったタイプを付ける
			switch(size) {
			case Monster.SizeType.Large:
				monster = obj.AddComponent("BossMonster") as Monster;
				break;
			case Monster.SizeType.Middle:
				monster = obj.AddComponent("MiddleMonster") as Monster;
				break;
			case Monster.SizeType.Small:
			// Small and any size value that matches neither Large nor Middle both fall back to
			// LowMonster.
			default:
				monster = obj.AddComponent("LowMonster") as Monster;
				break;
			}
		}
		// The callers in this class treat a null result as failure and stop building the monster.
		return monster;
	}

	/// <summary>
	/// モンスターアニメ準備 全部入れちゃって大丈夫だよね
	/// </summary>
	public void SetupMonsterMotion(GameObject obj, int monsterId)
	{
		// Monsters without an entry in monsterMotions get no clips. Each listed motion name is
		// turned into a path with an "anm_" prefix, the same paths LoadAsyncMonsterAnimations
		// requests, loaded synchronously and added to the legacy Animation component under the
		// clip's own name, which is the name it is later played by.
		if (Singleton<GlobalDataManager>.I.monsterMotions.ContainsKey(monsterId)) {
			foreach (string motion in Singleton<GlobalDataManager>.I.monsterMotions[monsterId]) {
				string path = AssetModel.Monster.GetMotionAssetPath(monsterId, "anm_" + motion);
				AnimationClip anime = Singleton<ResourceManager>.I.Load(path) as AnimationClip;
				obj.animation.AddClip(anime, anime.name);
			}
		}
	}

	/// <summary>
	///キャラクター削除
	/// </summary>
	/// <param name="character"></param>
	public void DePopCharacter(Character character, bool isDestroyObject = true)
	{
		// List.Remove returns quietly when the character is not in the list, so a second call for
		// the same character changes nothing in characters.
		characters.Remove(character);

		if (isDestroyObject) {
			// Unity defers Destroy to the end of the frame, so the object still exists for the
			// rest of this frame even though it has already left characters. Passing false leaves
			// the GameObject alive and only unregisters it.
			Destroy(character.gameObject);
		}
	}

	/// <summary>
	/// 敵グループに生存している敵がいるか（NPCは除外）
	/// </summary>
	/// <param name="groupId"></param>
	/// <returns></returns>
	public bool IsAliveEnemyGroup(int groupId)
	{
		// Reads the per-frame enemies cache, which holds team 1 characters. Entries without
		// stageEnemyData are skipped; the method returns true at the first live enemy of the group
		// and false when none is found, including when the cache is empty.
		foreach (Character character in GetEnemies()) {
			if ( character.stageEnemyData == null) {
				continue;
			}

			if (character.stageEnemyData.data.group == groupId &&
				character.IsAlive()){
				return true;
			}
		}
		return false;
	}


	#endregion CreateCharacter

	#region CleanupAllCharacter
	/// <summary>
	/// Destroys any previous EnemyRoot first, so leftover enemies from an earlier quest go with it,
	/// then creates each root that is missing as a child of this manager. FriendRoot survives
	/// repeated Init calls, while EnemyRoot is replaced every time.
	/// </summary>
	public void Init ()
	{
		// 死んでる残りを破棄
		CleanupEnemy();

		if ( FriendRoot == null ) {
			FriendRoot = new GameObject("Friends");
			FriendRoot.transform.parent = transform;
		}
		if ( EnemyRoot == null ) {
			EnemyRoot = new GameObject("Enemys");
			EnemyRoot.transform.parent = transform;
		}
	}
	
	/// <summary>
	/// Empties the registry and destroys both roots with everything parented under them. Characters
	/// parented elsewhere, such as the out-of-game ones that PopOutGameCharacter puts directly
	/// under this manager, are only removed from the list, not destroyed.
	/// </summary>
	public void CleanupAllCharacter ()
	{
		characters.Clear();
		if ( FriendRoot != null ) {
			// Destroy cannot be used outside play mode, so calls made from the editor use
			// DestroyImmediate; in play mode the destruction is deferred to the end of the frame.
			if ( !Application.isPlaying ) {
				DestroyImmediate(FriendRoot);
			}
			else {
				Destroy(FriendRoot);
			}
			FriendRoot = null;
		}
		if ( EnemyRoot != null ) {
			if ( !Application.isPlaying ) {
				DestroyImmediate(EnemyRoot);
			}
			else {
				Destroy(EnemyRoot);
			}
			EnemyRoot = null;
		}
	}

	/// <summary>
	/// Tears down EnemyRoot the same way CleanupAllCharacter does, but leaves the characters list
	/// and FriendRoot as they are.
	/// </summary>
	public void CleanupEnemy()
	{
		if ( EnemyRoot != null ) {
			if ( !Application.isPlaying ) {
				DestroyImmediate(EnemyRoot);
			}
			else {
				Destroy(EnemyRoot);
			}
			EnemyRoot = null;
		}
	}
	
	/// <summary>
	/// Destroys the GameObject of each Character under EnemyRoot but keeps the root itself, so new
	/// enemies can be parented there without another Init.
	/// </summary>
	public void DestroyAllEnemy()
	{
		if ( EnemyRoot != null ) {
			// GetComponentsInChildren skips inactive objects by default, so pooled enemies waiting
			// inactive under EnemyRoot are not collected or destroyed here.
			Character[] characters = EnemyRoot.GetComponentsInChildren<Character>();
			foreach ( Character character in characters ) {
				Destroy(character.gameObject);
			}
		}
	}
	#endregion CleanupAllCharacter
	


	#region GetCharacter
	/// <summary>
	/// 敵リスト取得 -- /// 敵リスト＝ボスが複数自キャラ以外で対峙する場合ごちゃまぜになるので、
	///				　　MonsterNestなど敵が複数いる場所では適正を外れた動作をする可能性あり
	/// </summary>
	/// <returns>The enemies.</returns>
	public List<Character> GetEnemies()
	{
		// A non-empty cache is returned as it is. An empty one is rebuilt on every call, so in a
		// frame with no enemies each call scans characters again.
		if(enemies.Count > 0)
		{
			return enemies;

		}

		// Outside a quest (no InGameManager) the empty cache is returned and never filled.
		if(!Singleton<InGameManager>.IsValid())
		{
			return enemies;
		}

		// Team 1 is the enemy team throughout this class; SetupMonster and SetupHumanMonster
		// assign it. The field is replaced by a new list here rather than filled, so a caller
		// still holding the list from an earlier frame keeps that older list, which Update no
		// longer empties.
		enemies = GetCharas(
			delegate(Character chara){
			return chara != null &&
				chara.TeamID == 1 ;
		});
		return enemies;
	}

	/// <summary>
	/// ボスリスト取得 -- /// ボス＝InGameManagerに登録されているＢｏｓｓステージモンスター
	/// </summary>
	/// <returns>The Boss enemies.</returns>
	public List<Character> GetBossEnemies()
	{
		// Not cached: a fresh list is built on every call.
		var bossChara = new List<Character>();
		if(!Singleton<InGameManager>.IsValid())
		{
			return bossChara;
		}
		// Whether a character is an enemy is judged from myChara's side, so without a local
		// character there are no bosses.
		if (myChara == null){
			return bossChara;
		}

		// A boss must be an enemy of myChara and carry stage enemy data whose IsBoss is true.
		return GetCharas(
			delegate(Character chara){
			return chara != null &&
				myChara.IsMatchedRerationShip(chara, Relationship.Type.Enemy) &&
				chara.stageEnemyData != null &&chara.stageEnemyData.data.IsBoss();
		});
	}

	// 同じグループに属する敵キャラ情報を取得する
	public List<Character> GetEnemiesFromGroup(int groupId = -1) {
		// Walks the live hierarchy under EnemyRoot instead of the characters list, so it needs
		// Init to have run and sees only active objects, because GetComponentsInChildren excludes
		// inactive ones by default.
		List <Character> list = new List<Character>();
		// 生存している敵のみ取得する
		var enemyList = EnemyRoot.transform.GetComponentsInChildren<Character>();
		foreach (Character character in enemyList)
		{
			if ( character.TeamID != 1) {
				continue;
			}
			// グループが一致
			if ( groupId != -1 ) {
				// With a specific group, enemies without stage data cannot match and are skipped;
				// the default of -1 accepts every active team 1 character of any group.
				if ( character.stageEnemyData == null) {
					continue;
				}
				if ( character.stageEnemyData.data.group != groupId) {
					continue;
				}
			}
			
			// Only characters for which IsDeadComplete is true are dropped at this point.
			if (character.IsDeadComplete()) {
				continue;
			}
			list.Add(character);
		}
		return list;
	}

	/// <summary>
	/// すべてのキャラ
	/// </summary>
	/// <returns>The friends.</returns>
	public List<Character> GetCharas()
	{
		// Returns the registry list itself, not a copy; changing the returned list changes this
		// manager's state.
		return characters;
	}

	/// <summary>
	/// デリゲートからキャラ
	/// </summary>
	/// <returns>The friends.</returns>
	public List<Character> GetCharas( System.Func<Character, bool> validater)
	{
		// Base filter for most queries here: a new list of every registered character for which
		// the predicate returns true, in registration order. Entries may be destroyed objects,
		// which is why the predicates in this class test for null first.
		List<Character> list = new List<Character>();
		foreach ( Character chara in characters )
		{
			if ( validater(chara)){
				list.Add(chara);
			}
		}
		return list;
	}
	/// <summary>
	/// Appends into a list the caller owns instead of allocating a new one. The list is not cleared
	/// first, so the caller must empty it beforehand; GetValidCharas relies on Update having done
	/// that.
	/// </summary>
	public void GetCharas( System.Func<Character, bool> validater, ref List<Character> list)
	{
		foreach ( Character chara in characters )
		{
			if ( validater(chara)){
				list.Add(chara);
			}
		}
	}

	/// <summary>
	/// Runs once per frame: it empties the three caches and immediately rebuilds them, so readers
	/// later in the same frame see this frame's state. A character added or killed mid-frame shows
	/// up only after the next Update, unless the cache it belongs to was empty and gets rebuilt on
	/// demand.
	/// </summary>
	void Update ()
	{
		validCharas.Clear();
		enemies.Clear();
		userPlayers.Clear();

		// キャッシュ用リストを更新する
		GetValidCharas();
		// Rebuilt here every frame, but GetEnemies and GetUserPlayers leave their lists empty
		// outside a quest.
		GetEnemies();
		GetUserPlayers();
	}


	/// <summary>
	/// キャラ生存判定
	/// </summary>
	/// <returns>The Valid Chara.</returns>
	public List<Character> GetValidCharas()
	{
		// Refills only when empty, through the ref overload, so the same list object is kept
		// across frames for every caller.
		if (validCharas.Count == 0) {
			// A character counts as valid only while it still exists, is not dead, and its
			// GameObject is active in the hierarchy.
			GetCharas ( chara => {
				// すでに消えてる
				if (chara == null) {
					return false;
				}
				// 死んでる
				if (chara.IsDead()) {
					return false;
				}
				// 描画されていない
				if (chara.gameObject == null) {
					return false;
				}
				// 非アクティブ
				if (!chara.gameObject.activeInHierarchy) {
					return false;
				}
				return true;
			}, ref validCharas);
		}
		return validCharas;
		
	}
	
	/// <summary>
	/// プレイヤーキャラ
	/// </summary>
	/// <returns>The players.</returns>
	public List<Character> GetPlayers()
	{
		// Not cached, and empty outside a quest even when Player objects exist in another scene.
		var players = new List<Character>();

		if(!Singleton<InGameManager>.IsValid())
		{
			return players;
		}
		// Selects by type alone, so human-shaped enemies, which are also built as Player
		// components by SetupHumanMonster, are included along with the user's players.
		return GetCharas(
			delegate(Character chara){
			return chara != null &&
				chara is Player;
		});
	}


	/// <summary>
	/// ユーザーキャラ
	/// </summary>
	/// <returns>The user players.</returns>
	public List<Character> GetUserPlayers()
	{
		// Outside a quest the cache is returned untouched, and Update has already emptied it.
		if(!Singleton<InGameManager>.IsValid())
		{
			return userPlayers;
		}
		// Friends of the user team ID reported by InGameManager, tested through the static
		// relationship check rather than relative to myChara.
		if ( userPlayers.Count == 0 ) {
			userPlayers = GetCharas(
				delegate(Character chara){
					return chara != null &&
					StageObject.IsMatchedRerationShip(chara, Relationship.Type.Friend, InGameManager.GetUserTeamId());
				});
		}
		return userPlayers;
	}

		
		/// <summary>
		/// 生存しているユーザーキャラをゲット
		/// </summary>
		/// <returns>The alive user players.</returns>
		public List<Character> SearchAliveUserPlayers() {
			// Filters the cached user players. Outside coop play a Player in slot 4 is left out,
			// while in coop every slot counts; after that only characters whose IsAlive is true
			// are kept.
			var list = new List<Character>();

			foreach(var player in GetUserPlayers())
			{
				if(!Singleton<CoopManager>.I.IsCoop)
				{
					var p = player as Player;
					if(p != null && p.PlayerSlotNo == 4)
					{
						continue;
					}
				}
				if(!player.IsAlive()){
					continue;
				}
				list.Add(player);
			}
			return list;
		}
		
		/// <summary>
		/// HPが０よりあるキャラをゲット
		/// </summary>
		/// <returns>The hp not zero players.</returns>
		public List<Character> SearchHpNotZeroPlayers() {
			var list = new List<Character>();
		
			foreach(var player in GetUserPlayers())
			{
				if(!Singleton<CoopManager>.I.IsCoop)
				{
					var p = player as Player;
					if(p != null && p.PlayerSlotNo == 4)
					{
						continue;
					}
				}
				// Same slot rule as SearchAliveUserPlayers, but keeps a character by testing Hp
				// above 0 directly instead of calling IsAlive.
				if(player.Hp <= 0){
					continue;
				}
				list.Add(player);
			}
			return list;
		}

	/// <summary>
	/// プレイヤーの味方
	/// </summary>
	/// <returns>The friends.</returns>
	public List<Character> GetFriends(StageObject so = null)
	{
		// The argument may be any StageObject. Anything that is not a Character, null included,
		// falls back to myChara as the point of view for the friend test.
		var friends = new List<Character>();
		// それでもなかったら最終手段プレイヤー
		Character basePlayer = so as Character;
		if (basePlayer == null) {
			basePlayer = myChara;
		}

		// Returns an empty list both outside a quest and when no reference character is available.
		if(!Singleton<InGameManager>.IsValid())
		{
			return friends;
		}

		if (basePlayer == null){
			return friends;
		}

		return GetCharas(
			delegate(Character chara){
			return chara != null &&
				basePlayer.IsMatchedRerationShip(chara, Relationship.Type.Friend);
		});
	}

	/// <summary>
	/// 表示されている味方を取得
	/// </summary>
	/// <returns>The active friends.</returns>
	public List<Character> GetActiveFriends()
	{
		// Friends as seen by myChara, since GetFriends is called without an argument, keeping only
		// those whose GameObject is active in the hierarchy.
		List<Character> friends = new List<Character>();
		foreach(Character friend in GetFriends()){
			if(friend.gameObject.activeInHierarchy){
				friends.Add(friend);
			}
		}
		return friends;
	}

	/// <summary>
	/// 生存している味方を取得
	/// </summary>
	/// <returns>The alive friends.</returns>
	public List<Character> SearchAliveFriends()
	{
		// Applies the same slot 4 exclusion outside coop as the user-player searches, here to
		// myChara's friends, then keeps those that are alive.
		List<Character> aliveFriends = new List<Character>();
		foreach(Character friend in GetFriends()){
			if(!Singleton<CoopManager>.I.IsCoop)
			{
				var p = friend as Player;
				if(p != null && p.PlayerSlotNo == 4)
				{
					continue;
				}
			}
			if(!friend.IsAlive()){
				continue;
			}
			aliveFriends.Add(friend);
		}
		return aliveFriends;
	}

	/// <summary>
	/// プレイヤーの味方のうち有効なものだけ（死んでないやつとか
	/// </summary>
	/// <returns>The valid friends from cache.</returns>
	public List<Character> SearchValidFriends()
	{
		var friends = new List<Character>();
		// Works from the per-frame valid cache, so dead and inactive characters are already gone;
		// the friend test is made from myChara's side and needs myChara to exist.
		if(myChara == null){
			return friends;
		}
		// キャッシュからプレイヤーの味方を取得する
		foreach(Character chara in GetValidCharas()){
			if(chara != null && myChara.IsMatchedRerationShip(chara, Relationship.Type.Friend)){
				friends.Add(chara);
			}
		}
		return friends;
	}



	#endregion

	#region Player_Other
	public void KillAllEnemies()
	{
		// Works through the per-frame enemies cache (team 1). Only enemies with stage enemy data
		// are killed; the rest are left alone.
		List<Character> enemies = GetEnemies();
		foreach ( Character enemy in enemies )
		{
			// 敵キャラでなければスキップ
			if( enemy.stageEnemyData == null ) {
				continue;
			}
			// Hp is forced to 0 before Death is called with -1 and null, so the character is
			// already at zero health when its death logic runs.
			enemy.Hp = 0;
			enemy.Death(-1, null);
		}
	}

	public void DestroyFriends()
	{
		// Friends as seen by myChara; only members that are Player components are killed, so
		// non-player allies such as monsters stay alive.
		List<Character> friendChars = CharacterManager.I.GetFriends();
		foreach (Character chara in friendChars)
		{
			Player player = chara as Player;
			// プレイヤーでなければスキップ
			if( player != null) {
				player.Death(-1, null);
			}
		}
	}

	#endregion Player_Other

	#region LoadAnimation
	/// <summary>
	/// アクション情報を取得
	/// </summary>
	/// <param name="name"></param>
	/// <returns></returns>
	public Object LoadAction(string name)
	{
		// Builds "Action/<name>.asset". Without asset bundles it loads that path through
		// ResourceManager; with bundles it loads the same path from the bundle of the asset model
		// registered under "Action", and the as-cast gives null for anything that is not an
		// ActionObjectTable.
		var folder = "Action";
		string path = folder + "/" + name + ".asset";
		if (!NetworkManager.UseAssetBundle) {
			return Singleton<ResourceManager>.I.Load(path);
		} else {
			AssetModel am = Singleton<ResourceManager>.I.GetAssetModel(folder);
			ActionObjectTable at = am.assetBundle.Load(path) as ActionObjectTable;
			return at;
		}
	}
	#endregion

	#region Coop
	/// <summary>
	/// The room owner runs the boss: it gets a BossStateContext, ORIGINAL coop mode, and emitters
	/// that send position every 3 seconds and hate every 10 seconds. Every other client gets a
	/// NetworkController, a plain state context and MIRROR mode.
	/// </summary>
	private void SetupBossCoopParameters (Monster monster)
	{
		if (Singleton<CoopManager>.I.IsRoomOwner())
		{
			monster.StateContext = new BossStateContext();
			monster.CoopMode = StageObject.CoopModeType.ORIGINAL;
			
			SyncPositionEventEmitter sync = monster.gameObject.AddComponent<SyncPositionEventEmitter>();
			sync.EmissionInterval = 3.0f;
			
			SyncHateEventEmitter syncHate = monster.gameObject.AddComponent<SyncHateEventEmitter>();
			syncHate.EmissionInterval = 10.0f;
		}
		else
		{
			monster.gameObject.AddComponent<NetworkController>();
			monster.StateContext = new StateContext<Monster>();
			monster.CoopMode = StageObject.CoopModeType.MIRROR;
		}
		
		// Runs for both roles after the context is chosen, so every boss starts in the idle state
		// with a state context already in place.
		monster.StateContext.SetState(new CharacterStateIdle(monster), true);
	}
	#endregion


	/// <summary>
	/// ヘルパーキャラか判定
	/// </summary>
	/// <returns>true if helper</returns>
	/// <param name="chara">Chara.</param>
	public bool IsHelper(Character chara)
	{
		// 外出先からも参照されるので
		if(!Singleton<CharacterManager>.IsValid())
		{
			// False while no manager instance is live. Otherwise true only for the exact object
			// stored in helper, and false whenever helper is unset.
			return false;
		}
		if ( (Singleton<CharacterManager>.I.helper != null) && ( Singleton<CharacterManager>.I.helper == chara )) {
			return true;
		}
		return false;
	}

	/// <summary>
	/// 小新キャラか判定
	/// </summary>
	/// <param name="cardId"></param>
	/// <returns></returns>
	public bool IsXiaoXinPlayer(int cardId)
	{
		// Matches a single fixed card ID. The Pop methods use it to set IsXiaoXin and the loaders
		// use it to request extra images.
		return cardId == 10607020;
	}

	#region PvP
	/// <summary>
	/// 対象のチームIDのチームキャラを探す
	/// </summary>
	/// <param name="teamId"></param>
	/// <returns></returns>
	public List<Character> GetPvpTeams(int teamId)
	{
		// Only answers during PvP, when a PvpManager is live; otherwise the list is empty. Keeps
		// every character whose TeamID equals teamId.
		var friends = new List<Character>();
		if ( !Singleton<PvpManager>.IsValid()) {
			return friends;
		}

		friends = GetCharas(
			delegate(Character chara){ return chara != null && (chara.TeamID == teamId); });
		return friends;
	}

	/// <summary>
	/// 反対のチームIDのチームキャラを探す
	/// </summary>
	/// <param name="teamId"></param>
	/// <returns></returns>
	public List<Character> GetPvpEnemyTeams(int teamId)
	{
		// Keeps every character whose TeamID differs from teamId, so with more than two teams all
		// the other teams count as enemies.
		var friends = new List<Character>();
		if ( !Singleton<PvpManager>.IsValid()) {
			return friends;
		}
		
		friends = GetCharas(
			delegate(Character chara){
			return chara != null && chara.TeamID != teamId;});
		return friends;
	}
	#endregion // pvp

	#region Player

	/// <summary>
	/// Resets animation state before clips are attached. An existing Animation component loses
	/// every clip named in the player's animationNames and that list is emptied; a player without
	/// one gets a new Animation component. Clips recorded by an earlier Attach call therefore do
	/// not linger.
	/// </summary>
	private void AddAnimationComponent(Player p)
	{
		Animation anim = p.gameObject.GetComponent<Animation>();
		if (anim != null) {
			foreach(var name in p.animationNames) {
				anim.RemoveClip(name);
			}
			p.animationNames.Clear();
		} else {
			anim = p.gameObject.AddComponent<Animation>();
		}
	}

	// AttachPlayerAnimation playerにClipを張る（プレイヤー）
	public void AttachPlayerAnimation(Player player, int comboNum)
	{
		// The reset runs before the weapon check, so even a player without a weapon loses its
		// earlier clips and then gets none.
		AddAnimationComponent(player);

		if (player.EquipWeapon == null) {
			return;
		}

		// The weapon type as an integer selects the weapon-specific clip names for everything
		// below.
		int wt = (int) player.EquipWeapon.type;

		// The common locomotion clips use motion type 0, while the attack intro, loop and outro
		// below use the player's own motionType.
		player.AddAnimationClip(LoadCharacterAnimation( Motion.GetAnimationNameByCommon(Motion.Common.Stand, 0, wt, player.jobStyleScene) ));            // Stand
		player.AddAnimationClip(LoadCharacterAnimation( Motion.GetAnimationNameByCommon(Motion.Common.Walk, 0, wt, player.jobStyleScene) ));             // Walk
		player.AddAnimationClip(LoadCharacterAnimation( Motion.GetAnimationNameByCommon(Motion.Common.Run, 0, wt, player.jobStyleScene) ));              // Run
		player.AddAnimationClip(LoadCharacterAnimation( Motion.GetAnimationNameByCommon(Motion.Common.Jump, 0, wt, player.jobStyleScene) ));             // Jump
		player.AddAnimationClip(LoadCharacterAnimation( Motion.GetAnimationNameByCommon(Motion.Common.FlaFlyJump, 0, wt, player.jobStyleScene) ));             // FlaFlyJump
		player.AddAnimationClip(LoadCharacterAnimation( Motion.GetAnimationNameByCommon(Motion.Common.WalkJump, 0, wt, player.jobStyleScene) ));             // WalkJump


		player.AddAnimationClip(LoadCharacterAnimation( Motion.GetAnimationNameByType((int)Motion.Attack.Intro, player.motionType, wt, player.jobStyleScene) ));         // Attack Intro
		player.AddAnimationClip(LoadCharacterAnimation( Motion.GetAnimationNameByType((int)Motion.Attack.Loop, player.motionType, wt, player.jobStyleScene) ));          // Attack Loop
		player.AddAnimationClip(LoadCharacterAnimation( Motion.GetAnimationNameByType((int)Motion.Attack.Outro, player.motionType, wt, player.jobStyleScene) ));          // Attack Outro

		player.AddAnimationClip(LoadCharacterAnimation( Motion.GetAnimationNameByType((int)Motion.Damage.Type1, 0, wt, player.jobStyleScene) ));                   // Damage type1
		player.AddAnimationClip(LoadCharacterAnimation( Motion.GetAnimationNameByType((int)Motion.Damage.Type3, 0, wt, player.jobStyleScene) ));                   // Damage type3

		// ローリング
		if (Singleton<GlobalDataManager>.I.m_Player.info.isRodSpecialAction && wt == (int)Refer.WeaponType.Rod) {
			// Exactly one dodge clip is loaded: the rod special action when that option is on and
			// the weapon is a rod, otherwise the player's own rollingActionId when it is non-zero,
			// otherwise the Damage Type0 motion.
			player.AddAnimationClip(LoadCharacterAnimation( Motion.GetAnimationNameByType((int)Motion.RollingActionId, 0, wt, player.jobStyleScene) ));
		}
		else if( player.rollingActionId != 0 ) {
			player.AddAnimationClip(LoadCharacterAnimation( Motion.GetAnimationNameByType(player.rollingActionId, 0, wt, player.jobStyleScene) ));
		}
		else {
			player.AddAnimationClip(LoadCharacterAnimation( Motion.GetAnimationNameByType((int)Motion.Damage.Type0, 0, wt, player.jobStyleScene) ));
		}



		// 旗専用モーション
		int attackActionId = 100; // 攻撃アニメの開始Id
		// Combo clips start at action 100, or at 130 for a rod with the special action. With
		// comboNum 3 the loop loads actions 100, 101 and 102, or 130, 131 and 132.
		if (player.EquipWeapon.type == Refer.WeaponType.Rod && Singleton<GlobalDataManager>.I.m_Player.info.isRodSpecialAction) {
			attackActionId = 130;
		}
		
		// Attack 0 ...
		for (int i = 0; i < comboNum; ++i)
		{
			player.AddAnimationClip(LoadCharacterAnimation( Motion.GetAnimationNameByType(attackActionId + i, 0, wt, player.jobStyleScene) ));
		}
		// チャージアニメーション
		if (player.EquipWeapon != null) {
			// index tracks the next free ChargeAction slot. It stays 0 when the chargeTime list
			// has no entry for this weapon type.
			int index = 0;
			// chargeTime, chargeBestTime, justTouchLimit and rollingAttack are indexed by weapon
			// type minus one, so weapon type 1 reads entry 0.
			int weaponTypeIndex = (int) player.EquipWeapon.type -1;
			if (Singleton<GlobalDataManager>.I.m_Player.info.chargeTime.Count > weaponTypeIndex) {
				if (0 < Singleton<GlobalDataManager>.I.m_Player.info.chargeTime[weaponTypeIndex].ct.Count) {
					player.AddAnimationClip(LoadCharacterAnimation(Motion.GetAnimationNameByType((int)Motion.ChargingAction.ChargeAction_Start, 0, wt, player.jobStyleScene)));
					player.AddAnimationClip(LoadCharacterAnimation(Motion.GetAnimationNameByType((int)Motion.ChargingAction.ChargeAction_Idle, 0, wt, player.jobStyleScene)));
					// The charge levels take ChargeAction_1 + 0 up to count - 1; the best-time,
					// guard-switch and rolling-attack clips then take the following slots in that
					// order. With 3 charge levels and all three extras enabled they land on +3, +4
					// and +5.
					index = Singleton<GlobalDataManager>.I.m_Player.info.chargeTime[weaponTypeIndex].ct.Count;
					for (int i = 0; i < Singleton<GlobalDataManager>.I.m_Player.info.chargeTime[weaponTypeIndex].ct.Count; ++i) {
						if (wt == (int)Refer.WeaponType.Sword) {
							// Sword charge levels load two clips each, with _s and _e suffixes,
							// instead of one.
							player.AddAnimationClip(LoadCharacterAnimation(Motion.GetAnimationNameByType((int)Motion.ChargingAction.ChargeAction_1 + i, 0, wt, player.jobStyleScene) + "_s"));
							player.AddAnimationClip(LoadCharacterAnimation(Motion.GetAnimationNameByType((int)Motion.ChargingAction.ChargeAction_1 + i, 0, wt, player.jobStyleScene) + "_e"));
						}
						else {
							player.AddAnimationClip(LoadCharacterAnimation(Motion.GetAnimationNameByType((int)Motion.ChargingAction.ChargeAction_1 + i, 0, wt, player.jobStyleScene)));
						}
					
					}
				}
				if(Singleton<GlobalDataManager>.I.m_Player.info.chargeBestTime.Count > weaponTypeIndex && 0 < Singleton<GlobalDataManager>.I.m_Player.info.chargeBestTime[weaponTypeIndex].ct){
					player.AddAnimationClip(LoadCharacterAnimation(Motion.GetAnimationNameByType((int)Motion.ChargingAction.ChargeAction_1 + index, 0, wt, player.jobStyleScene)));
					index++;
				}
			}

			// ガード切り替え
			if (0 < Singleton<GlobalDataManager>.I.m_Player.info.justTouchLimit[weaponTypeIndex]) {
				// The guard-switch clip takes the slot after any charge and best-time clips, or
				// slot 0 when there were none.
				player.AddAnimationClip(LoadCharacterAnimation(Motion.GetAnimationNameByType((int)Motion.ChargingAction.ChargeAction_1 + index, 0, wt, player.jobStyleScene)));
				index++;
			}

			// グルグルアタック
			if (Singleton<GlobalDataManager>.I.m_Player.info.rollingAttack.Count > weaponTypeIndex && 0 < Singleton<GlobalDataManager>.I.m_Player.info.rollingAttack[weaponTypeIndex].rt) {
				player.AddAnimationClip(LoadCharacterAnimation(Motion.GetAnimationNameByType((int)Motion.ChargingAction.ChargeAction_1 + index, 0, wt, player.jobStyleScene)));
				index++;
			}
		} //チャージ終わり

		// ローリンググローブステップ
		player.AddAnimationClip(LoadCharacterAnimation( Motion.GetAnimationNameByType((int)Motion.Attack.Loop, 0, wt, player.jobStyleScene) + "_s" ));         // Attack Loop
		// The step clips reuse the Attack.Loop name with motion type 0 and the _s and _l suffixes.
		player.AddAnimationClip(LoadCharacterAnimation( Motion.GetAnimationNameByType((int)Motion.Attack.Loop, 0, wt, player.jobStyleScene) + "_l" ));         // Attack Loop

		// 自動回避、味方からの攻撃
		player.AddAnimationClip(LoadCharacterAnimation( Motion.GetAnimationNameByType((int)Motion.TargetAI.Reaction, 0, wt, player.jobStyleScene)));
		// This full set adds the Reaction, FriendAttack and AvoidanceAction clips; the in-game
		// variant adds only the last two.
		player.AddAnimationClip(LoadCharacterAnimation( Motion.GetAnimationNameByType((int)Motion.TargetAI.FriendAttack, 0, wt, player.jobStyleScene))); // 味方からの攻撃
		player.AddAnimationClip(LoadCharacterAnimation( Motion.GetAnimationNameByType((int)Motion.TargetAI.AvoidanceAction, 0, wt, player.jobStyleScene)));

		// 武器・カード固有スキル
		if (player.unit != null)
		{
			// カードアビリティ
			if (player.unit.Card != null)
			{
				// All four card ability slots are tried. Negative IDs are ignored by
				// SetActionSkillAnimationClip and unknown ones add nothing.
				SetActionSkillAnimationClip(player, (int)player.unit.Card.asId1);
				SetActionSkillAnimationClip(player, (int)player.unit.Card.asId2);
				SetActionSkillAnimationClip(player, (int)player.unit.Card.asExtId1);
				SetActionSkillAnimationClip(player, (int)player.unit.Card.asExtId2);
			}

			// 武器アビリティ
			if (player.unit.Weapon != null)
			{
				// A weapon ability contributes clips only when its type field is 1. All four
				// weapon slots are checked here; the in-game variant checks only the first two.
				if (player.unit.Weapon.wsType1 == 1)
				{
					SetActionSkillAnimationClip(player, player.unit.Weapon.wsId1);
				}
				if (player.unit.Weapon.wsType2 == 1)
				{
					SetActionSkillAnimationClip(player, player.unit.Weapon.wsId2);
				}
				if (player.unit.Weapon.wsType3 == 1)
				{
					SetActionSkillAnimationClip(player, (int)player.unit.Weapon.wsId3);
				}
				if (player.unit.Weapon.wsType4 == 1)
				{
					SetActionSkillAnimationClip(player, (int)player.unit.Weapon.wsId4);
				}
			}
		}

		// 表情モーション
		AttachPlayerEmotionAnime(player);
	}
	
	/// <summary>
	/// アクションスキル情報を取得（武器やカードのアビリティで設定するやつ）
	/// </summary>
	/// <param name="player"></param>
	/// <param name="skillId"></param>
	private void SetActionSkillAnimationClip(Player player, int skillId)
	{
		// A negative ID marks an empty slot and is skipped. Any other ID goes through
		// LoadAnimationClipsFromSkillId, which returns an empty list for skills it does not know.
		if (skillId < 0) {
			return;
		}

		List<AnimationClip> clips = LoadAnimationClipsFromSkillId(player, skillId);
		foreach (AnimationClip clip in clips) {
			player.AddAnimationClip(clip);
		}
	}

	/// <summary>
	/// プレイヤー ゲーム中
	/// </summary>
	/// <param name="player"></param>
	/// <param name="comboNum"></param>
	public void AttachPlayerAnimationInGame(Player player, int comboNum){

		// Compared with AttachPlayerAnimation, this set leaves out the Damage Type3, Reaction and
		// emotion clips, and adds the stage-dependent cannon, hot-spring and carrying clips,
		// adventure-book skill clips, and the transform and normal-attack replacement combos.
		AddAnimationComponent(player);

		// 装備していない状態ならモーションは無いので抜ける
		if (player.EquipWeapon == null) {
			return;
		}

		// The weapon type chosen here also selects the weapon-specific variant of every stage and
		// skill clip below.
		int wt = (int) player.EquipWeapon.type;

		player.AddAnimationClip(LoadCharacterAnimation( Motion.GetAnimationNameByCommon(Motion.Common.Stand, 0, wt, player.jobStyleScene) ));            // Stand
		player.AddAnimationClip(LoadCharacterAnimation( Motion.GetAnimationNameByCommon(Motion.Common.Walk, 0, wt, player.jobStyleScene) ));             // Walk
		player.AddAnimationClip(LoadCharacterAnimation( Motion.GetAnimationNameByCommon(Motion.Common.Run, 0, wt, player.jobStyleScene) ));              // Run
		player.AddAnimationClip(LoadCharacterAnimation( Motion.GetAnimationNameByCommon(Motion.Common.Jump, 0, wt, player.jobStyleScene) ));             // Jump
		player.AddAnimationClip(LoadCharacterAnimation( Motion.GetAnimationNameByCommon(Motion.Common.FlaFlyJump, 0, wt, player.jobStyleScene) ));             // FlaFlyJump
		player.AddAnimationClip(LoadCharacterAnimation( Motion.GetAnimationNameByCommon(Motion.Common.WalkJump, 0, wt, player.jobStyleScene) ));             // WalkJump

		player.AddAnimationClip(LoadCharacterAnimation( Motion.GetAnimationNameByType((int)Motion.Attack.Intro, player.motionType, wt, player.jobStyleScene) ));         // Attack Intro
		player.AddAnimationClip(LoadCharacterAnimation( Motion.GetAnimationNameByType((int)Motion.Attack.Loop, player.motionType, wt, player.jobStyleScene) ));          // Attack Loop
		player.AddAnimationClip(LoadCharacterAnimation( Motion.GetAnimationNameByType((int)Motion.Attack.Outro, player.motionType, wt, player.jobStyleScene) ));          // Attack Outro

		player.AddAnimationClip(LoadCharacterAnimation( Motion.GetAnimationNameByType((int)Motion.Damage.Type1, 0, wt, player.jobStyleScene) ));                   // Damage type1

		// ローリング
		if (Singleton<GlobalDataManager>.I.m_Player.info.isRodSpecialAction && wt == (int)Refer.WeaponType.Rod) {
			player.AddAnimationClip(LoadCharacterAnimation( Motion.GetAnimationNameByType((int)Motion.RollingActionId, 0, wt, player.jobStyleScene) ));
		}
		else if( player.rollingActionId != 0 ) {
			player.AddAnimationClip(LoadCharacterAnimation( Motion.GetAnimationNameByType(player.rollingActionId, 0, wt, player.jobStyleScene) ));
		}
		else {
			player.AddAnimationClip(LoadCharacterAnimation( Motion.GetAnimationNameByType((int)Motion.Damage.Type0, 0, wt, player.jobStyleScene) ));
		}

		// 台座乗り
		if (!Singleton<InGameManager>.IsValid() || Singleton<InGameManager>.I.existCannonWarp)
		{
			// Each stage extra is loaded when the stage has that feature, and also whenever no
			// InGameManager exists, so outside a quest all three sets are attached.
			player.AddAnimationClip(LoadCharacterAnimation( Motion.GetAnimationNameByCommon(Motion.Common.Cannon, 0, wt, player.jobStyleScene) + "_s"));           //Cannon
			player.AddAnimationClip(LoadCharacterAnimation( Motion.GetAnimationNameByCommon(Motion.Common.Cannon, 0, wt, player.jobStyleScene) + "_l"));           //Cannon
			player.AddAnimationClip(LoadCharacterAnimation( Motion.GetAnimationNameByCommon(Motion.Common.Cannon, 0, wt, player.jobStyleScene) + "_e"));           //Cannon
		}

		// 温泉アクション
		if (!Singleton<InGameManager>.IsValid() || Singleton<InGameManager>.I.existHotSprings)
		{
			// The hot-spring clips use the player's motionType with _i and _r suffixes on the
			// FlaFlyJump name.
			player.AddAnimationClip(LoadCharacterAnimation( Motion.GetAnimationNameByCommon(Motion.Common.FlaFlyJump, player.motionType, wt, player.jobStyleScene) + "_i"));          //温泉アクション
			player.AddAnimationClip(LoadCharacterAnimation( Motion.GetAnimationNameByCommon(Motion.Common.FlaFlyJump, player.motionType, wt, player.jobStyleScene) + "_r"));          //温泉アクション
		}

		// 荷物運び
		if (!Singleton<InGameManager>.IsValid() || Singleton<InGameManager>.I.existCarrying)
		{
			player.AddAnimationClip(LoadCharacterAnimation(Motion.GetAnimationNameByCommon(Motion.Common.CarryWalk, 0, wt, player.jobStyleScene)));           //CarryWalk
			player.AddAnimationClip(LoadCharacterAnimation(Motion.GetAnimationNameByCommon(Motion.Common.CarryRun, 0, wt, player.jobStyleScene)));           //CarryRun
			player.AddAnimationClip(LoadCharacterAnimation(Motion.GetAnimationNameByCommon(Motion.Common.CarryBar, 0, wt, player.jobStyleScene)));           //CarryBar
		}

		// AddPlayerAdvencureSkill	
		AttachPlayerAdventureSkillAnime(player);

		// Same start rule as the full set: combo actions from 100, or from 130 for a rod with the
		// special action.
		int attackActionId = 100;// 攻撃アニメの開始Id
		if (player.EquipWeapon.type == Refer.WeaponType.Rod && Singleton<GlobalDataManager>.I.m_Player.info.isRodSpecialAction) {
			attackActionId = 130;
		}
		
		// Attack 0 ...
		for (int i = 0; i < comboNum; ++i)
		{
			player.AddAnimationClip(LoadCharacterAnimation( Motion.GetAnimationNameByType(attackActionId + i, 0, wt, player.jobStyleScene) ));
		}

		// チャージアニメーション
		if (player.EquipWeapon != null) {
			int index = 0;
			// Weapon type minus one again indexes the per-weapon charge, guard and rolling
			// settings.
			int weaponTypeIndex = (int) player.EquipWeapon.type -1;
			if (Singleton<GlobalDataManager>.I.m_Player.info.chargeTime.Count > weaponTypeIndex) {
				if (0 < Singleton<GlobalDataManager>.I.m_Player.info.chargeTime[weaponTypeIndex].ct.Count) {
					player.AddAnimationClip(LoadCharacterAnimation(Motion.GetAnimationNameByType((int)Motion.ChargingAction.ChargeAction_Start, 0, wt, player.jobStyleScene)));
					player.AddAnimationClip(LoadCharacterAnimation(Motion.GetAnimationNameByType((int)Motion.ChargingAction.ChargeAction_Idle, 0, wt, player.jobStyleScene)));
					// The slot numbering is the same as in AttachPlayerAnimation: charge levels
					// first, then best time, guard switch and rolling attack in that order.
					index = Singleton<GlobalDataManager>.I.m_Player.info.chargeTime[weaponTypeIndex].ct.Count;
					for (int i = 0; i < Singleton<GlobalDataManager>.I.m_Player.info.chargeTime[weaponTypeIndex].ct.Count; ++i) {
						if (wt == (int)Refer.WeaponType.Sword)
						{
							player.AddAnimationClip(LoadCharacterAnimation(Motion.GetAnimationNameByType((int)Motion.ChargingAction.ChargeAction_1 + i, 0, wt, player.jobStyleScene) + "_s"));
							player.AddAnimationClip(LoadCharacterAnimation(Motion.GetAnimationNameByType((int)Motion.ChargingAction.ChargeAction_1 + i, 0, wt, player.jobStyleScene) + "_e"));
						}
						else {
							player.AddAnimationClip(LoadCharacterAnimation(Motion.GetAnimationNameByType((int)Motion.ChargingAction.ChargeAction_1 + i, 0, wt, player.jobStyleScene)));
							  
						}
					}
				}
				if(Singleton<GlobalDataManager>.I.m_Player.info.chargeBestTime.Count > weaponTypeIndex && 0 < Singleton<GlobalDataManager>.I.m_Player.info.chargeBestTime[weaponTypeIndex].ct){
					player.AddAnimationClip(LoadCharacterAnimation(Motion.GetAnimationNameByType((int)Motion.ChargingAction.ChargeAction_1 + index, 0, wt, player.jobStyleScene)));
					index++;
				}
			}

			// ガード切り替え
			if (0 < Singleton<GlobalDataManager>.I.m_Player.info.justTouchLimit[weaponTypeIndex]) {
				player.AddAnimationClip(LoadCharacterAnimation(Motion.GetAnimationNameByType((int)Motion.ChargingAction.ChargeAction_1 + index, 0, wt, player.jobStyleScene)));
				index++;
			}

			// グルグルアタック
			if (Singleton<GlobalDataManager>.I.m_Player.info.rollingAttack.Count > weaponTypeIndex && 0 < Singleton<GlobalDataManager>.I.m_Player.info.rollingAttack[weaponTypeIndex].rt) {
				player.AddAnimationClip(LoadCharacterAnimation(Motion.GetAnimationNameByType((int)Motion.ChargingAction.ChargeAction_1 + index, 0, wt, player.jobStyleScene)));
				index++;
			}
		}


		// ローリンググローブステップ
		player.AddAnimationClip(LoadCharacterAnimation( Motion.GetAnimationNameByType((int)Motion.Attack.Loop, 0, wt, player.jobStyleScene) + "_s" ));         // Attack Loop
		player.AddAnimationClip(LoadCharacterAnimation( Motion.GetAnimationNameByType((int)Motion.Attack.Loop, 0, wt, player.jobStyleScene) + "_l" ));         // Attack Loop

		// 味方からの攻撃、自動回避
		player.AddAnimationClip(LoadCharacterAnimation( Motion.GetAnimationNameByType((int)Motion.TargetAI.FriendAttack, 0, wt, player.jobStyleScene)));
		player.AddAnimationClip(LoadCharacterAnimation( Motion.GetAnimationNameByType((int)Motion.TargetAI.AvoidanceAction, 0, wt, player.jobStyleScene)));

		// 武器・カード固有スキル
		if (player.unit != null)
		{
			// Both flags are worked out from the four card skill slots before any combo clips are
			// chosen.
			bool existTransformSkill = false;
			// -1 means that no card skill replaces the normal attack.
			int changeNormalAttackSkillId = -1;
			// カードアビリティ
			if (player.unit.Card != null)
			{
				SetActionSkillAnimationClip(player, (int)player.unit.Card.asId1);
				SetActionSkillAnimationClip(player, (int)player.unit.Card.asId2);
				SetActionSkillAnimationClip(player, (int)player.unit.Card.asExtId1);
				SetActionSkillAnimationClip(player, (int)player.unit.Card.asExtId2);
				// True when any of the four card skills has a hit with the ReplaceAction effect.
				existTransformSkill = IsTransfromSkill((int)player.unit.Card.asId1);
				existTransformSkill |= IsTransfromSkill((int)player.unit.Card.asId2);
				existTransformSkill |= IsTransfromSkill((int)player.unit.Card.asExtId1);
				existTransformSkill |= IsTransfromSkill((int)player.unit.Card.asExtId2);

				// Only the first slot, in the order asId1, asId2, asExtId1, asExtId2, whose skill
				// changes the normal attack supplies the base action ID; the later slots are not
				// examined after a match.
				if (IsChangeNormalAttackSkill((int)player.unit.Card.asId1))
				{
					changeNormalAttackSkillId = GetChangeNormalAttackSkillBassId((int)player.unit.Card.asId1);
				}
				else if (IsChangeNormalAttackSkill((int)player.unit.Card.asId2))
				{
					changeNormalAttackSkillId = GetChangeNormalAttackSkillBassId((int)player.unit.Card.asId2);
				}
				else if (IsChangeNormalAttackSkill((int)player.unit.Card.asExtId1))
				{
					changeNormalAttackSkillId = GetChangeNormalAttackSkillBassId((int)player.unit.Card.asExtId1);
				}
				else if (IsChangeNormalAttackSkill((int)player.unit.Card.asExtId2))
				{
					changeNormalAttackSkillId = GetChangeNormalAttackSkillBassId((int)player.unit.Card.asExtId2);
				}
			}

			// 武器アビリティ
			if (player.unit.Weapon != null)
			{
				// Only the first two weapon ability slots are read in game.
				if (player.unit.Weapon.wsType1 == 1)
				{
					SetActionSkillAnimationClip(player, player.unit.Weapon.wsId1);
				}
				if (player.unit.Weapon.wsType2 == 1)
				{
					SetActionSkillAnimationClip(player, player.unit.Weapon.wsId2);
				}
			}

			// 変身専用
			if (existTransformSkill)
			{
				// Transform combo clips start at TransformActionIdStart, one clip per combo step.
				for (int i = 0; i < comboNum; ++i)
				{
					player.AddAnimationClip(LoadCharacterAnimation( Motion.GetAnimationNameByType((int)Motion.TransformActionIdStart + i, 0, wt, player.jobStyleScene) ));
				}
			}

			// 普通の攻撃アクション置き換え
			if (changeNormalAttackSkillId >= 0)
			{
				// Replacement combo clips start at the base ID taken from the skill's hit data: a
				// base of 500 with comboNum 3 loads actions 500, 501 and 502.
				for (int i = 0; i < comboNum; ++i)
				{
					player.AddAnimationClip(LoadCharacterAnimation( Motion.GetAnimationNameByType(changeNormalAttackSkillId + i, 0, wt, player.jobStyleScene) ));
				}
			}
			
			// 変身専用
			if (existTransformSkill)
			{
				for (int i = 0; i < comboNum; ++i)
				{
					player.AddAnimationClip(LoadCharacterAnimation( Motion.GetAnimationNameByType((int)Motion.TransformActionIdStart + i, 0, wt, player.jobStyleScene) ));
				}
			}
		}
	}

	/// <summary>
	/// 冒険の書で探検中のプレイヤー
	/// </summary>
	/// <param name="player"></param>
	public void AttachPlayerAnimationArea(Player player){
		// The out-of-game attach methods read EquipWeapon.type without a null check, so the player
		// must already have a weapon set.
		AddAnimationComponent(player);

		int wt = (int) player.EquipWeapon.type;

		// Uses the HeroAction clip names with the player's motionType, not the in-game Common set.
		player.AddAnimationClip(LoadCharacterAnimation( Motion.GetAnimationNameByType((int)Motion.HeroAction.Stand, player.motionType, wt, player.jobStyleScene) ));
		player.AddAnimationClip(LoadCharacterAnimation( Motion.GetAnimationNameByType((int)Motion.HeroAction.Walk, player.motionType, wt, player.jobStyleScene) ));
		player.AddAnimationClip(LoadCharacterAnimation( Motion.GetAnimationNameByType((int)Motion.HeroAction.Run, player.motionType, wt, player.jobStyleScene) ));
	}

	/// <summary>
	/// 拠点プレイヤー
	/// </summary>
	/// <param name="player"></param>
	public void AttachPlayerAnimationInn(Player player){

		AddAnimationComponent(player);

		int wt = (int) player.EquipWeapon.type;
		
		player.AddAnimationClip(LoadCharacterAnimation( Motion.GetAnimationNameByType((int)Motion.HeroAction.Stand, player.motionType, wt, player.jobStyleScene) ));
		player.AddAnimationClip(LoadCharacterAnimation( Motion.GetAnimationNameByType((int)Motion.HeroAction.Walk, player.motionType, wt, player.jobStyleScene) ));            // Walk
		player.AddAnimationClip(LoadCharacterAnimation( Motion.GetAnimationNameByType((int)Motion.HeroAction.Run, player.motionType, wt, player.jobStyleScene) ));             // Run
		// SpecialAttack is requested with motion type 0 rather than the player's motionType.
		player.AddAnimationClip(LoadCharacterAnimation( Motion.GetAnimationNameByType((int)Motion.HeroAction.SpecialAttack, 0, wt, player.jobStyleScene)));       // 一部のキャラだけが別モーションをもっているので

		// The Common stand, walk and run clips with motionType are added alongside the HeroAction
		// versions above.
		player.AddAnimationClip(LoadCharacterAnimation( Motion.GetAnimationNameByCommon(Motion.Common.Stand, player.motionType, wt, player.jobStyleScene) ));            // Stand
		player.AddAnimationClip(LoadCharacterAnimation( Motion.GetAnimationNameByCommon(Motion.Common.Walk, player.motionType, wt, player.jobStyleScene) ));             // Walk
		player.AddAnimationClip(LoadCharacterAnimation( Motion.GetAnimationNameByCommon(Motion.Common.Run, player.motionType, wt, player.jobStyleScene) ));              // Run
	}

	/// <summary>
	/// 小新放置アニメーション
	/// </summary>
	/// <param name="player"></param>
	public void AttachPlayerAnimationInn_XiaoXin(Player player)
	{
		// Emotion clips are attached first, before anything reads the weapon.
		AddAnimationComponent(player);
		AttachPlayerEmotionAnime(player);

		// Uses fixed action numbers 0, 1, 2, 4 and 100 and fixed weapon types 0 and 1, passed
		// straight to GetAnimationNameByType, alongside the equipped weapon type.
		player.AddAnimationClip(LoadCharacterAnimation(Motion.GetAnimationNameByType(4, player.motionType, 0, player.jobStyleScene)));//ヒAction4
		int wt = (int)player.EquipWeapon.type;
		player.AddAnimationClip(LoadCharacterAnimation(Motion.GetAnimationNameByType(0, player.motionType, 1, player.jobStyleScene))); // Anim:Stand
		player.AddAnimationClip(LoadCharacterAnimation(Motion.GetAnimationNameByType(0, player.motionType, wt, player.jobStyleScene))); // Anime:Stand
		player.AddAnimationClip(LoadCharacterAnimation(Motion.GetAnimationNameByType(1, player.motionType, wt, player.jobStyleScene)));//Anim:Walk
		player.AddAnimationClip(LoadCharacterAnimation(Motion.GetAnimationNameByType(2, player.motionType, wt, player.jobStyleScene)));//Anim:Run
		player.AddAnimationClip(LoadCharacterAnimation(Motion.GetAnimationNameByType(100, 0, wt, player.jobStyleScene)));//Anim
		player.AddAnimationClip(LoadCharacterAnimation(Motion.GetAnimationNameByType(0, player.motionType, 0, player.jobStyleScene)));//Anim:Stand
		player.AddAnimationClip(LoadCharacterAnimation(Motion.GetAnimationNameByType(1, player.motionType, 0, player.jobStyleScene)));//Anim:Walk
		player.AddAnimationClip(LoadCharacterAnimation(Motion.GetAnimationNameByType(2, player.motionType, 0, player.jobStyleScene)));//Anim:Run
	}

	/// <summary>
	/// TeamEditアニメ
	/// </summary>
	/// <param name="player"></param>
	public void AttachPlayerAnimationTeamEdit(Player player){
		AddAnimationComponent(player);

		int wt = (int) player.EquipWeapon.type;
		
		player.AddAnimationClip(LoadCharacterAnimation( Motion.GetAnimationNameByType((int)Motion.HeroAction.Stand, player.motionType, wt, player.jobStyleScene) ));
		player.AddAnimationClip(LoadCharacterAnimation( Motion.GetAnimationNameByType((int)Motion.HeroAction.Walk, player.motionType, wt, player.jobStyleScene) ));            // Walk
		player.AddAnimationClip(LoadCharacterAnimation( Motion.GetAnimationNameByType((int)Motion.HeroAction.Run, player.motionType, wt, player.jobStyleScene) ));             // Run
	}

	/// <summary>
	/// 喫茶店プレイヤー
	/// </summary>
	/// <param name="player"></param>
	public void AttachPlayerAnimationCoffeeBar(Player player){
		
		AddAnimationComponent(player);

		int wt = (int) player.EquipWeapon.type;

		// The normal idle comes from the character animation folder; the twelve Stand poses below
		// come from the shared coffee-bar prefab through LoadCharacterAnimationForCoffeeBar.
		player.AddAnimationClip(LoadCharacterAnimation( Motion.GetAnimationNameByType((int)Motion.HeroAction.Stand, player.motionType, wt, player.jobStyleScene) ));
		// 喫茶店専用
		player.AddAnimationClip(LoadCharacterAnimationForCoffeeBar( Motion.GetAnimationNameByType((int)Motion.CoffeeBarScene.Stand1, 0, 0, player.jobStyleScene) ));
		player.AddAnimationClip(LoadCharacterAnimationForCoffeeBar( Motion.GetAnimationNameByType((int)Motion.CoffeeBarScene.Stand2, 0, 0, player.jobStyleScene) ));
		player.AddAnimationClip(LoadCharacterAnimationForCoffeeBar( Motion.GetAnimationNameByType((int)Motion.CoffeeBarScene.Stand3, 0, 0, player.jobStyleScene) ));
		player.AddAnimationClip(LoadCharacterAnimationForCoffeeBar( Motion.GetAnimationNameByType((int)Motion.CoffeeBarScene.Stand4, 0, 0, player.jobStyleScene) ));
		player.AddAnimationClip(LoadCharacterAnimationForCoffeeBar( Motion.GetAnimationNameByType((int)Motion.CoffeeBarScene.Stand5, 0, 0, player.jobStyleScene) ));
		player.AddAnimationClip(LoadCharacterAnimationForCoffeeBar( Motion.GetAnimationNameByType((int)Motion.CoffeeBarScene.Stand6, 0, 0, player.jobStyleScene) ));
		player.AddAnimationClip(LoadCharacterAnimationForCoffeeBar( Motion.GetAnimationNameByType((int)Motion.CoffeeBarScene.Stand7, 0, 0, player.jobStyleScene) ));
		player.AddAnimationClip(LoadCharacterAnimationForCoffeeBar( Motion.GetAnimationNameByType((int)Motion.CoffeeBarScene.Stand8, 0, 0, player.jobStyleScene) ));
		player.AddAnimationClip(LoadCharacterAnimationForCoffeeBar( Motion.GetAnimationNameByType((int)Motion.CoffeeBarScene.Stand9, 0, 0, player.jobStyleScene) ));
		player.AddAnimationClip(LoadCharacterAnimationForCoffeeBar( Motion.GetAnimationNameByType((int)Motion.CoffeeBarScene.Stand10, 0, 0, player.jobStyleScene) ));
		player.AddAnimationClip(LoadCharacterAnimationForCoffeeBar( Motion.GetAnimationNameByType((int)Motion.CoffeeBarScene.Stand11, 0, 0, player.jobStyleScene) ));
		player.AddAnimationClip(LoadCharacterAnimationForCoffeeBar( Motion.GetAnimationNameByType((int)Motion.CoffeeBarScene.Stand12, 0, 0, player.jobStyleScene) ));
		
		// Extra poses for the special card. Unlike the twelve above, they are loaded from the
		// character animation folder.
		if (player.IsXiaoXin)
		{
			player.AddAnimationClip(LoadCharacterAnimation( Motion.GetAnimationNameByType((int)Motion.CoffeeBarScene.Stand20, 0, 0, player.jobStyleScene) ));
			player.AddAnimationClip(LoadCharacterAnimation( Motion.GetAnimationNameByType((int)Motion.CoffeeBarScene.Stand21, 0, 0, player.jobStyleScene) ));
			player.AddAnimationClip(LoadCharacterAnimation( Motion.GetAnimationNameByType(1, 1, 0, player.jobStyleScene) ));
		}

	}

	/// <summary>
	/// 心の版
	/// </summary>
	/// <param name="player"></param>
	public void AttachPlayerAnimationSoulBoard(Player player)
	{
		AddAnimationComponent(player);

		int wt = (int) player.EquipWeapon.type;

		player.AddAnimationClip(LoadCharacterAnimation( Motion.GetAnimationNameByType((int)Motion.HeroAction.Stand, player.motionType, wt, player.jobStyleScene) ));
	}
	
	/// <summary>
	/// ガチャプレビュー
	/// </summary>
	/// <param name="player"></param>
	public void AttachPlayerAnimationGachaPreview(Player player)
	{
		AddAnimationComponent(player);

		int wt = (int) player.EquipWeapon.type;

		player.AddAnimationClip(LoadCharacterAnimation( Motion.GetAnimationNameByType((int)Motion.HeroAction.Stand, player.motionType, wt, player.jobStyleScene) ));
		// The preview adds the FlaFlyJump and WalkJump common clips with motion type 0 on top of
		// the stand pose.
		player.AddAnimationClip(LoadCharacterAnimation( Motion.GetAnimationNameByCommon(Motion.Common.FlaFlyJump, 0, wt, player.jobStyleScene) ));
		player.AddAnimationClip(LoadCharacterAnimation( Motion.GetAnimationNameByCommon(Motion.Common.WalkJump, 0, wt, player.jobStyleScene) ));
	}

	/// <summary>
	/// ガチャ
	/// </summary>
	/// <param name="player"></param>
	public void AttachPlayerAnimationGacha(Player player)
	{
		AddAnimationComponent(player);

		int wt = (int) player.EquipWeapon.type;

		player.AddAnimationClip(LoadCharacterAnimation( Motion.GetAnimationNameByType((int)Motion.HeroAction.Stand, player.motionType, wt, player.jobStyleScene) ));
	}

	/// <summary>
	/// ガチャ結果
	/// </summary>
	/// <param name="player"></param>
	public void AttachPlayerAnimationGachaResult(Player player)
	{
		AddAnimationComponent(player);

		int wt = (int) player.EquipWeapon.type;

		player.AddAnimationClip(LoadCharacterAnimation( Motion.GetAnimationNameByType((int)Motion.HeroAction.Stand, player.motionType, wt, player.jobStyleScene) ));
	}
	/// <summary>
	/// ポータル
	/// </summary>
	public void AttachPlayerAnimationPortalLobby(Player player)
	{
		AddAnimationComponent(player);

		int wt = (int) player.EquipWeapon.type;

		player.AddAnimationClip(LoadCharacterAnimation( Motion.GetAnimationNameByType((int)Motion.HeroAction.Stand, player.motionType, wt, player.jobStyleScene) ));
		// Emotion clips come after the stand clip and are skipped when the player has no unit or
		// card.
		AttachPlayerEmotionAnime(player);
	}

	/// <summary>
	/// 装備武器
	/// </summary>
	/// <param name="player"></param>
	public void AttachPlayerAnimationEquipWeapon(Player player)
	{
		AddAnimationComponent(player);

		int wt = (int) player.EquipWeapon.type;
		
		player.AddAnimationClip(LoadCharacterAnimation( Motion.GetAnimationNameByType((int)Motion.HeroAction.Stand, player.motionType, wt, player.jobStyleScene) ));
	}

	/// <summary>
	///　ソウルディスプレイ用
	/// </summary>
	/// <param name="player"></param>
	public void AttachPlayerAnimationForSoulBoard(Player player){
		AddAnimationComponent(player);

		int wt = (int) player.EquipWeapon.type;
		
		player.AddAnimationClip(LoadCharacterAnimation( Motion.GetAnimationNameByType((int)Motion.HeroAction.Stand, player.motionType, wt, player.jobStyleScene) ));
	}

	/// <summary>
	/// 参加画面
	/// </summary>
	/// <param name="player"></param>
	public void AttachPlayerAnimationForJoin(Player player){
		AddAnimationComponent(player);

		int wt = (int) player.EquipWeapon.type;
		
		player.AddAnimationClip(LoadCharacterAnimation( Motion.GetAnimationNameByType((int)Motion.HeroAction.Stand, player.motionType, wt, player.jobStyleScene) ));
	}

	/// <summary>
	/// town
	/// </summary>
	/// <param name="player"></param>
	public void AttachPlayerAnimationTown(Player player){
		
		AddAnimationComponent(player);
		AttachPlayerEmotionAnime(player);

		// The weapon type comes from the card rather than EquipWeapon, so town characters need no
		// weapon set, but they do need unit and unit.Card.
		int wt = (int) player.unit.Card.WeaponType;

		// クエスト出撃画面と探検隊
		player.AddAnimationClip(LoadCharacterAnimation( Motion.GetAnimationNameByCommon(Motion.Common.Area_Idle, player.motionType, wt, player.jobStyleScene) ));	// Idle
		player.AddAnimationClip(LoadCharacterAnimation( Motion.GetAnimationNameByCommon(Motion.Common.Area_Walk, player.motionType, wt, player.jobStyleScene) ));	// Walk
		player.AddAnimationClip(LoadCharacterAnimation( Motion.GetAnimationNameByCommon(Motion.Common.Area_Run, player.motionType, wt, player.jobStyleScene) ));		// Run
	}
	
	/// <summary>
	/// AttachPlayerEmotionAnime プレイヤーの表情のアニメを付与
	/// </summary>
	/// <param name="player">Player.</param>
	public void AttachPlayerEmotionAnime(Player player) {
		
		if (player.unit == null) {
			return;
		}
		if (player.unit.Card == null) {
			return;
		}
		// Emotion clips use the card's motion type and weapon type rather than the player's
		// current ones.
		int mt = (int)player.unit.Card.motionType;
		int wt = (int)player.unit.Card.WeaponType;

		player.AddAnimationClip(LoadCharacterAnimation( Motion.GetAnimationNameByCommon(Motion.Common.EmotionCommonNormail, mt, wt, player.jobStyleScene) ));
		player.AddAnimationClip(LoadCharacterAnimation( Motion.GetAnimationNameByCommon(Motion.Common.EmotionCommonAnger, mt, wt, player.jobStyleScene) ));
		player.AddAnimationClip(LoadCharacterAnimation( Motion.GetAnimationNameByCommon(Motion.Common.EmotionCommonSad, mt, wt, player.jobStyleScene) ));
		player.AddAnimationClip(LoadCharacterAnimation( Motion.GetAnimationNameByCommon(Motion.Common.EmotionCommonHappy, mt, wt, player.jobStyleScene) ));
		player.AddAnimationClip(LoadCharacterAnimation( Motion.GetAnimationNameByCommon(Motion.Common.EmotionCommonGetItem, mt, wt, player.jobStyleScene) ));
		player.AddAnimationClip(LoadCharacterAnimation( Motion.GetAnimationNameByCommon(Motion.Common.EmotionCommonOhayo, mt, wt, player.jobStyleScene) ));
		
	}
	
	/// <summary>
	/// 冒険の書スキル
	/// </summary>
	/// <param name="player"></param>
	private void AttachPlayerAdventureSkillAnime(Player player){

		//The user questing in the adventure book
		if (!Singleton<GlobalDataManager>.I.m_CurrentGeneratedQuest.IsAdventureQuest) {
			// Only adventure-book quests add anything here.
			return;
		}

		// UnitからWeapontypeが分かるのだろうけどとりあえずここ
		int actSkillId = Singleton<GlobalDataManager>.I.m_CurrentGeneratedQuest.adSkillId;
		// RiderLance users take the rider-specific skill ID from the quest instead of the general
		// one.
		if (player.unit.Card.WeaponType == Refer.WeaponType.RiderLance) {
			actSkillId = Singleton<GlobalDataManager>.I.m_CurrentGeneratedQuest.adSkillIdRider;
		}
		SetActionSkillAnimationClip(player, actSkillId);

		// The quest's adventure type, together with the card's weapon type, gives a list of
		// ready-made clip names that are loaded one by one.
		Refer.AdventureSkill advType = (Refer.AdventureSkill) Singleton<GlobalDataManager>.I.m_CurrentGeneratedQuest.adType;
		// 予めアセットでクリップにしてあるのでただ名前を並べてコールするだけでいい
		List<string> asa = Motion.GetAdventureSkillAnimationNames(advType, player.unit.Card.WeaponType);
		foreach (string sa in asa) {
			player.AddAnimationClip(LoadCharacterAnimation(sa));
		}
	}

	/// <summary>
	/// skillIdからアクションスキル情報を取得（武器やカードのアビリティで設定するやつ）
	/// </summary>
	/// <param name="chara"></param>
	/// <param name="skillId"></param>
	public List<AnimationClip> LoadAnimationClipsFromSkillId(Character chara, int skillId)
	{
		// Follows the chain skill, then its attacks, then each attack's action table, then that
		// table's action objects, collecting one clip per named action object. Missing table
		// entries, empty names and clips that fail to load are skipped, so the list may be short
		// or empty.
		List<AnimationClip> clips = new List<AnimationClip>();

		if (ActionSkillTable.Datas == null) {
			return clips;
		}

		if (!ActionSkillTable.Datas.ContainsKey(skillId)) {
			return clips;
		}
		ActionSkillTable.Data actionSkill = ActionSkillTable.Datas[skillId];

		foreach (int attackId in actionSkill.attackIds)
		{
			if (!AttackTable.Datas.ContainsKey(attackId)) {
				continue;
			}
			
			AttackTable.Data attackData = AttackTable.Datas[attackId];
			
			// Each attack's actionId names an action asset loaded through LoadAction; when that
			// gives null the attack is skipped.
			ActionObjectTable actionObjectTable = (ActionObjectTable)Singleton<CharacterManager>.I.LoadAction(attackData.actionId);
			if (actionObjectTable == null) {
				continue;
			}
			
			foreach (ActionObject actionObject in actionObjectTable.actionObjects)
			{
				if (string.IsNullOrEmpty(actionObject.animeName)) {
					continue;
				}

				AnimationClip clip = Singleton<CharacterManager>.I.LoadCharacterAnimation(actionObject.animeName);
				if (clip == null) {
					continue;
				}
				clips.Add(clip);

				// タッチアクションの場合
				if (actionSkill.Touchable)
				{
					// Touch skills also load numbered tap clips, from name_tap_0 up to
					// name_tap_(TouchActionLength - 1): with length 2 and the name "a" these are
					// a_tap_0 and a_tap_1. Tap clips that fail to load are skipped.
					for (int i = 0; i < actionSkill.TouchActionLength; ++i)
					{
						string targetAnmName = actionObject.animeName + "_tap_" + i;

						AnimationClip actionTouchClip = Singleton<CharacterManager>.I.LoadCharacterAnimation(targetAnmName);
						if (actionTouchClip == null) {
							continue;
						}
						clips.Add(actionTouchClip);
					}
				}
			}
		}

		return clips;
	}

	/// <summary>
	/// Guard for the table lookups below: a negative ID, an unloaded table and an unknown ID all
	/// give false.
	/// </summary>
	private bool IsActionSkillData(int skillId)
	{
		if (skillId < 0) {
			return false;
		}
		
		if (ActionSkillTable.Datas == null) {
			return false;
		}

		if (!ActionSkillTable.Datas.ContainsKey(skillId)) {
			return false;
		}
		
		return true;
	}

	/// <summary>
	/// Expects skillId to exist in ActionSkillTable; its callers check with IsActionSkillData
	/// first. True as soon as any hit of any listed attack carries the given effect.
	/// </summary>
	private bool IsTargetStatus(int effectId, int skillId)
	{
		ActionSkillTable.Data actionSkill = ActionSkillTable.Datas[skillId];

		foreach (int attackId in actionSkill.attackIds)
		{
			if (!AttackTable.Datas.ContainsKey(attackId)) {
				continue;
			}
			AttackTable.Data attackData = AttackTable.Datas[attackId];
			bool ret = attackData.hitDatas.Exists(hit => hit.effect == effectId);
			if (ret) { 
				return true;
			}
		}
		return false;
	}

	/// <summary>
	/// A transform skill is one whose attacks include a hit with the ReplaceAction effect.
	/// </summary>
	private bool IsTransfromSkill(int skillId)
	{
		if (!IsActionSkillData(skillId)) {
			return false;
		}
		return IsTargetStatus((int)HitTable.HitType.ReplaceAction, skillId);
	}

	/// <summary>
	/// A normal-attack replacement skill is one whose attacks include a hit with the
	/// ChangeNormalAttack effect.
	/// </summary>
	private bool IsChangeNormalAttackSkill(int skillId)
	{
		if (!IsActionSkillData(skillId)) {
			return false;
		}
		return IsTargetStatus((int)HitTable.HitType.ChangeNormalAttack, skillId);
	}

	/// <summary>
	/// Returns num2 of the first ChangeNormalAttack hit found, in attack order.
	/// AttachPlayerAnimationInGame uses it as the first action ID of the replacement combo; -1
	/// means no such hit exists.
	/// </summary>
	private int GetChangeNormalAttackSkillBassId(int skillId)
	{
		// Read through the indexer, so call this only after IsChangeNormalAttackSkill has
		// confirmed the ID is in the table.
		ActionSkillTable.Data actionSkill = ActionSkillTable.Datas[skillId];
		if (actionSkill == null)
		{
			return -1;
		}
		
		const int effect = (int)HitTable.HitType.ChangeNormalAttack;
		foreach (int attackId in actionSkill.attackIds)
		{
			if (!AttackTable.Datas.ContainsKey(attackId)) {
				continue;
			}
			AttackTable.Data attackData = AttackTable.Datas[attackId];
			AttackTable.HitData hitData = attackData.hitDatas.Find(hit => hit.effect == effect);
			if (hitData != null) {
				return hitData.num2;
			}
		}
		return -1;
	}

	public AnimationClip LoadCharacterAnimation(string name)
	{			
		// Every player clip lives under Character/Animations/Player as <name>.anim. The result is
		// null when the resource is missing or is not an AnimationClip.
		string folderPath = "Character/Animations/Player";
		string path = folderPath + "/" + name;

		AnimationClip clip = null;

		path += ".anim";
		clip = Singleton<ResourceManager>.I.Load(path) as AnimationClip;

		return clip;
	}
	

	public AnimationClip LoadCharacterAnimationForCoffeeBar(string name)
	{
		// 喫茶店は専用アニメーションObjectを使用する（すべてのキャラが利用する）
		// コードで別アニメーションを埋め込みに行くので、ロードして出し続ける
		// クリップ取得関数があるのでそれを利用
		string folderPath = "OutGame/CoffeeBar";
		// Loads the coffee-bar prefab on every call and reads the named clip from its Animation
		// component without instantiating the prefab; Animation.GetClip gives null for a name it
		// does not hold.
		GameObject prefab = Singleton<ResourceManager>.I.Load(folderPath + "/animation.prefab") as GameObject;
		Animation anim = prefab.GetComponent<Animation>();
		return anim.GetClip(name);
	}



	/// <summary>
	/// 合成画面
	/// </summary>
	/// <param name="player"></param>
	public void AttachPlayerAnimationForDebris(Player player)
	{
		AddAnimationComponent(player);

		int wt = (int) player.EquipWeapon.type;

		player.AddAnimationClip(LoadCharacterAnimation( Motion.GetAnimationNameByType((int)Motion.HeroAction.Stand, player.motionType, wt, player.jobStyleScene) ));
	}

	/// <summary>
	/// Gacha専用プレイヤと同じ。小新待機時用の別関数を作ろうと思ったがせずID決め打ち
	/// </summary>
	/// <param name="player"></param>
	public void AttachPlayerAnimationForXiaoXin(Player player)
	{
		// Needs unit and unit.Card. The two extra lobby clips use the card's motion type and
		// weapon type 0.
		if (player.unit == null)
		{
			return;
		}
		if (player.unit.Card == null) {
			return;
		}
		int mt = (int)player.unit.Card.motionType;
		player.AddAnimationClip(LoadCharacterAnimation(Motion.GetAnimationNameByType((int)Motion.LobbyActionScene.BreadcatcherR, mt, 0, player.jobStyleScene)));
		player.AddAnimationClip(LoadCharacterAnimation(Motion.GetAnimationNameByType((int)Motion.LobbyActionScene.BreadcatcherS, mt, 0, player.jobStyleScene)));
	}
	#endregion

	#region Loadings

	public IEnumerator LoadAsyncHandUnits()
	{
		// Loads inn resources for the current deck's hand units and finishes when that inner
		// coroutine finishes.
		yield return StartCoroutine(LoadUnitsForInn(Singleton<GlobalDataManager>.I.m_Player.CurrentDeck.HandUnits));
	}

	/// <summary>
	/// ゲーム中ロード
	/// </summary>
	/// <returns></returns>
	public IEnumerator LoadAsyncHandUnitsForInGame()
	{
		// Loads in-game resources for the current deck's hand units.
		yield return StartCoroutine(LoadUnitsForInGame(Singleton<GlobalDataManager>.I.m_Player.CurrentDeck.HandUnits));
	}
	
	/// <summary>
	/// 冒険の書に行く際の小隊長ロード
	/// player捜索を重くしない対策で、序盤にロードをいれておくほうがスムーズになる
	/// </summary>
	/// <returns></returns>
	public IEnumerator LoadLeaderUnitArea()
	{
		// Loads the hand leader's area resources ahead of time, before the area scene needs them.
		yield return StartCoroutine(LoadUnitForArea(Singleton<GlobalDataManager>.I.m_Player.CurrentDeck.HandLeaderUnit));
	}
	
	/// <summary>
	/// モデル準備（探検）
	/// </summary>
	/// <param name="unit"></param>
	/// <returns></returns>
	public IEnumerator LoadUnitForArea(UnitModel.Param unit)
	{
		// 冒険の書で使用するリソース
		List<string> paths = new List<string>();
		// Request order: the area model for the card, the right-hand weapon, the left-hand weapon
		// only for double swords, then the card's area motions.
		paths.Add( CardModel.Param.GetModelPath(unit.Card.modelId, CardModel.Param.JobStyleScene.Area));
		// 右手の武器
		paths.Add( WeaponModel.GetModelPath(unit.Weapon.weaponId, false));
		// 左手の武器
		if (unit.Card.WeaponType == Refer.WeaponType.DoubleSword) {
			paths.Add( WeaponModel.GetModelPath(unit.Weapon.weaponId, true));
		}
		// 探検モーション準備
		List<string> mpa = unit.Card.GetMotionPathArea();
		paths.AddRange(mpa);

		// All collected paths go to LoadAsync in one batch; yielding on StartCoroutine makes this
		// coroutine resume only when that inner coroutine has finished.
		yield return StartCoroutine(
			Singleton<ResourceManager>.I.LoadAsync(
				paths,
				this,
				null,
				true,
				false,
				true
			));
	}
	
	/// <summary>
	/// Loads the units inn.
	/// </summary>
	/// <returns>The units inn.</returns>
	public IEnumerator LoadUnitsInn()
	{	
		// Loads the leader through the area loader, the same as LoadLeaderUnitArea.
		yield return StartCoroutine(LoadUnitForArea(Singleton<GlobalDataManager>.I.m_Player.CurrentDeck.HandLeaderUnit));
	}


	/// <summary>
	/// 拠点
	/// </summary>
	/// <param name="units"></param>
	/// <returns></returns>
	public IEnumerator LoadUnitsForInn(List<UnitModel.Param> units)
	{
		// 拠点で使用するリソース
		List<string> paths = new List<string>();

		// For each unit: icon, icon mask, inn model, weapons, inn motions and three voices. Weapon
		// and motion paths shared by several units are added once, while icons, masks, models and
		// voices are added for every unit.
		foreach (var unit in units){
			// カードのキャラ絵 一枚 
			paths.Add( CardModel.Param.GetImagePath(CardModel.Param.ImageKind.Icon, unit.Card.cardId));
			// カードマスク
			paths.Add( CardModel.Param.GetIconMaskPath(unit.Card.cardId));
			// プレビュー(拠点) １枚
			paths.Add( CardModel.Param.GetModelPath(unit.Card.modelId, CardModel.Param.JobStyleScene.Inn));
			// 武器 一枚 両手剣なら１枚追加
			var wp = WeaponModel.GetModelPath(unit.Weapon.weaponId, false);
			if (!paths.Contains(wp)) {
				paths.Add(wp);
			}

			if (unit.Card.WeaponType == Refer.WeaponType.DoubleSword) {
				wp = WeaponModel.GetModelPath(unit.Weapon.weaponId, true);
				if (!paths.Contains(wp)) {
					paths.Add(wp);
				}
			}

			// 拠点専用モーション
			var motions = unit.Card.GetMotionPathInn();
			foreach (var m in motions){
				if (!paths.Contains(m)) {
					paths.Add(m);
				}
			}
			// Join
			paths.Add(SoundManager.GetAssetVoicePath(unit.Card.cardId, SoundManager.VoiceType.Join));
			// Attack1
			paths.Add(SoundManager.GetAssetVoicePath(unit.Card.cardId, SoundManager.VoiceType.Attack1));
			// Attack2
			paths.Add(SoundManager.GetAssetVoicePath(unit.Card.cardId, SoundManager.VoiceType.Attack2));
		}

		yield return StartCoroutine(
			Singleton<ResourceManager>.I.LoadAsync(
				paths,
				this,
				null,
				true,// ロード時間圧縮処理
				false,
				true
			));
	}

	/// <summary>
	/// 装備用カードロード
	/// </summary>
	/// <param name="unit"></param>
	/// <returns></returns>
	public IEnumerator LoadUnitForEquip(UnitModel.Param unit)
	{
		// Equip screen set for one unit: equip model, weapons and equip motions, with no images or
		// voices.
		List<string> paths = new List<string>();
		// プレビュー(装備画面) １枚
		paths.Add( CardModel.Param.GetModelPath(unit.Card.modelId, CardModel.Param.JobStyleScene.Equip));
		// 右手の武器
		paths.Add( WeaponModel.GetModelPath(unit.Weapon.weaponId, false));
		// 左手の武器
		if (unit.Card.WeaponType == Refer.WeaponType.DoubleSword) {
			paths.Add( WeaponModel.GetModelPath(unit.Weapon.weaponId, true));
		}
		// 装備画面専用モーション
		paths.AddRange(unit.Card.GetMotionPathEquip());
		
		yield return StartCoroutine(
			Singleton<ResourceManager>.I.LoadAsync(
				paths,
				this,
				null,
				true,
				false,
				true
			));
	}
	
	/// <summary>
	/// チーム編成
	/// </summary>
	/// <param name="units">Units.</param>
	public IEnumerator LoadUnitsTeamEdit(List<UnitModel.Param> units){
		
		// TeamEditシーンで使用するリソース
		List<string> paths = new List<string>();
		
		// Same per-unit pattern as the inn loader, but with team-edit models and motions; motions
		// already listed are skipped.
		foreach (UnitModel.Param unit in units){
			// カードのキャラ絵 一枚 
			paths.Add( CardModel.Param.GetImagePath(CardModel.Param.ImageKind.Icon, unit.Card.cardId));
			// カードマスク
			paths.Add( CardModel.Param.GetIconMaskPath(unit.Card.cardId));
			// プレビュー(チーム編成) １枚
			paths.Add( CardModel.Param.GetModelPath(unit.Card.modelId, CardModel.Param.JobStyleScene.TeamEdit));
			
			// 武器 一枚
			var wp = WeaponModel.GetModelPath(unit.Weapon.weaponId, false);
			if (!paths.Contains(wp)) {
				paths.Add(wp);
			}
			// 武器2枚（ダブルソードだったら）
			if (unit.Card.WeaponType == Refer.WeaponType.DoubleSword) {
				wp = WeaponModel.GetModelPath(unit.Weapon.weaponId, true);
				if (!paths.Contains(wp)) {
					paths.Add(wp);
				}
			}
			// チーム編成専用モーション
			var pt = unit.Card.GetMotionPathsTeamEdit();
			foreach (var p in pt){
				if (paths.Contains(p)) {
					continue;
				}
				paths.Add(p);
			}
		}
		
		yield return StartCoroutine(
			Singleton<ResourceManager>.I.LoadAsync(
				paths,
				this,
				null,
				true,
				false,
				true
			));
	}
	
	/// <summary>
	/// 心の版
	/// </summary>
	/// <param name="unit"></param>
	/// <returns></returns>
	public IEnumerator LoadUnitForSoulBoard(UnitModel.Param unit)
	{		
		// Soul-board set for one unit: model, weapons and soul-board motions, with no images or
		// voices.
		List<string> paths = new List<string>();
		paths.Add( CardModel.Param.GetModelPath(unit.Card.modelId, CardModel.Param.JobStyleScene.SoulBoard));
		paths.Add( WeaponModel.GetModelPath(unit.Weapon.weaponId, false));

		if (unit.Card.WeaponType == Refer.WeaponType.DoubleSword) {
			paths.Add( WeaponModel.GetModelPath(unit.Weapon.weaponId, true));
		}
		paths.AddRange(unit.Card.GetMotionPathsSoulBoard());
		
		yield return StartCoroutine(
			Singleton<ResourceManager>.I.LoadAsync(
				paths,
				this,
				null,
				true,
				false,
				true
			));
	}
	
	/// <summary>
	/// isMulti is passed through to GetMotionPathsCharaGacha, which chooses the preview motions
	/// returned for each card.
	/// </summary>
	public IEnumerator LoadUnitsCharaGacha(List<UnitModel.Param> units, bool isMulti)
	{
		List<string> paths = new List<string>();
		foreach (UnitModel.Param unit in units){
			paths.Add( CardModel.Param.GetImagePath(CardModel.Param.ImageKind.Bust, unit.Card.cardId));
			paths.Add( CardModel.Param.GetModelPath(unit.Card.modelId, CardModel.Param.JobStyleScene.Gacha));
			paths.Add( WeaponModel.GetModelPath(unit.Weapon.weaponId, false));

			if (unit.Card.WeaponType == Refer.WeaponType.DoubleSword) {
				paths.Add( WeaponModel.GetModelPath(unit.Weapon.weaponId, true));
			}
			paths.Add(SoundManager.GetAssetVoicePath (unit.Card.cardId, SoundManager.VoiceType.Join));

			// ガチャプレビュー専用モーション
			List<string> motions = unit.Card.GetMotionPathsCharaGacha(isMulti);
			foreach (var m in motions){
				if (paths.Contains(m)) {
					continue;
				}
				paths.Add(m);
			}
		}

		yield return StartCoroutine(
			Singleton<ResourceManager>.I.LoadAsync(
				paths,
				this,
				null,
				true,
				false,
				true
			));
	}	
	
	/// <summary>
	/// ガチャ結果
	/// </summary>
	/// <param name="units"></param>
	/// <returns></returns>
	public IEnumerator LoadUnitsForGachaResult(List<UnitModel.Param> units)
	{
		// Uses the default weapon for the card's weapon type rather than the unit's equipped
		// weapon.
		List<string> paths = new List<string>();
		foreach (UnitModel.Param unit in units){
			// プレビュー(ガチャ) １枚
			paths.Add( CardModel.Param.GetModelPath(unit.Card.modelId, CardModel.Param.JobStyleScene.Gacha));
			// 武器 一枚
			var wp = WeaponModel.GetModelPath(WeaponModel.GetDefaultWeapon(unit.Card.WeaponType).weaponId, false);
			if (!paths.Contains(wp)) {
				paths.Add(wp);
			}
			// 武器2枚（ダブルソードだったら）
			if (unit.Card.WeaponType == Refer.WeaponType.DoubleSword) {
				wp = WeaponModel.GetModelPath(WeaponModel.GetDefaultWeapon(unit.Card.WeaponType).weaponId, true);
				if (!paths.Contains(wp)) {
					paths.Add(wp);
				}
			}
			

			// ガチャ結果専用モーション
			List<string> motions = unit.Card.GetMotionPathsGachaResult();
			foreach (var m in motions){
				if (paths.Contains(m)) {
					continue;
				}
				paths.Add(m);
			}
		}

		yield return StartCoroutine(
			Singleton<ResourceManager>.I.LoadAsync(
				paths,
				this,
				null,
				true,
				false,
				true
			));
	}
	
	/// <summary>
	/// InGame
	/// </summary>
	/// <returns></returns>
	public IEnumerator LoadUnitsForInGame(List<UnitModel.Param> units)
	{
		// ゲーム中で使用するリソース
		List<string> paths = new List<string>();
		
		// In-game set for each unit: icon and mask, the bust image unless low-memory mode is on,
		// the special bust for the fixed card, model, weapons, card and weapon motions, and voices
		// when SE asset loading is enabled.
		foreach (var unit in units){
			// カードのキャラ絵 一枚
			paths.Add( CardModel.Param.GetImagePath(CardModel.Param.ImageKind.Icon, unit.Card.cardId));
			// カードマスク
			paths.Add( CardModel.Param.GetIconMaskPath(unit.Card.cardId));
			if (!Singleton<GlobalDataManager>.I.m_Config.isLowMemoryMode) {
				paths.Add( CardModel.Param.GetImagePath(CardModel.Param.ImageKind.Bust, unit.Card.cardId));
			}
			// 小新用の特別
			var attr = IsXiaoXinPlayer(unit.Card.cardId);
			if (attr) {
				paths.Add( CardModel.Param.GetImagePath(CardModel.Param.ImageKind.Bust_XiaoXin_LoveListItem, unit.Card.cardId));
			}
			// プレビュー(ゲーム中) １枚
			paths.Add( CardModel.Param.GetModelPath(unit.Card.modelId, CardModel.Param.JobStyleScene.InGame));
			// 武器 一枚
			paths.Add( WeaponModel.GetModelPath(unit.Weapon.weaponId, false));
			// 武器2枚（ダブルソードだったら）
			if (unit.Card.WeaponType == Refer.WeaponType.DoubleSword) {
				paths.Add( WeaponModel.GetModelPath(unit.Weapon.weaponId, true));
			}
			// ゲーム中専用モーション
			paths.AddRange(unit.Card.GetMotionPathInGame());
			paths.AddRange(unit.Weapon.GetMotionPathInGame());

			if(Singleton<GlobalDataManager>.I.m_Config.IsSEAssetLoad)
			{
				// ゲーム中で使う音声入れる
				paths.Add(SoundManager.GetAssetVoicePath (unit.Card.cardId, SoundManager.VoiceType.Attack1));
				paths.Add(SoundManager.GetAssetVoicePath (unit.Card.cardId, SoundManager.VoiceType.Attack2));
				paths.Add(SoundManager.GetAssetVoicePath (unit.Card.cardId, SoundManager.VoiceType.Appear));
				paths.Add(SoundManager.GetAssetVoicePath (unit.Card.cardId, SoundManager.VoiceType.Damage1));
				paths.Add(SoundManager.GetAssetVoicePath (unit.Card.cardId, SoundManager.VoiceType.Damage2));
				paths.Add(SoundManager.GetAssetVoicePath (unit.Card.cardId, SoundManager.VoiceType.Damage3));
				paths.Add(SoundManager.GetAssetVoicePath (unit.Card.cardId, SoundManager.VoiceType.Die));
				paths.Add(SoundManager.GetAssetVoicePath (unit.Card.cardId, SoundManager.VoiceType.Rest));
				paths.Add(SoundManager.GetAssetVoicePath (unit.Card.cardId, SoundManager.VoiceType.Return));
				paths.Add(SoundManager.GetAssetVoicePath (unit.Card.cardId, SoundManager.VoiceType.Skill));
				paths.Add(SoundManager.GetAssetVoicePath (unit.Card.cardId, SoundManager.VoiceType.Start));
				paths.Add(SoundManager.GetAssetVoicePath (unit.Card.cardId, SoundManager.VoiceType.Win));
				// The Bath voice is requested when the stage has hot springs, and also when no
				// InGameManager exists yet.
				if (!Singleton<InGameManager>.IsValid() || Singleton<InGameManager>.I.existHotSprings)
				{
					paths.Add(SoundManager.GetAssetVoicePath (unit.Card.cardId, SoundManager.VoiceType.Bath));
				}
			}
		}

		yield return StartCoroutine(
			Singleton<ResourceManager>.I.LoadAsync(
				paths,
				this,
				null,
				true,
				false,
				true
			));
	}
	
	/// <summary>
	/// クエスト内ヘルパーリソース
	/// </summary>
	/// <returns>The async friend unit.</returns>
	public IEnumerator LoadAsyncFriendUnit()
	{
		// Without a helper unit the coroutine ends at once and loads nothing.
		if (Singleton<GlobalDataManager>.I.m_Helper == null) {
			yield break;
		}
		// The helper's card drives the images, model, motions and voices below, while the helper's
		// weapon drives the weapon models and weapon motions.
		var card = Singleton<GlobalDataManager>.I.m_Helper.Card;
 
		// クエスト
		List<string> paths = new List<string>();
		// カードのキャラ絵 一枚 しおりに使ってる
		paths.Add( CardModel.Param.GetImagePath(CardModel.Param.ImageKind.Icon, card.cardId));
		// カードマスク
		paths.Add( CardModel.Param.GetIconMaskPath(card.cardId));
		// キャラクターモデル
		paths.Add( CardModel.Param.GetModelPath(card.modelId, CardModel.Param.JobStyleScene.InGame));
		// 右手武器
		paths.Add( WeaponModel.GetModelPath(Singleton<GlobalDataManager>.I.m_Helper.Weapon.weaponId, false));
		// 左手武器
		if (Singleton<GlobalDataManager>.I.m_Helper.Weapon.WeaponType == Refer.WeaponType.DoubleSword) {
			paths.Add( WeaponModel.GetModelPath(Singleton<GlobalDataManager>.I.m_Helper.Weapon.weaponId, true));
		}
		// ゲーム中モーション
		paths.AddRange(card.GetMotionPathInGame());
		// 武器専用モーション
		var weapon = Singleton<GlobalDataManager>.I.m_Helper.Weapon;
		paths.AddRange(weapon.GetMotionPathInGame());

		if(Singleton<GlobalDataManager>.I.m_Config.IsSEAssetLoad)
		{
			// ゲーム中で使う音声入れる
			paths.Add(SoundManager.GetAssetVoicePath (card.cardId, SoundManager.VoiceType.Attack1));
			paths.Add(SoundManager.GetAssetVoicePath (card.cardId, SoundManager.VoiceType.Attack2));
			paths.Add(SoundManager.GetAssetVoicePath (card.cardId, SoundManager.VoiceType.Appear));
			paths.Add(SoundManager.GetAssetVoicePath (card.cardId, SoundManager.VoiceType.Damage1));
			paths.Add(SoundManager.GetAssetVoicePath (card.cardId, SoundManager.VoiceType.Damage2));
			paths.Add(SoundManager.GetAssetVoicePath (card.cardId, SoundManager.VoiceType.Damage3));
			paths.Add(SoundManager.GetAssetVoicePath (card.cardId, SoundManager.VoiceType.Die));
			paths.Add(SoundManager.GetAssetVoicePath (card.cardId, SoundManager.VoiceType.Rest));
			paths.Add(SoundManager.GetAssetVoicePath (card.cardId, SoundManager.VoiceType.Return));
			paths.Add(SoundManager.GetAssetVoicePath (card.cardId, SoundManager.VoiceType.Skill));
			paths.Add(SoundManager.GetAssetVoicePath (card.cardId, SoundManager.VoiceType.Start));
			paths.Add(SoundManager.GetAssetVoicePath (card.cardId, SoundManager.VoiceType.Win));
			if (!Singleton<InGameManager>.IsValid() || Singleton<InGameManager>.I.existHotSprings)
			{
				paths.Add(SoundManager.GetAssetVoicePath (card.cardId, SoundManager.VoiceType.Bath));
			}
		}
		
		yield return StartCoroutine(
			Singleton<ResourceManager>.I.LoadAsync(
				paths,
				this,
				null,
				true,
				false,
				true
			));
	}

	/// <summary>
	/// ポータルロビー専用ロード
	/// </summary>
	/// <returns></returns>
	public IEnumerator LoadUnitForPortalLobby(UnitModel.Param unit)
	{
		List<string> paths = new List<string>();
		// プレビュー(ポータルロビー) １枚
		paths.Add( CardModel.Param.GetModelPath(unit.Card.modelId, CardModel.Param.JobStyleScene.Portal));
		// 右手の武器
		paths.Add( WeaponModel.GetModelPath(unit.Weapon.weaponId, false));
		// 左手の武器
		if (unit.Card.WeaponType == Refer.WeaponType.DoubleSword) {
			paths.Add( WeaponModel.GetModelPath(unit.Weapon.weaponId, true));
		}
		if(Singleton<GlobalDataManager>.I.m_Config.IsSEAssetLoad)
		{
			paths.Add(SoundManager.GetAssetVoicePath(unit.Card.cardId, SoundManager.VoiceType.Greet1));
			paths.Add(SoundManager.GetAssetVoicePath(unit.Card.cardId, SoundManager.VoiceType.Greet2));
			paths.Add(SoundManager.GetAssetVoicePath(unit.Card.cardId, SoundManager.VoiceType.Greet3));
			paths.Add(SoundManager.GetAssetVoicePath(unit.Card.cardId, SoundManager.VoiceType.Greet4));
			paths.Add(SoundManager.GetAssetVoicePath(unit.Card.cardId, SoundManager.VoiceType.Greet5));
			paths.Add(SoundManager.GetAssetVoicePath(unit.Card.cardId, SoundManager.VoiceType.Happy));
		}

		// ポータルロビー専用モーション
		paths.AddRange(unit.Card.GetMotionPathsPortalLobby());

		yield return StartCoroutine(
			Singleton<ResourceManager>.I.LoadAsync(
				paths,
				this,
				null,
				true,
				false,
				true
			));
	}
	
	/// <summary>
	/// クエスト内キャラクターロード
	/// </summary>
	/// <returns>The async portal unit.</returns>
	public IEnumerator LoadAsyncPortalUnit()
	{
		// クエスト
		List<string> paths = new List<string>();
		// One unit for each connected client; null slots in ClientList are skipped.
		foreach (CoopManager.ClientInfo info in Singleton<CoopManager>.I.ClientList){
			if (info == null) {
				continue;
			}
			var card = info.UnitParam.Card;

			// カードのキャラ絵 一枚 しおりに使ってる
			paths.Add( CardModel.Param.GetImagePath(CardModel.Param.ImageKind.Icon, card.cardId));
			// カードマスク
			paths.Add( CardModel.Param.GetIconMaskPath(card.cardId));
			// キャラクターモデル
			paths.Add( CardModel.Param.GetModelPath(card.modelId, CardModel.Param.JobStyleScene.InGame));
			// 右手武器
			paths.Add( WeaponModel.GetModelPath(info.UnitParam.Weapon.weaponId, false));
			// 左手武器
			if (info.UnitParam.Weapon.WeaponType == Refer.WeaponType.DoubleSword) {
				paths.Add( WeaponModel.GetModelPath(info.UnitParam.Weapon.weaponId, true));
			}
			// ゲーム中モーション
			paths.AddRange(card.GetMotionPathInGame());
			// 武器専用モーション
			var weapon = info.UnitParam.Weapon;
			paths.AddRange(weapon.GetMotionPathInGame());
			// 表情モーション
			paths.AddRange(card.GetMotionEmotionPaths(CardModel.Param.JobStyleScene.InGame));

			if(Singleton<GlobalDataManager>.I.m_Config.IsSEAssetLoad)
			{
				paths.Add(SoundManager.GetAssetVoicePath (card.cardId, SoundManager.VoiceType.Attack1));
				paths.Add(SoundManager.GetAssetVoicePath (card.cardId, SoundManager.VoiceType.Attack2));
				paths.Add(SoundManager.GetAssetVoicePath (card.cardId, SoundManager.VoiceType.Appear));
				paths.Add(SoundManager.GetAssetVoicePath (card.cardId, SoundManager.VoiceType.Damage1));
				paths.Add(SoundManager.GetAssetVoicePath (card.cardId, SoundManager.VoiceType.Damage2));
				paths.Add(SoundManager.GetAssetVoicePath (card.cardId, SoundManager.VoiceType.Damage3));
				paths.Add(SoundManager.GetAssetVoicePath (card.cardId, SoundManager.VoiceType.Die));
				paths.Add(SoundManager.GetAssetVoicePath (card.cardId, SoundManager.VoiceType.Rest));
				paths.Add(SoundManager.GetAssetVoicePath (card.cardId, SoundManager.VoiceType.Return));
				paths.Add(SoundManager.GetAssetVoicePath (card.cardId, SoundManager.VoiceType.Skill));
				paths.Add(SoundManager.GetAssetVoicePath (card.cardId, SoundManager.VoiceType.Start));
				paths.Add(SoundManager.GetAssetVoicePath (card.cardId, SoundManager.VoiceType.Win));
				paths.Add (SoundManager.GetAssetVoicePath(card.cardId, SoundManager.VoiceType.Greet1));
				paths.Add (SoundManager.GetAssetVoicePath(card.cardId, SoundManager.VoiceType.Greet2));
				paths.Add (SoundManager.GetAssetVoicePath(card.cardId, SoundManager.VoiceType.Greet3));
				paths.Add (SoundManager.GetAssetVoicePath(card.cardId, SoundManager.VoiceType.Greet4));
				paths.Add (SoundManager.GetAssetVoicePath(card.cardId, SoundManager.VoiceType.Greet5));
				paths.Add (SoundManager.GetAssetVoicePath(card.cardId, SoundManager.VoiceType.Happy));
				paths.Add (SoundManager.GetAssetVoicePath(card.cardId, SoundManager.VoiceType.Sad));
				if (!Singleton<InGameManager>.IsValid() || Singleton<InGameManager>.I.existHotSprings)
				{
					paths.Add(SoundManager.GetAssetVoicePath (card.cardId, SoundManager.VoiceType.Bath));
				}
			}
		}
		
		yield return StartCoroutine(
			Singleton<ResourceManager>.I.LoadAsync(
				paths,
				this,
				null,
				true,
				false,
				true
			));
	}
	
	/// <summary>
	/// クエスト内キャラクターロード（共闘２人分
	/// </summary>
	/// <returns>The async portal unit.</returns>
	public IEnumerator LoadAsyncCoop2pUnit()
	{
		// クエスト
		List<string> paths = new List<string>();
		foreach (CoopManager.ClientInfo info in Singleton<CoopManager>.I.ClientList){
			if (info == null) {
				continue;
			}

			// A client may bring several units here, so paths are gathered for every unit of every
			// client.
			foreach (UnitModel.Param unit in info.UnitParams){
				var card = unit.Card;
				// カードのキャラ絵 一枚 しおりに使ってる
				paths.Add( CardModel.Param.GetImagePath(CardModel.Param.ImageKind.Icon, card.cardId));
				// カードマスク
				paths.Add( CardModel.Param.GetIconMaskPath(card.cardId));
				// キャラクターモデル
				paths.Add( CardModel.Param.GetModelPath(card.modelId, CardModel.Param.JobStyleScene.InGame));
				// 右手武器
				paths.Add( WeaponModel.GetModelPath(unit.Weapon.weaponId, false));
				// 左手武器
				if (unit.Card.WeaponType == Refer.WeaponType.DoubleSword) {
					paths.Add( WeaponModel.GetModelPath(unit.Weapon.weaponId, true));
				}
				// ゲーム中モーション
				paths.AddRange(card.GetMotionPathInGame());
				// 武器専用モーション
				var weapon = unit.Weapon;
				paths.AddRange(weapon.GetMotionPathInGame());
				// 表情モーション
				paths.AddRange(card.GetMotionEmotionPaths(CardModel.Param.JobStyleScene.InGame));

				if(Singleton<GlobalDataManager>.I.m_Config.IsSEAssetLoad)
				{
				paths.Add(SoundManager.GetAssetVoicePath (card.cardId, SoundManager.VoiceType.Attack1));
				paths.Add(SoundManager.GetAssetVoicePath (card.cardId, SoundManager.VoiceType.Attack2));
				paths.Add(SoundManager.GetAssetVoicePath (card.cardId, SoundManager.VoiceType.Appear));
				paths.Add(SoundManager.GetAssetVoicePath (card.cardId, SoundManager.VoiceType.Damage1));
				paths.Add(SoundManager.GetAssetVoicePath (card.cardId, SoundManager.VoiceType.Damage2));
				paths.Add(SoundManager.GetAssetVoicePath (card.cardId, SoundManager.VoiceType.Damage3));
				paths.Add(SoundManager.GetAssetVoicePath (card.cardId, SoundManager.VoiceType.Die));
				paths.Add(SoundManager.GetAssetVoicePath (card.cardId, SoundManager.VoiceType.Rest));
				paths.Add(SoundManager.GetAssetVoicePath (card.cardId, SoundManager.VoiceType.Return));
				paths.Add(SoundManager.GetAssetVoicePath (card.cardId, SoundManager.VoiceType.Skill));
				paths.Add(SoundManager.GetAssetVoicePath (card.cardId, SoundManager.VoiceType.Start));
				paths.Add(SoundManager.GetAssetVoicePath (card.cardId, SoundManager.VoiceType.Win));
				paths.Add (SoundManager.GetAssetVoicePath(card.cardId, SoundManager.VoiceType.Greet1));
				paths.Add (SoundManager.GetAssetVoicePath(card.cardId, SoundManager.VoiceType.Greet2));
				paths.Add (SoundManager.GetAssetVoicePath(card.cardId, SoundManager.VoiceType.Greet3));
				paths.Add (SoundManager.GetAssetVoicePath(card.cardId, SoundManager.VoiceType.Greet4));
				paths.Add (SoundManager.GetAssetVoicePath(card.cardId, SoundManager.VoiceType.Greet5));
				paths.Add (SoundManager.GetAssetVoicePath(card.cardId, SoundManager.VoiceType.Happy));
				paths.Add (SoundManager.GetAssetVoicePath(card.cardId, SoundManager.VoiceType.Sad));
				if (!Singleton<InGameManager>.IsValid() || Singleton<InGameManager>.I.existHotSprings)
				{
					paths.Add(SoundManager.GetAssetVoicePath (card.cardId, SoundManager.VoiceType.Bath));
				}
				}
			}
		}
		
		yield return StartCoroutine(
			Singleton<ResourceManager>.I.LoadAsync(
				paths,
				this,
				null,
				true,
				false,
				true
			));
	}
	/// <summary>
	/// Loads the unit prefabs.
	/// </summary>
	/// <returns>The unit prefabs.</returns>
	/// <param name="cards">Cards.</param>
	/// <param name="onComplete">On complete.</param>
	public IEnumerator LoadJoinCardModels(List<CardModel.Param> cards, System.Action onComplete)
	{
		// クエスト
		List<string> paths = new List<string>();
		foreach (CardModel.Param card in cards){
			// カードのキャラ絵 しおりに使ってる
			paths.Add( CardModel.Param.GetImagePath(CardModel.Param.ImageKind.Icon, card.cardId));
			// カードマスク
			paths.Add( CardModel.Param.GetIconMaskPath(card.cardId));
			// キャラクターモデル
			paths.Add( CardModel.Param.GetModelPath(card.modelId, CardModel.Param.JobStyleScene.Portal));
			// 右手武器
			WeaponModel.Param defaultWeapon = WeaponModel.GetDefaultWeapon(card.WeaponType);
			// Join previews use the default weapon for the card's weapon type, and the left-hand
			// weapon follows the default weapon's own type.
			paths.Add( WeaponModel.GetModelPath(defaultWeapon.weaponId, false));
			// 左手武器
			if (defaultWeapon.WeaponType == Refer.WeaponType.DoubleSword) {
				paths.Add( WeaponModel.GetModelPath(defaultWeapon.weaponId, true));
			}
			// 参加画面モーション
			paths.AddRange(card.GetMotionPathsJoin());
		}

		// onComplete is invoked from LoadAsync's completion callback, ignoring the result it
		// receives; a null onComplete is allowed.
		yield return StartCoroutine(
			Singleton<ResourceManager>.I.LoadAsync(
				paths,
				this,
				res => {
					if (onComplete != null) {
						onComplete();
					}
				},
				true,
				false,
				true
			));
	}

	/// <summary>
	/// Loads the unit prefabs.
	/// </summary>
	/// <returns>The unit prefabs.</returns>
	/// <param name="cards">Cards.</param>
	/// <param name="onComplete">On complete.</param>
	public IEnumerator LoadEvolCardModels(List<CardModel.Param> cards, System.Action onComplete)
	{
		// クエスト
		List<string> paths = new List<string>();
		foreach (CardModel.Param card in cards){
			// カードのキャラ絵 しおりに使ってる
			paths.Add( CardModel.Param.GetImagePath(CardModel.Param.ImageKind.Icon, card.cardId));
			// カードマスク
			paths.Add( CardModel.Param.GetIconMaskPath(card.cardId));
			// キャラクターモデル
			paths.Add( CardModel.Param.GetModelPath(card.modelId, CardModel.Param.JobStyleScene.Evolu));
			// 右手武器
			WeaponModel.Param defaultWeapon = WeaponModel.GetDefaultWeapon(card.WeaponType);
			paths.Add( WeaponModel.GetModelPath(defaultWeapon.weaponId, false));
			// 左手武器
			if (defaultWeapon.WeaponType == Refer.WeaponType.DoubleSword) {
				paths.Add( WeaponModel.GetModelPath(defaultWeapon.weaponId, true));
			}
            // 音声
            string[] assets = SoundManager.GetAssetVoicePaths(card.cardId);
            // Every voice path returned for the card is requested.
            paths.AddRange(assets);
		}

		yield return StartCoroutine(
			Singleton<ResourceManager>.I.LoadAsync(
				paths,
				this,
				res => {
					if (onComplete != null) {
						onComplete();
					}
				},
				true,
				false,
				true
			));
	}

	/// <summary>
	/// Loads the unit prefabs.
	/// </summary>
	/// <returns>The unit prefabs.</returns>
	/// <param name="cards">Cards.</param>
	/// <param name="onComplete">On complete.</param>
	public IEnumerator LoadTownCardModels(List<CardModel.Param> cards, System.Action onComplete)
	{
		// クエスト
		List<string> paths = new List<string>();
		foreach (CardModel.Param card in cards){
			// カードのキャラ絵 しおりに使ってる
			paths.Add( CardModel.Param.GetImagePath(CardModel.Param.ImageKind.Icon, card.cardId));
			// カードマスク
			paths.Add( CardModel.Param.GetIconMaskPath(card.cardId));
			// キャラクターモデル
			paths.Add( CardModel.Param.GetModelPath(card.modelId, CardModel.Param.JobStyleScene.Town));
			// タウンのモーション
			List<string> motions = card.GetMotionPathsForTown();
			foreach (string m in motions){
				if (paths.Contains(m)) {
					continue;
				}
				paths.Add(m);
			}
			// Town and emotion motions are merged into paths without duplicates; the six greeting
			// and happy voices are added for every card.
			motions = card.GetMotionEmotionPaths(CardModel.Param.JobStyleScene.Town);
			foreach (string m in motions){
				if (paths.Contains(m)) {
					continue;
				}
				paths.Add(m);
			}
			
			paths.Add(SoundManager.GetAssetVoicePath (card.cardId, SoundManager.VoiceType.Greet1));
			paths.Add(SoundManager.GetAssetVoicePath (card.cardId, SoundManager.VoiceType.Greet2));
			paths.Add(SoundManager.GetAssetVoicePath (card.cardId, SoundManager.VoiceType.Greet3));
			paths.Add(SoundManager.GetAssetVoicePath (card.cardId, SoundManager.VoiceType.Greet4));
			paths.Add(SoundManager.GetAssetVoicePath (card.cardId, SoundManager.VoiceType.Greet5));
			paths.Add(SoundManager.GetAssetVoicePath (card.cardId, SoundManager.VoiceType.Happy));
		}
		
		yield return StartCoroutine(
			Singleton<ResourceManager>.I.LoadAsync(
				paths,
				this,
				res => {
					if (onComplete != null) {
						onComplete();
					}
				},
				true,
				false,
				true
			));
	}
	/// <summary>
	/// 進化演出用モーション
	/// </summary>
	/// <param name="player">Player card.</param>
	/// <param name="evolution_card">Evolution card.</param>
	public IEnumerator LoadEvolutionMotion(CardModel.Param player, CardModel.Param evolution_card)
	{
		// Motions for the evolving player card and for the evolution result card are requested in
		// one batch.
		List<string> paths = new List<string>();

		paths.AddRange(player.GetMotionPathsForEvolutionPlayer());
		paths.AddRange(evolution_card.GetMotionPathsForEvolution());
		
		yield return StartCoroutine(
			Singleton<ResourceManager>.I.LoadAsync(
				paths,
				this,
				null,
				true,
				false,
				true
			));
	}
	
	/// <summary>
	/// Single-card variant that requests only the second-evolution motions.
	/// </summary>
	public IEnumerator LoadSecondEvolvMotion(
		CardModel.Param evolCard)
	{
		List<string> paths = new List<string>();
		
		paths.AddRange(evolCard.GetMotionPathsForSecondEvolution());
		
		yield return StartCoroutine
			(Singleton<ResourceManager>.I.LoadAsync
				(paths, this, null, true, false, true));
	}
	
	/// <summary>
	/// Loads the gacha all chara.
	/// </summary>
	/// <returns>The gacha all chara.</returns>
	/// <param name="gacha">Gacha.</param>
	/// <param name="onComplete">On complete.</param>
	public void RequestLoadGachaAllChara(GachaInfoModel.Param gacha, System.Action<AssetsModel> onComplete)
	{
		// Starts the coroutine on this manager and returns at once; onComplete receives the
		// AssetsModel that LoadAsync produces.
		StartCoroutine(LoadGachaAllChara(gacha, onComplete));
	}
	public IEnumerator LoadGachaAllChara(GachaInfoModel.Param gacha, System.Action<AssetsModel> onComplete)
	{
		List<string> paths = new List<string>();
		foreach(GachaMaster gm in gacha.gachaMasterList) {
			foreach(GachaMaster.CardAd c in gm.cardAds) {
				var p = CardModel.Param.GetImagePath(CardModel.Param.ImageKind.Bust, c.cId);
				// The bust path doubles as a marker for cards already seen: model, weapons and
				// motions are added only for the first occurrence of a card ID, while the Appear
				// voice path is added for every occurrence.
				if (!paths.Contains(p)) {
					paths.Add(p);
					// モデルデータ
					paths.Add(CardModel.Param.GetModelPath(c.cId, CardModel.Param.JobStyleScene.Gacha));
					// 武器
					WeaponModel.Param defaultWeapon = WeaponModel.GetDefaultWeapon(c.WeaponType());
					paths.Add( WeaponModel.GetModelPath(defaultWeapon.weaponId, false));
					// 左手武器
					if (defaultWeapon.WeaponType == Refer.WeaponType.DoubleSword) {
						paths.Add( WeaponModel.GetModelPath(defaultWeapon.weaponId, true));
					}

					// 必要なモーションのパスを取得して、ロードリストに入れる
					var cmp= new CardModel.Param();
					cmp.cardId = c.cId;
					// A throwaway CardModel.Param carries only the card ID and a motion type taken
					// from the digit at 10^7: card ID 31234567 gives 31234567 / 10000000 % 10 = 3.
					cmp.motionType = cmp.cardId / 10000000 % 10;
					paths.AddRange(cmp.GetMotionPathsGachaPreview());
				}
				paths.Add(SoundManager.GetAssetVoicePath (c.cId, SoundManager.VoiceType.Appear));
			}
		}

		yield return StartCoroutine(
			Singleton<ResourceManager>.I.LoadAsync(
				paths,
				this,
				onComplete,
				true,
				false,
				true
			));
	}

	public void RequestLoadGodGachaAllChara(
		List<GodGachaMaster> gacha,
		System.Action<AssetsModel> onComplete)
	{
		// Starts the coroutine on this manager and returns at once.
		StartCoroutine(LoadGodGachaAllChara(gacha, onComplete));
	}
	public IEnumerator LoadGodGachaAllChara(
		List<GodGachaMaster> gacha,
		System.Action<AssetsModel> onComplete)
	{
		List<string> paths = new List<string>();
		foreach (GodGachaMaster gm in gacha) {
			foreach (var pl in gm.pools) {
				foreach (GodGachaMaster.GachaPool.GachaCard c in pl.items) {
					GachaMaster.CardAd card = c.item;
					var p = CardModel.Param.GetImagePath(CardModel.Param.ImageKind.Bust, card.cId);
					// Same first-seen rule as LoadGachaAllChara. Here the weapon type is the digit
					// at 10^5 of the card ID: 31234567 / 100000 = 312, and 312 % 10 = 2.
					if (!paths.Contains (p)) {
						paths.Add (p);
						// モデルデータ
						paths.Add (CardModel.Param.GetModelPath (card.cId, CardModel.Param.JobStyleScene.Gacha));
						// 武器
						WeaponModel.Param defaultWeapon = WeaponModel.GetDefaultWeapon ((Refer.WeaponType)(card.cId / 100000 % 10));
						paths.Add (WeaponModel.GetModelPath (defaultWeapon.weaponId, false));
						// 左手武器
						if (defaultWeapon.WeaponType == Refer.WeaponType.DoubleSword) {
							paths.Add (WeaponModel.GetModelPath (defaultWeapon.weaponId, true));
						}

						var cmp = new CardModel.Param ();
						cmp.cardId = card.cId;
						cmp.motionType = cmp.cardId / 10000000 % 10;
						paths.AddRange (cmp.GetMotionPathsGachaPreview ());
					}
					paths.Add (SoundManager.GetAssetVoicePath (card.cId, SoundManager.VoiceType.Appear));
				}
			}
		}
		yield return StartCoroutine (Singleton<ResourceManager>.I.LoadAsync (paths, this, onComplete, true, false, true));
	}

	/// <summary>
	/// Loads the gacha first chara.
	/// </summary>
	/// <returns>The gacha first chara.</returns>
	/// <param name="gacha">Gacha.</param>
	/// <param name="onComplete">On complete.</param>
	public void RequestLoadGachaFirstChara(GachaInfoModel.Param gacha, System.Action<AssetsModel> onComplete)
	{
		// Starts the coroutine on this manager and returns at once.
		StartCoroutine(LoadGachaFirstChara(gacha, onComplete));
	}
	public IEnumerator LoadGachaFirstChara(GachaInfoModel.Param gacha, System.Action<AssetsModel> onComplete)
	{
		List<string> paths = new List<string>();
		foreach(GachaMaster gm in gacha.gachaMasterList) {
			// Only the first card of each master list is loaded, and only its bust, model and
			// Appear voice; no weapons or motions are requested.
			if (gm.cardAds.Count > 0) {
				GachaMaster.CardAd c  = gm.cardAds[0];
				var p = CardModel.Param.GetImagePath(CardModel.Param.ImageKind.Bust, c.cId);
				if (!paths.Contains(p)) {
					paths.Add(p);
					paths.Add(CardModel.Param.GetModelPath(c.cId, CardModel.Param.JobStyleScene.Gacha));
				}
				paths.Add(SoundManager.GetAssetVoicePath (c.cId, SoundManager.VoiceType.Appear));
			}
		}
		
		yield return StartCoroutine(
			Singleton<ResourceManager>.I.LoadAsync(
				paths,
				this,
				onComplete,
				true,
				false,
				true
			));
	}

	/// <summary>
	/// Loads the gacha chara.
	/// </summary>
	/// <returns>The gacha chara.</returns>
	/// <param name="cardId">Card identifier.</param>
	/// <param name="onComplete">On complete.</param>
	public void RequestLoadGachaChara(int cardId, System.Action<AssetsModel> onComplete)
	{
		// Starts the coroutine on this manager and returns at once.
		StartCoroutine(LoadGachaChara(cardId, onComplete));
	}
	public IEnumerator LoadGachaChara(int cardId, System.Action<AssetsModel> onComplete)
	{
		List<string> paths = new List<string>();
		// The special card gets the Bust3 image instead of the normal bust.
		CardModel.Param.ImageKind imgKind = IsXiaoXinPlayer(cardId) ? CardModel.Param.ImageKind.Bust3 : CardModel.Param.ImageKind.Bust;
		paths.Add(CardModel.Param.GetImagePath(imgKind, cardId));
		paths.Add(CardModel.Param.GetModelPath(cardId, CardModel.Param.JobStyleScene.Gacha));
		paths.Add(SoundManager.GetAssetVoicePath (cardId, SoundManager.VoiceType.Appear));

		yield return StartCoroutine(
			Singleton<ResourceManager>.I.LoadAsync(
				paths,
				this,
				onComplete,
				true,
				false,
				true
			));
	}

	/// <summary>
	/// Project:CuteQuest
	/// Scene:Town
	/// 大工
	/// </summary>
	/// <returns></returns>
	public IEnumerator LoadCarpenter()
	{
		var paths = new List<string>();
		// Monster 80's animations are loaded first in their own batch, then its model in a second
		// batch.
		paths.Add(AssetModel.Monster.GetAssetPath(80));
		
		//大工アニメ
		yield return StartCoroutine(LoadAsyncMonsterAnimations(80));

		yield return StartCoroutine(
			Singleton<ResourceManager>.I.LoadAsync(
				paths,
				this,
				null,
				true,
				false,
				true
			));
	}

	/// <summary>
	/// 人型モンスターのモーションのみロード
	/// </summary>
	/// <param name="monsterId"></param>
	/// <returns></returns>
	public IEnumerator LoadMotionsEnemyHuman(int monsterId)
	{
		var paths = new List<string>();
		// Reads MonsterTable through the indexer, so monsterId must exist. The temporary card is
		// filled much as SetupHumanMonster fills its unit: model ID as card ID, motion type from
		// the digit at 10^7, and up to four table skills copied into asId1, asId2, asExtId1 and
		// asExtId2 in list order.
		var monsterData = MonsterTable.Datas[monsterId];

		int modelId = monsterData.modelId;
		CardModel.Param card = new CardModel.Param();
		card.cardId = modelId;
		card.comboNum = 1;
		card.motionType = card.cardId / 10000000 % 10;

		if (monsterData.skills.Count > 0) {
			card.asId1 = monsterData.skills[0];
		}
		if (monsterData.skills.Count > 1) {
			card.asId2 = monsterData.skills[1];
		}
		if (monsterData.skills.Count > 2) {
			card.asExtId1 = monsterData.skills[2];
		}
		if (monsterData.skills.Count > 3) {
			card.asExtId2 = monsterData.skills[3];
		}

		paths.AddRange(card.GetMotionPathInGame());
		
		// 送迎イベント
		if (modelId == 20600000)
		{
			// That one model also needs the sitting event motion.
			paths.Add(card.GetMotionPathEventSitting());
		}

		yield return StartCoroutine(
			Singleton<ResourceManager>.I.LoadAsync(
				paths,
				this,
				null,
				true,
				false,
				true
			));
	}
	

	/// <summary>
	/// モンスターアニメーションのロード
	/// </summary>
	/// <param name="monsterId">Monster identifier.</param>
	public IEnumerator LoadAsyncMonsterAnimations(int monsterId)
	{
		var paths = new List<string>();

		// Reads monsterMotions through the indexer, so monsterId must have an entry; repeated
		// motion names collapse to a single path.
		foreach (string name in Singleton<GlobalDataManager>.I.monsterMotions[monsterId]) {
			string path = AssetModel.Monster.GetMotionAssetPath(monsterId, "anm_" + name);
			if (!paths.Contains(path)) {
				paths.Add(path);
			}
		}
		yield return StartCoroutine(
			Singleton<ResourceManager>.I.LoadAsync(
				paths,
				this,
				null,
				true,// ロード時間圧縮処理
				false,
				true
			));
	}
	

	#endregion

	/// <summary>
	/// プレイヤーのプレハブ取得
	/// </summary>
	/// <param name="modelId"></param>
	/// <returns></returns>
	public Object LoadPlayerPrefab(int modelId, CardModel.Param.JobStyleScene scene)
	{
		// The path comes from the same GetModelPath the loaders use for each scene variant.
		string folderPath = CardModel.Param.GetModelPath(modelId, scene);

		Object prefab = Singleton<ResourceManager>.I.Load(folderPath);

		return prefab;
	}

	/// <summary>
	/// アイコン拡大
	/// </summary>
	/// <param name="cardId"></param>
	/// <param name="motionType"></param>
	/// <param name="onComplete"></param>
	public void RequestLoadIconDetailChara(int cardId, int motionType, System.Action<AssetsModel> onComplete)
	{
		// Starts the coroutine on this manager and returns at once.
		StartCoroutine(LoadIconDetailChara(cardId, motionType, onComplete));
	}
	public IEnumerator LoadIconDetailChara(int cardId, int motionType, System.Action<AssetsModel> onComplete)
	{
		List<string> paths = new List<string>();
		//アセットで
		WeaponModel.Param defText = WeaponModel.GetDefaultWeapon((Refer.WeaponType)(cardId / 100000 % 10));
		// The default weapon type comes from the card ID's digit at 10^5, as in
		// LoadGodGachaAllChara; only the right-hand weapon is requested.
		paths.Add(WeaponModel.GetModelPath(defText.weaponId, false));
		paths.Add(CardModel.Param.GetModelPath(cardId, CardModel.Param.JobStyleScene.None));

		CardModel.Param cmp = new CardModel.Param ();
		cmp.cardId = cardId;
		// motionType comes from the caller instead of being derived from the ID, and the
		// soul-board motions are reused for the icon detail view.
		cmp.motionType = motionType;
		paths.AddRange(cmp.GetMotionPathsSoulBoard());
		
		yield return StartCoroutine(
			Singleton<ResourceManager>.I.LoadAsync(
				paths,
				this,
				onComplete,
				true,
				false,
				true
			));
	}

	/// <summary>
	/// 喫茶店
	/// </summary>
	/// <param name="units"></param>
	/// <returns></returns>
	public IEnumerator LoadUnitsForCoffeeBar(List<UnitModel.Param> units)
	{
		List<string> paths = new List<string>();

		foreach (var unit in units){
			// プレビュー(喫茶店) １枚
			paths.Add( CardModel.Param.GetModelPath(unit.Card.modelId, CardModel.Param.JobStyleScene.None));
			// 武器
			var wp = WeaponModel.GetModelPath(unit.Weapon.weaponId, false);
			// For double swords the left-hand weapon is added unconditionally, before the
			// right-hand one, and only the right-hand path is checked for duplicates.
			if (unit.Weapon.WeaponType == Refer.WeaponType.DoubleSword) {
				paths.Add( WeaponModel.GetModelPath(unit.Weapon.weaponId, true));
			}
			if (!paths.Contains(wp)) {
				paths.Add(wp);
			}
			paths.Add(SoundManager.GetAssetVoicePath(unit.Card.cardId, SoundManager.VoiceType.Happy));

			// 喫茶店専用モーション
			List<string> motions = unit.Card.GetMotionPathCoffeeBar();
			foreach (var m in motions){
				if (paths.Contains(m)) {
					continue;
				}
				paths.Add(m);
			}
		}

		yield return StartCoroutine(
			Singleton<ResourceManager>.I.LoadAsync(
				paths,
				this,
				null,
				true,
				false,
				true
			));
	}

	/// <summary>
	/// 合成画面
	/// </summary>
	/// <param name="cardDebris"></param>
	/// <returns></returns>
	public IEnumerator LoadUnitForDebrisSynthesis(DebrisCardModel cardDebris)
	{
		List<string> paths = new List<string>();
		// The model path comes from the debris card itself, while the weapons and soul-board
		// motions come from its unit.
		paths.Add(cardDebris.GetModelPath());
		paths.Add( WeaponModel.GetModelPath(cardDebris.Unit.Weapon.weaponId, false));

		if (cardDebris.Unit.Weapon.WeaponType == Refer.WeaponType.DoubleSword) {
			paths.Add( WeaponModel.GetModelPath(cardDebris.Unit.Weapon.weaponId, true));
		}
		paths.AddRange(cardDebris.Unit.Card.GetMotionPathsSoulBoard());

		yield return StartCoroutine(
			Singleton<ResourceManager>.I.LoadAsync(
				paths,
				this,
				null,
				true,
				false,
				true
			));
	}

	/// <summary>
	/// 野良プレイヤーキャラ生成
	/// </summary>
	/// <param name="popPosition"></param>
	/// <param name="popRotation"></param>
	public Character PopUserPlayer<T>(UnitModel.Param unit, Vector3 popPosition, Quaternion popRotation) where T : Component
	{
		// A null unit gives null before anything is created.
		if (unit == null) {
			return null;
		}
		
		Player player = null;
		player = CreatePlayer(unit.Card.modelId, popPosition, popRotation, CardModel.Param.JobStyleScene.InGame);
		// CreatePlayer's result is used directly, so this needs a found prefab and Init's
		// FriendRoot.
		player.myTransform.parent = FriendRoot.transform;
		player.name = "Player";
		player.gameObject.layer = LayerMask.NameToLayer("Player");
		player.SetupParameterFromUnitModel(unit);

		// In a quest the player joins the user team reported by InGameManager; elsewhere it gets
		// team 0.
		if(Singleton<InGameManager>.IsValid())
		{
			player.TeamID = Singleton<InGameManager>.I.UserTeamId;
		}
		else
		{
			player.TeamID = 0;
		}

		player.SetupHpBar();

		// T is the caller-chosen component, added after the parameters and HP bar are set up.
		player.gameObject.AddComponent<T>();

		// motionTypeを取得して、アニメーションのセットアップをしないとポータルや拠点でモーション不正が起こる
		if (unit != null && unit.Card != null) {
			// motionType must be set before AttachPlayerAnimationInGame, because the attack and
			// hot-spring clip names read it.
			player.motionType = unit.Card.motionType;
		}

		AttachPlayerAnimationInGame(player, player.ComboNum);

		// Emotion clips are added only in coop play.
		if(Singleton<CoopManager>.IsValid() && Singleton<CoopManager>.I.IsCoop)
		{
			AttachPlayerEmotionAnime(player);
		}
		// Idle starts only after every clip is attached, and motion speed is then scaled by the
		// attack speed rate.
		player.PlayMotionIdle ();

		player.SetupMotionSpeed (player.AttackSpeedRate);
		// IsXiaoXin is set after the in-game clips, and the extra lobby clips are added on top of
		// them.
		player.IsXiaoXin = IsXiaoXinPlayer(unit.Card.cId);
		if (player.IsXiaoXin) {
			// 小新専用モーション
			AttachPlayerAnimationForXiaoXin(player);
		}
		return player;
	}
	
	/// <summary>
	/// AIプレイヤーキャラ生成
	/// </summary>
	/// <param name="popPosition"></param>
	/// <param name="popRotation"></param>
	public Character PopAIPlayer(UnitModel.Param unit, Vector3 popPosition, Quaternion popRotation)
	{
		// Differs from PopUserPlayer in using the Friend layer instead of Player, in always taking
		// the team from InGameManager, which therefore must be live, and in adding no extra
		// component.
		Player player = CreatePlayer(unit.Card.modelId, popPosition, popRotation, CardModel.Param.JobStyleScene.InGame);
		player.myTransform.parent = FriendRoot.transform;
		player.name = "Player";
		player.gameObject.layer = LayerMask.NameToLayer("Friend");
		player.SetupParameterFromUnitModel(unit);
		player.TeamID = Singleton<InGameManager>.I.UserTeamId;

		player.SetupHpBar();

		// motionTypeを取得して、アニメーションのセットアップをしないとポータルや拠点でモーション不正が起こる
		if (unit != null && unit.Card != null) {
			player.motionType = unit.Card.motionType;
		}
		
		AttachPlayerAnimationInGame(player, player.ComboNum);
		
		if(Singleton<CoopManager>.IsValid() && Singleton<CoopManager>.I.IsCoop)
		{
			AttachPlayerEmotionAnime(player);
		}
		player.PlayMotionIdle ();
		
		player.SetupMotionSpeed (player.AttackSpeedRate);

		player.IsXiaoXin = IsXiaoXinPlayer(unit.Card.cId);
		if (player.IsXiaoXin) {
			// 小新専用モーション
			AttachPlayerAnimationForXiaoXin(player);
		}
		return player;
	}
	
	/// <summary>
	/// ガチャ用プレイヤーキャラ生成
	/// </summary>
	/// <param name="cardId"></param>
	/// <param name="motionType"></param>
	public Player PopGachaPreviewPlayer(int cardId, int motionType)
	{
		// model
		Refer.WeaponType weapon = CardModel.Param.cIdToWeaponType(cardId);
		// The card ID is passed as the model ID. When no prefab is found the null player is
		// returned without further setup.
		Player player = CreatePlayer(cardId, Vector3.zero, Quaternion.identity, CardModel.Param.JobStyleScene.Gacha);
		if(player != null){
			player.name = "Player";
			player.gameObject.layer = LayerMask.NameToLayer("Player");
			// Uses the default weapon for the card's weapon type and the caller's motion type;
			// gravity and shadow are turned off for the preview.
			player.SetupWeapon(WeaponModel.GetDefaultWeapon(weapon));
			player.motionType = motionType;
			AttachPlayerAnimationGachaPreview(player);
			
			player.PlayMotionIdle ();
			
			player.IsGravity = false;
			player.SetShadowVisible(false);
			
			player.baseData = new InGameManager.Data();
			player.baseData.questData = new StageObject.QuestData();
			
			// Display-only players get fixed HP of 100 and team 0.
			player.Hp    = player.MaxHp     = 100;
			player.TeamID = 0;// 共通分のチームID0
		}
		
		return player;
	}
	
	public Player PopWeaponEquipPlayer(CardModel.Param card, WeaponModel.Param weapon)
	{
		// model
		Player player = CreatePlayer(card.cardId, Vector3.zero, Quaternion.identity, CardModel.Param.JobStyleScene.Equip);
		// Same display setup as the gacha preview, but with the caller's weapon and the card's
		// motion type, and the shadow stays visible.
		if(player != null){
			player.name = "Player";
			player.gameObject.layer = LayerMask.NameToLayer("Player");
			player.SetupWeapon(weapon);
			player.motionType = card.motionType;
			AttachPlayerAnimationEquipWeapon(player);
			
			player.PlayMotionIdle ();
			
			player.IsGravity = false;
			
			player.baseData = new InGameManager.Data();
			player.baseData.questData = new StageObject.QuestData();
			
			player.Hp    = player.MaxHp     = 100;
			player.TeamID = 0;// 共通分のチームID0
		}
		
		return player;
	}
	
	/// <summary>
	/// 街用大工生成
	/// </summary>
	/// <param name="popPosition">Pop position.</param>
	/// <param name="popRotation">Pop rotation.</param>
	public Character PopTownCarpenter(Vector3 popPosition, Quaternion popRotation)
	{
		//84通常 80大工
		int monsterId = 80;
		
		// Loads monster 80 synchronously, the same model LoadCarpenter requests ahead of time.
		var path = AssetModel.Monster.GetAssetPath(monsterId);
		var prefab = Singleton<ResourceManager>.I.Load(path) as GameObject;
		var obj = Instantiate(prefab, popPosition, popRotation) as GameObject;
	
		var monster = AddMonsterComponent (obj, monsterId);
		if (null == monster) {
			return null;
		}
		SetupMonsterMotion(obj, monsterId);

		monster.IsTargetable = true;
		monster.MonsterId = monsterId;
		// Same type decoding as AddMonsterComponent: (80 / 10) % 1000 = 8.
		monster.MonsterType = monsterId / 10 % 1000;
		monster.baseScale = monsterBaseScale;
		monster.TargetRotate = popRotation;
		
		// HP is fixed at 100 for this display-only character.
		monster.MaxHp = monster.Hp = 100;// どうせ見た目だけなので
		
		SetupShaderToChara(monster);
		characters.Add(monster);
		
		monster.DepopCharacter = DePopCharacter;
		
		monster.myTransform.parent = FriendRoot.transform;
		// Scale is the fixed 1.25 base correction, with no per-enemy multiplier.
		monster.myTransform.localScale = Vector3.one * monsterBaseScale;
		
		monster.gameObject.layer = LayerMask.NameToLayer("Friend");
		
		return monster;
	}
	
	/// <summary>
	/// 街でうろうろするキャラ生成
	/// </summary>
	/// <param name="popPosition"></param>
	/// <param name="popRotation"></param>
	public TownCharacter PopTownCharacter(UnitModel.Param unit, Vector3 popPosition, Quaternion popRotation)
	{
		// Like CreatePlayer, but adds a TownCharacter instead of a Player, combines no meshes, and
		// fills only placeholder quest data.
		Object prefab = LoadPlayerPrefab(unit.Card.modelId, CardModel.Param.JobStyleScene.Town);
		if (null == prefab) {
			return null;
		}
		GameObject obj = Instantiate(prefab, popPosition, popRotation) as GameObject;
		
		SetupPlayerCharacterController(obj);
		
		// TownCharacter is passed where a Player is expected further down, so it derives from
		// Player.
		TownCharacter player = obj.AddComponent<TownCharacter>();
		SetupShaderToChara(player);

		player.IsTargetable = true;
		player.baseData = new InGameManager.Data();
		player.baseData.questData = new StageObject.QuestData();
		
		player.Hp    = player.MaxHp     = 100;
		player.TeamID = 0;// 共通分のチームID0
		
		player.jobStyleScene = CardModel.Param.JobStyleScene.Town;
		
		player.myTransform.parent = FriendRoot.transform;
		obj.transform.localScale = Vector3.one;
		
		obj.layer = LayerMask.NameToLayer("Friend");
		characters.Add(player);
		
		player.DepopCharacter = DePopCharacter;
		
		// Parameters come from the unit after registration, and motionType is copied before
		// AttachPlayerAnimationTown because its clip names use it.
		player.SetupParameterFromUnitModel(unit);
		if (unit != null && unit.Card != null) {
			player.motionType = unit.Card.motionType;
		}
		AttachPlayerAnimationTown(player);
		player.PlayMotionIdle();
		return player;
	}
	
	
	/// <summary>
	/// 探検キャラクター
	/// </summary>
	/// <param name="unit"></param>
	/// <param name="popPosition"></param>
	/// <param name="popRotation"></param>
	/// <returns></returns>
	public Player PopAreaCharacter(UnitModel.Param unit, Vector3 popPosition, Quaternion popRotation, int layer)
	{
		// Thin wrapper: the scene-specific attach method and the model variant are the only
		// differences between these Pop*Character methods.
		return PopOutGameCharacter(unit, popPosition, popRotation, layer, AttachPlayerAnimationArea, CardModel.Param.JobStyleScene.Area);
	}
	
	/// <summary>
	/// 拠点
	/// </summary>
	/// <param name="unit"></param>
	/// <param name="popPosition"></param>
	/// <param name="popRotation"></param>
	/// <returns></returns>
	public Player PopInnCharacter(UnitModel.Param unit, Vector3 popPosition, Quaternion popRotation, int layer)
	{
		return PopOutGameCharacter(unit, popPosition, popRotation, layer, AttachPlayerAnimationInn, CardModel.Param.JobStyleScene.Inn);
	}
	
	/// <summary>
	/// チーム編成
	/// </summary>
	public Player PopTeamEditCharacter(UnitModel.Param unit, Vector3 popPosition, Quaternion popRotation, int layer)
	{
		return PopOutGameCharacter(unit, popPosition, popRotation, layer, AttachPlayerAnimationTeamEdit, CardModel.Param.JobStyleScene.TeamEdit);
	}
	
	/// <summary>
	/// 喫茶店
	/// </summary>
	public Player PopCoffeeBarCharacter(UnitModel.Param unit, Vector3 popPosition, Quaternion popRotation, int layer)
	{
		return PopOutGameCharacter(unit, popPosition, popRotation, layer, AttachPlayerAnimationCoffeeBar, CardModel.Param.JobStyleScene.None);
	}

	/// <summary>
	/// 心の版
	/// </summary>
	public Player PopSoulBoardPlayer(UnitModel.Param unit, Vector3 popPosition, Quaternion popRotation, int layer)
	{
		return PopOutGameCharacter(unit, popPosition, popRotation, layer, AttachPlayerAnimationSoulBoard, CardModel.Param.JobStyleScene.SoulBoard);
	}
	
	/// <summary>
	/// ガチャ専用プレイヤ
	/// </summary>
	public Player PopGachaCharacter(UnitModel.Param unit, Vector3 popPosition, Quaternion popRotation, int layer)
	{
		// Passes null for the animation setup, so the gacha character gets no clips and no idle
		// motion until the caller adds them.
		return PopOutGameCharacter(unit, popPosition, popRotation, layer, null, CardModel.Param.JobStyleScene.Gacha);
	}
	
	/// <summary>
	/// ガチャ結果キャラクター
	/// </summary>
	public Player PopGachaResultCharacter(UnitModel.Param unit, Vector3 popPosition, Quaternion popRotation, int layer)
	{
		return PopOutGameCharacter(unit, popPosition, popRotation, layer, AttachPlayerAnimationGachaResult, CardModel.Param.JobStyleScene.Gacha);
	}
	
	/// <summary>
	/// ポータル
	/// </summary>
	public Player PopPotalLobbyCharacter(UnitModel.Param unit, Vector3 popPosition, Quaternion popRotation, int layer)
	{
		return PopOutGameCharacter(unit, popPosition, popRotation, layer, AttachPlayerAnimationPortalLobby, CardModel.Param.JobStyleScene.Portal);
	}
	/// <summary>
	/// 参加画面
	/// </summary>
	public Player PopJoinCharacter(UnitModel.Param unit, Vector3 popPosition, Quaternion popRotation, int layer)
	{
		// The join screen uses the Portal model variant with its own attach method.
		return PopOutGameCharacter(unit, popPosition, popRotation, layer, AttachPlayerAnimationForJoin, CardModel.Param.JobStyleScene.Portal);
	}
	

	
	/// <summary>
	/// ゲーム外プレイヤー
	/// </summary>
	/// <param name="unit"></param>
	/// <param name="popPosition"></param>
	/// <param name="popRotation"></param>
	/// <param name="layer"></param>
	/// <param name="setupAnime"></param>
	/// <returns></returns>
	private Player PopOutGameCharacter(UnitModel.Param unit, Vector3 popPosition, Quaternion popRotation, int layer, System.Action<Player> setupAnime, CardModel.Param.JobStyleScene scene)
	{
		// Out-of-game builder: the prefab comes from the scene variant, every child is moved to
		// the caller's layer, and scale is reset to one.
		var prefab = LoadPlayerPrefab(unit.Card.modelId, scene);
		GameObject gameObj = Instantiate(prefab, popPosition, popRotation) as GameObject;
		Util.SetLayerInChildren(gameObj.transform, layer);
		// Parented to this manager rather than FriendRoot, so tearing down the roots in
		// CleanupAllCharacter does not destroy it.
		gameObj.transform.parent = transform;
		gameObj.transform.localScale = Vector3.one;
		
		var player = gameObj.AddComponent<Player>();
		SetupShaderToChara(player);
		player.SetupParameterFromUnitModel(unit);
		// The shadow is set up and then hidden, and the child named HitForOtherChara, which the
		// prefab must contain, is deactivated.
		player.SetupShadow(0f);
		player.ShadowRoot.SetActive(false);
		player.transform.FindChild("HitForOtherChara").gameObject.SetActive(false);
		
		player.jobStyleScene = scene;
		
		if (unit != null && unit.Card != null) {
			player.motionType = unit.Card.motionType;
		}
		// IsXiaoXin is known before setupAnime runs, so AttachPlayerAnimationCoffeeBar can add the
		// extra poses.
		player.IsXiaoXin = IsXiaoXinPlayer(unit.Card.cId);

		// A null setupAnime leaves the player with no clips and skips the idle motion.
		if (setupAnime != null) {
			setupAnime(player);
			player.PlayMotionIdle ();
		}

		// The CharacterController is turned off, so the display character is neither moved nor
		// blocked by it.
		player.characterController.enabled = false;

		// Registered in characters even outside a quest, so GetCharas and DePopCharacter see it.
		characters.Add(player);
		
		return player;
	}
	
	/// <summary>
	/// 戦闘用人型敵プレハブ取得
	/// </summary>
	/// <param name="enemy">Enemy.</param>
	/// <param name="pos">Position.</param>
	/// <param name="rot">Rot.</param>
	private GameObject PopHumanPrefab(InGameManager.Enemy enemy, int modelId, Vector3 pos, Quaternion rot, CardModel.Param.JobStyleScene scene){
	
		GameObject obj;
		// A pooled object for this enemy's instanceId is reused: moved, rotated, reactivated and
		// returned without loading. Otherwise the in-game human model is loaded and instantiated.
		if ( cachedHumanEnemies.ContainsKey(enemy.instanceId) && cachedHumanEnemies[enemy.instanceId].Count > 0 ) {
			obj = cachedHumanEnemies[enemy.instanceId].Dequeue();
			obj.transform.position = pos;
			obj.transform.rotation = rot;
			obj.SetActive(true);
			return obj;
		}
		
		var modelPath = CardModel.Param.GetModelPath(modelId,scene);
		var prefab = Singleton<ResourceManager>.I.Load(modelPath) as GameObject;
		obj = Instantiate(prefab, pos, rot) as GameObject;
		
		// (Clone)を削除
		obj.name = Util.GetWithoutClone(obj.name);
		
		// A freshly created object is returned bare; SetupHumanMonster adds its components.
		return obj;
	}


	/// <summary>
	/// 戦闘用人型敵キャラ生成
	/// </summary>
	/// <param name="enemy"></param>
	/// <param name="popPosition"></param>
	/// <param name="popRotation"></param>
	public Character PopEnemyHumanCharacter(InGameManager.Enemy enemy, Vector3 popPosition, Quaternion popRotation)
	{
		// Unknown monster IDs give null before any object is created.
		if (!MonsterTable.Datas.ContainsKey((int)enemy.param.monsterId))
		{
			return null;
		}
		
		MonsterTable.Data monsterData = MonsterTable.Datas[(int)enemy.param.monsterId];
		int modelId = monsterData.modelId;

		GameObject obj = PopHumanPrefab(enemy, modelId, popPosition, popRotation, CardModel.Param.JobStyleScene.InGame);
		// For a pooled object SetupHumanMonster returns the existing Player untouched, because
		// setup already ran in PreCreateHumanMonster.
		var player = SetupHumanMonster(enemy, obj);
		
		player.TargetRotate = popRotation;
		// Registered on every pop, pooled objects included.
		characters.Add(player);
		
		player.PlayMotionIdle();
		
		return player;
	}
	
	/// <summary>
	/// 読み込み
	/// </summary>
	/// <param name="enemy"></param>
	public void PreCreateMonster(InGameManager.Enemy enemy)
	{
		// Builds one inactive monster ahead of time. Nothing is pooled for a monster that
		// Monster.IsCreateModel rejects or whose asset does not load.
		int monsterId = (int)enemy.param.monsterId;
		if (!Monster.IsCreateModel(monsterId)) {
			return;
		}
		int modelId = MonsterTable.Datas[monsterId].modelId;
		string modelPath = AssetModel.Monster.GetAssetPath(modelId);
		Object orgFile = Singleton<ResourceManager>.I.Load(modelPath);
		if (orgFile == null) {
			return;
		}
		
		GameObject obj = Instantiate(orgFile) as GameObject;
		obj.name = Util.GetWithoutClone(obj.name);
		// The full setup runs now (component, motions, AI, parent under EnemyRoot, team), so the
		// later pop only has to reposition and activate the object.
		SetupMonster(enemy, obj);
		// The pool key is written into the Enemy itself, so the same Enemy must later be passed to
		// PopEnemyMonsterCharacter for its pooled model to be found.
		enemy.instanceId = obj.GetInstanceID();
		if (!cachedEnemies.ContainsKey(enemy.instanceId)) {
			cachedEnemies.Add(enemy.instanceId, new Queue<GameObject>());
		}
		
		// Deactivated after setup, so it waits hidden under EnemyRoot until it is popped.
		obj.SetActive(false);
		cachedEnemies[enemy.instanceId].Enqueue(obj);
	}
	/// <summary>
	/// 読み込み
	/// </summary>
	/// <param name="enemy"></param>
	public void PreCreateHumanMonster(InGameManager.Enemy enemy)
	{
		int monsterId = (int)enemy.param.monsterId;
		// Human-shaped variant of PreCreateMonster: the in-game card model path, SetupHumanMonster
		// instead of SetupMonster, and the separate human pool. The monster ID must exist in
		// MonsterTable.
		int modelId = MonsterTable.Datas[monsterId].modelId;
		var modelPath = CardModel.Param.GetModelPath(modelId, CardModel.Param.JobStyleScene.InGame);
		Object orgFile = Singleton<ResourceManager>.I.Load(modelPath);
		if (orgFile == null) {
			return;
		}
		
		GameObject obj = Instantiate(orgFile) as GameObject;
		obj.name = Util.GetWithoutClone(obj.name);
		SetupHumanMonster(enemy, obj);
		enemy.instanceId = obj.GetInstanceID();
		if (!cachedHumanEnemies.ContainsKey(enemy.instanceId)) {
			cachedHumanEnemies.Add(enemy.instanceId, new Queue<GameObject>());
		}
		
		obj.SetActive(false);
		cachedHumanEnemies[enemy.instanceId].Enqueue(obj);
	}

	protected override void OnDestroy()
	{
		// Pooled objects are destroyed before the singleton's own teardown runs.
		DestroyAllReserveMonsters();
		base.OnDestroy();
	}
	
	// シーン遷移時
	public void DestroyAllReserveMonsters()
	{
		// Destroys every object still waiting in either pool; objects already destroyed elsewhere
		// compare equal to null and are skipped. Objects already popped are not touched, and both
		// dictionaries are emptied at the end.
		foreach (Queue<GameObject> queue in cachedEnemies.Values)
		{
			while (queue.Count > 0)
			{
				GameObject obj = queue.Dequeue();
				if (obj != null)
				{
					Destroy(obj);
				}
			}
		}
		
		foreach (Queue<GameObject> queue in cachedHumanEnemies.Values)
		{
			while (queue.Count > 0)
			{
				GameObject obj = queue.Dequeue();
				if (obj != null)
				{
					Destroy(obj);
				}
			}
		}
		
		cachedEnemies.Clear();
		cachedHumanEnemies.Clear();
	}
	
	/// <summary>
	/// 戦闘用敵プレハブ取得
	/// </summary>
	/// <param name="enemy">Enemy.</param>
	/// <param name="pos">Position.</param>
	/// <param name="rot">Rot.</param>
	private GameObject PopMonsterPrefab(InGameManager.Enemy enemy, Vector3 pos, Quaternion rot){
		
		int monsterId = (int)enemy.param.monsterId;
		
		GameObject obj;
		// A pooled object for this enemy's instanceId is reused as it is, already set up;
		// otherwise a new one is instantiated from the monster ID's asset path.
		if ( cachedEnemies.ContainsKey(enemy.instanceId) && cachedEnemies[enemy.instanceId].Count > 0 ) {
			obj = cachedEnemies[enemy.instanceId].Dequeue();
			obj.transform.position = pos;
			obj.transform.rotation = rot;
			obj.SetActive(true);
			return obj;
		}
		
		string path = AssetModel.Monster.GetAssetPath(monsterId);

		var prefab = Singleton<ResourceManager>.I.Load(path) as GameObject;
		obj = Instantiate(prefab, pos, rot) as GameObject;
		
		// (Clone)を削除
		obj.name = Util.GetWithoutClone(obj.name);
		
		return obj;
	}
	
	/// <summary>
	/// Only when a CoopManager is live; CoopManager decides whether this character needs an AI
	/// controller.
	/// </summary>
	private void SetupCharacterCoopAI(Character character)
	{
		if (!Singleton<CoopManager>.IsValid())
		{
			return;
		}
		Singleton<CoopManager>.I.SetCharacterAIControllerOnDemand(character);
	}
	
	private Monster SetupMonster(InGameManager.Enemy enemy, GameObject obj)
	{
		// An object that already has a Monster was set up before, in PreCreateMonster, so only the
		// coop AI hook is repeated and the rest of the setup is skipped.
		Monster monster = obj.GetComponent<Monster>();
		
		// アタッチ済み
		if (monster != null)
		{
			if(Singleton<CoopManager>.IsValid() && Singleton<CoopManager>.I.IsCoop)
			{
				SetupCharacterCoopAI(monster);
			}
			return monster;
		}
		
		// モンスターのコンポーネントを付ける
		monster = AddMonsterComponent(obj, (int)enemy.param.monsterId);
		if (null == monster) {
			return null;
		}
		SetupMonsterMotion(obj, (int)enemy.param.monsterId);

		monster.IsTargetable = true;
		monster.MonsterId = (int)enemy.param.monsterId;
		// The same type decoding as AddMonsterComponent, (ID / 10) % 1000.
		monster.MonsterType = (int)enemy.param.monsterId / 10 % 1000;
		monster.MonsterAi = (int)enemy.param.ai;
		
		SetupShaderToChara(monster);
		monster.SetupParameterFromEnemyData(enemy);
		monster.DepopCharacter = DePopCharacter;
		// Reads EnemyRoot, so Init must have run before monsters are built, pooled ones included.
		monster.myTransform.parent = EnemyRoot.transform;
		
		bool isEnableAI = true;
		// Bosses in coop get the owner or mirror setup, and then AI runs only on the room owner.
		// Non-boss enemies and solo play keep isEnableAI true.
		if (enemy.data.IsBoss() && Singleton<CoopManager>.I.IsCoop)
		{
			SetupBossCoopParameters(monster);
			isEnableAI = Singleton<CoopManager>.I.IsRoomOwner();
		}
		
		// A negative ai value means no AI controller. An EnemyAIController already on the object
		// is reused, and the monster supplies its own AI path.
		if (isEnableAI && (int)enemy.param.ai >= 0)
		{
			var monsterAI = monster.GetComponent<EnemyAIController>();
			if (monsterAI == null) {
				monsterAI = monster.gameObject.AddComponent<EnemyAIController>();
			}
			monsterAI.SetupAIController(monster.GetAIPath());
		}
		
		// The base scale of 1.25 is multiplied by a positive scale from the enemy data: a scale of
		// 2 gives 2.5, while zero or a negative value keeps 1.25.
		monster.baseScale = monsterBaseScale;
		
		// 敵マスターデータからスケール上書き
		if (enemy.param.scale > 0f) {
			monster.baseScale *= enemy.param.scale;
		}
		monster.myTransform.localScale = Vector3.one * monster.baseScale;
		
		monster.baseData = enemy;
		// Team 1 is the value GetEnemies filters on.
		monster.TeamID = 1;	// 敵のチームID
		
		return monster;
	}
	
	/// <summary>
	/// 戦闘用敵キャラ生成
	/// </summary>
	/// <param name="enemy"></param>
	/// <param name="popPosition"></param>
	/// <param name="popRotation"></param>
	public Character PopEnemyMonsterCharacter(InGameManager.Enemy enemy, Vector3 popPosition, Quaternion popRotation)
	{
		if (!MonsterTable.Datas.ContainsKey((int)enemy.param.monsterId))
		{
			return null;
		}
		
		GameObject obj = null;
		
		int modelId = MonsterTable.Datas[(int)enemy.param.monsterId].modelId;
		
		// 読み込まれていなければ読み込んで Instantiate する
		obj = PopMonsterPrefab(enemy, popPosition, popRotation);
		// Pooled objects come back already set up; fresh ones are set up here.
		var monster = SetupMonster(enemy, obj);
		
		monster.TargetRotate = popRotation;
		
		characters.Add(monster);
		
		monster.PlayMotionIdle();
		
		return monster;
	}
	
	/// <summary>
	/// Turns a plain human model into an enemy Player: the Monster layer on every child, the
	/// standard capsule, the toon shader, a built unit whose card ID is the model ID, skills from
	/// the monster table, in-game clips, EnemyRoot as parent and team 1. An object that already has
	/// a Player is returned untouched.
	/// </summary>
	private Player SetupHumanMonster(InGameManager.Enemy enemy, GameObject obj)
	{
		Player player = obj.GetComponent<Player>();
		if (player != null)
		{
			return player;
		}
		
		Util.SetLayerInChildren(obj.transform, "Monster");
		
		SetupPlayerCharacterController(obj);
		
		player = obj.AddComponent<Player>();
		SetupShaderToChara(player);
		player.IsTargetable = true;
		
		player.jobStyleScene = CardModel.Param.JobStyleScene.InGame;
		
		MonsterTable.Data monsterData = MonsterTable.Datas[(int)enemy.param.monsterId];
		int modelId = monsterData.modelId;
		player.unit = new UnitModel.Param();
		player.unit.Card = new CardModel.Param();
		player.unit.Card.cardId = modelId;
		player.unit.Card.level = (int)enemy.param.level;

		// The motion type is the digit at 10^7 of the model ID: 20600000 / 10000000 % 10 = 2.
		player.unit.Card.motionType = player.unit.Card.cardId / 10000000 % 10;
		
		// Sp starts full at 100.
		player.MaxSp = player.Sp = 100;
		player.motionType = player.unit.Card.motionType;
		
		// Up to four monster skills fill asId1, asId2, asExtId1 and asExtId2 in order; slots past
		// the end of the list keep the new card's own values.
		if (monsterData.skills.Count > 0) {
			player.unit.Card.asId1 = monsterData.skills[0];
		}
		if (monsterData.skills.Count > 1) {
			player.unit.Card.asId2 = monsterData.skills[1];
		}
		if (monsterData.skills.Count > 2) {
			player.unit.Card.asExtId1 = monsterData.skills[2];
		}
		if (monsterData.skills.Count > 3) {
			player.unit.Card.asExtId2 = monsterData.skills[3];
		}
		
		player.SetupParameterFromEnemyData(enemy);
		
		// 送迎イベント用の特別モーション
		int comboNum = 1;//1コンボ形式だけどPlayerは0配列番号参照
		// That model gets comboNum 0, so AttachPlayerAnimationInGame loads no combo attack clips
		// for it.
		if (modelId == 20600000)
		{
			comboNum = 0;//0コンボだけどPlayerは1配列番号参照
		}
		//戦闘用の人型モンスター
		AttachPlayerAnimationInGame(player, comboNum);

		player.DepopCharacter = DePopCharacter;
		player.myTransform.parent = EnemyRoot.transform;

		//AI設定
		if ((int)enemy.param.ai >= 0){
			// A negative ai means no controller; otherwise a new EnemyAIController gets the path
			// that GetAIPath builds.
			string aiPath = string.Empty;
			var aiController = player.gameObject.AddComponent<EnemyAIController>();
			// GetAIPath picks the common script for an ai of 100 or more and the weapon-specific
			// script otherwise.
			aiPath = GetAIPath(player, (int)enemy.param.ai);
			aiController.SetupAIController(aiPath);
		}
		
		player.baseData = enemy;
		// Team 1 puts the human-shaped enemy in the same GetEnemies results as monsters.
		player.TeamID = 1;	// 敵のチームID
		
		return player;
	}
	
		public Player PopDebrisSythesisPlayer(DebrisCardModel cardDebris, Vector3 popPosition, Quaternion popRotation, int layer, bool carryWeapon = false)
		{
			// Debris players use the Inn model variant with the soul-board stand animation.
			return PopOutGameCharacter(cardDebris.Unit, popPosition, popRotation, layer, AttachPlayerAnimationForSoulBoard, CardModel.Param.JobStyleScene.Inn);
		}
	
	/// <summary>
	/// 共通AIか判定
	/// </summary>
	/// <param name="ai"></param>
	/// <returns></returns>
	public static bool IsCommonAI(int ai)
	{
		// Values of 100 and above select a shared AI script; lower values select a weapon-specific
		// one.
		return (HumanMonsterCommonAiThreshold <= ai);
	}
	
	/// <summary>
	/// 人型敵のAIパス取得
	/// </summary>
	/// <param name="chara"></param>
	/// <param name="ai"></param>
	/// <returns></returns>
	public static string GetAIPath(Player chara, int ai)
	{
		string aiPath = string.Empty;
		
		// Examples: ai 103 gives "AISystem/Player/EnemyAI_Common03", because 103 % 100 = 3 padded
		// to two digits, and ai 215 gives EnemyAI_Common15.
		if (IsCommonAI(ai)){
			{
				int monster_ai = ai % HumanMonsterCommonAiThreshold;
				aiPath = "AISystem/Player/EnemyAI_Common" + monster_ai.ToString("00");
			}
		}
		else
		{
			// Needs an equipped weapon. The weapon type is padded to four digits and the ai to
			// two: ai 5 with weapon type 2 gives "AISystem/Player/EnemyAI_000205".
			aiPath = "AISystem/Player/EnemyAI_" + ((int)chara.EquipWeapon.type).ToString("0000") + ai.ToString("00");
		}
		return aiPath;
	}
	#endregion
}
