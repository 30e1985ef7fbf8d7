/// <summary>
/// Holds up to four unit ueIds for a PvP deck update; each slot starts as "-1", and SetUeids
/// overwrites only indexes 0 to 3 that exist and aren't null, so it ignores any extra entries.
/// </summary>
public class PvpDeckUpdateSender
{
    public string ueid0 = (-1).ToString();
    public string ueid1 = (-1).ToString();
    public string ueid2 = (-1).ToString();
    public string ueid3 = (-1).ToString();

    public void SetUeids(UnitModel.Param[] lst)
    {
        int count = lst.Length;
        if ((count > 0) && (lst[0] != null)) ueid0 = lst[0].ueId;
        if ((count > 1) && (lst[1] != null)) ueid1 = lst[1].ueId;
        if ((count > 2) && (lst[2] != null)) ueid2 = lst[2].ueId;
        if ((count > 3) && (lst[3] != null)) ueid3 = lst[3].ueId;
    }
}
