using System;

/// <summary>
/// 誕生日情報設定のサーバー送信情報。
/// </summary>
public class UserRegisterBirthdaySendParam
{
    /// <summary>
    /// 年。
    /// </summary>
    public String year;

    /// <summary>
    /// 月。
    /// </summary>
    public String month;

    /// <summary>
    /// 日。
    /// </summary>
    public String day;
}
