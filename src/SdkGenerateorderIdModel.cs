/*
 * Reply shape for generating an order id; orderId starts empty and is marked NonSerialized, so
 * serializers that honour that attribute skip it.
 */
using System;

public class SdkGenerateorderIdModel : BaseModel
{
    public static string URL = "ajax/gold/generateorderid";

    public Param result;

    public class Param
    {
        [NonSerialized]
        public string orderId;

        public Param()
        {
            orderId = string.Empty;
        }
    }
}
