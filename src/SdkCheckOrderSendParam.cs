/// <summary>
/// Request body for the order check, carrying the order id.
/// </summary>
public class SdkCheckOrderSendParam
{
    public string orderId = string.Empty;
}
