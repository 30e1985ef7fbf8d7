/// <summary>
/// Request and reply shapes for buying a gift pack: pid and the crystals held go out, and currency
/// type, crystal, money and present count come back.
/// </summary>
public class BuyPackageSendParam
{
    public int pid;             //!< 購入ギフトパッケージＩＤ
    public int nowCrystal;      //!< 購入時クリスタル所持数確認の為
}

public class BuyPackageModel : BaseModel
{
    public static string URL = "ajax/vip/buygiftpack";

    public Param result = new Param();

    public class Param
    {
        public int currencyType;
        public int crystal;
        public int money;
        public int presentNum;
    }
}
