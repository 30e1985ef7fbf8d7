/*
 * Warp box stage event triggered by touch. A trigger enter during PLAYING from the local,
 * non-enemy player on one of three layers starts a warp, unless a warp is already running, the
 * player's controller is off, or the object is a mirror or puppet. Warps to a position in the same
 * stage are run locally and broadcast in coop. Mirror-mode boxes only ask the host, and other
 * boxes warp directly. HandleCoopEvent runs the received COLLIDE packets, and OnDestroy releases
 * the warp-point effect.
 */
using UnityEngine;

/// <summary>
/// 通路
/// </summary>
public class TouchWarpBox : StageEvent
{
	[System.Serializable]
	public class SaveData : StageEvent.SaveData
	{
		/// <summary>
		/// The save data records boxId, with -1 as the unset value.
		/// </summary>
		public int boxId = -1;
	}	
	
	public SaveData CreateSaveData()
	{
		SaveData data = new SaveData();
		// SetParam copies the base event fields, and boxId is added afterwards.
		data.SetParam(this);
		data.boxId = boxId;
		return data;
	}
	
	public int boxId = -1;

	private EffectController effect;
	
	public void SetupWarpPointEffect()
	{
		// The effect is created with this transform and kept so OnDestroy can free it.
		effect = EffectManager.I.Create(EffectManager.Effect.WarpPoint, transform);
	}

	protected override void OnTriggerEnter(Collider collider)
	{
		// Touches outside the PLAYING state never trigger a warp.
		if (StageManager.I.StateContext.CurrentState.GetID() != (int)StageManager.State.PLAYING)	{
			return;
		}
		
		if (collider.gameObject.layer == LayerMask.NameToLayer("Player") || collider.gameObject.layer == LayerMask.NameToLayer("CharacterIgnore") || collider.gameObject.layer == LayerMask.NameToLayer("Telepo")) {
			
			StageObject so = collider.gameObject.GetComponent<StageObject>();
			if (so == null) {
				return;
			}
			
			// Only a Player component counts, so other stage objects on these layers are ignored.
			Player player = so as Player;
			if (player == null) {
				return;
			}
			
	        if(player.IsEnemy() == true)
	        {
	            return;
	        }
			
			// ワープ中は滋丹しないよにしようと思うけんど、これでいいかなあ
			if ( StageManager.IsValid()
			&& StageManager.I.IsDuringWarp == true) {
				return;
			}
			
			
			// 這内処理、他のりおくでコムパス切れるとかかるとこれをはじかないといけない
			if (player.controller.enabled == false) {
				return;
			}
			
			// Mirror and puppet copies are skipped so that only the real player triggers the warp.
			if (so.IsMirror || so.IsPuppet ) {
				return;
			}
			// The sender warps locally and tells others which object touched which box.
			if (IsChangePositionWarp() && CoopManager.I.IsCoop) {
				StageManager.I.OnTouchWarpBox(this);
				Coop_Model_Collide model = new Coop_Model_Collide();
				model.anotherObjectId = StageManager.I.GetStageObjectId(so);
				model.dest_object_id = StageManager.I.GetStageObjectId(this);
				CoopManager.I.SendInGameEventPacketBroadcast(model);
			}
			else if(CoopMode == CoopModeType.MIRROR) {
				// Mirror mode sends only to the host, so this box does not warp locally here.
				Coop_Model_Collide model = new Coop_Model_Collide();
				model.anotherObjectId = StageManager.I.GetStageObjectId(so);
				model.dest_object_id = StageManager.I.GetStageObjectId(this);				
				CoopManager.I.SendInGameEventPacketToHost(model);
			}
			else {
				StageManager.I.OnTouchWarpBox(this);
			}
		}
	}

	public override bool HandleCoopEvent(Coop_Model_Base model)
	{
		switch (model.packet_type)
		{
		case PACKET_TYPE.COLLIDE:
				if (IsChangePositionWarp()) {
					// The packet's anotherObjectId names the object whose position is changed.
					Coop_Model_Collide cast_model	=	model as Coop_Model_Collide;
					StageManager.I.OnChangePosition(this, cast_model.anotherObjectId);
				}
				else {
					StageManager.I.OnTouchWarpBox(this);
				}
			// COLLIDE is always handled here. Other packet types go to the base.
			return true;
		}
		return base.HandleCoopEvent(model);	
	}

	protected override void OnDestroy()
	{
		// The effect reference is cleared after destruction so it is not destroyed twice.
		if (effect != null) {
			EffectManager.I.Destroy(effect, true);
			effect = null;
		}
		base.OnDestroy();
	}

	bool IsChangePositionWarp()
	{
		// A null result means the generated quest has no warp data for this box.
		QuestGenerateModel.Stage.Warp data = StageManager.I.GetWarpDataFromGenerate(this);

		if (data == null) {
			return false;
		}

		// The warp counts as a position change only when it targets the current stage and has a
		// move ID. For example, stage 5 to stage 5 with moveId 2 is true, and moveId -1 is false.
		if (data.warpStageId == StageManager.I.CurrentStage.data.stageId &&
			data.moveId != -1) {
			return true;
		}

		return false;
	}

}
