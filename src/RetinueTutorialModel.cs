/*
 * Reply shape for the retinue tutorial call; its Param has no fields.
 */
using System;

public class RetinueTutorialModel : BaseModel
{
    public static string URL = "ajax/retinue/tutorial";
    public Param result = new Param();

    [Serializable]
    public class Param
    {
    }
}
