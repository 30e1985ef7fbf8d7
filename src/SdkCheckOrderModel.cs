/*
 * Reply shape for an order check; success is an int that starts at 0.
 */
using System;

public class SdkCheckOrderModel : BaseModel
{
    public static string URL = "ajax/gold/checkorder";

    public Param result;

    [Serializable]
    public class Param
    {
        public int success;

        public Param()
        {
            success = 0;
        }
    }
}
