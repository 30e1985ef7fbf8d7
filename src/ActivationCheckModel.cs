/*
 * Request and reply shapes for asking whether a platform user still has to enter an activation
 * code.
 */
using System;


public class ActivationCheckModel : BaseModel
{
    public const string URL = "ajax/activation/check";

    public Param result = new Param();

    public class SenderParam
    {
        /// <summary> 接続デバイスに識別ID </summary>
        public int platformId;
        /// <summary> Mail Share SDKで使う識別IDとか </summary>
        public string platformUserId = string.Empty;
    }

    [Serializable]
    public class Param
    {
        public int needActivation = 0;
        public int isActivated = 0;

        /// <summary>
        /// Activation is demanded only when the server flags it as needed and not yet done;
        /// needActivation 1 with isActivated 1 gives false.
        /// </summary>
        public bool NeedActivate { get { return needActivation == 1 && isActivated == 0; } }
    }
}
