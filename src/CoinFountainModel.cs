/// <summary>
/// Request and reply shapes for spending crystals at a city building for money; result reports
/// money gained, crystals used, wishleft and wishmax, any present grant and the updated user
/// status.
/// </summary>
public class CoinFountainModel : BaseModel
{
	public static string path = "ajax/city/crystaltomoney";

	public Param result = new Param();


	public class Param
	{
		/// <summary> もらえたコイン数量 </summary>
		public int addmoney = 0;
		/// <summary> 使われてるキリスタル数  </summary>
		public int usedcrystal = 0;
		
        public int wishleft = 0;
        public int wishmax = 0;

        /// <summary> プレゼント付与 </summary>
        public bool sentByPresent = false;
        /// <summary> プレゼント付与 </summary>
        public int presentNum = 0;

		public UserStatusModel.Param userStatus = new UserStatusModel.Param();
	};

    public class RequestParam
    {
        public int ubId;
        public int nowCrystal = 0;
    }
}
