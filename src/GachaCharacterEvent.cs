using UnityEngine;

/// <summary>
/// The events of a character's appearance in the gacha: its card, its rarity and the look that goes
/// with it (logo, back light, the rarity's material and textures), and the sounds its motion calls.
/// </summary>
public class GachaCharacterEvent : MonoBehaviour
{
	public enum SEType
	{
		None,
		Appear,
		BackLight,
		Logo,
	}

	public int CId;
	public int Rarity;
	public Material RarityMaterial;
	public Texture SilverTexture;
	public Texture GoldTexture;
	public int TextureRandSeed;
	public GameObject ObjLogo;
	public GameObject ObjBackLight;
}
