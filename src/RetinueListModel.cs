/*
 * Reply shape listing every retinue as a RetinueModel.Param; result starts with an empty list.
 */
using System;
using System.Collections.Generic;

public class RetinueListModel : BaseModel
{
    public static string URL = "ajax/retinue/listall";
    public Param result = new Param();

    [Serializable]
    public class Param
    {
        public List<RetinueModel.Param> retinues = new List<RetinueModel.Param>();
    }
}
