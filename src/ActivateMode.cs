/*
 * Describes the activation request and its reply: SenderParam carries the device platform, user ID
 * and access code, and result reports the server's outcome.
 */
using System;


public class ActivateMode : BaseModel
{
    public const string URL = "ajax/activation/activate";

    public Param result = new Param();

    public class SenderParam
    {
        /// <summary> 接続デバイスに識別ID </summary>
        public int platformId;
        /// <summary> Mail Share SDKで使う識別IDとか </summary>
        public string platformUserId = string.Empty;
        /// <summary> アクセスコード </summary>
        public string code = string.Empty;
    }

    [Serializable]
    public class Param
    {
        public int success;

        /// <summary>
        /// True only when success is exactly 1, so the default 0 or any other code reads as
        /// failure.
        /// </summary>
        public bool Success { get { return success == 1; } }
    }
}
