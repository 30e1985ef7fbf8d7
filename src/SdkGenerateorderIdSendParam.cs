/// <summary>
/// Request body with the platform id, the product id and the price.
/// </summary>
public class SdkGenerateorderIdSendParam
{
    public int platformId;
    public string productId = string.Empty;
    public int price;
}
