/*
 * Offers the player a choice between creating a new character and binding an existing one, then
 * closes. Open keeps the create callback and hides the button that does not apply. OnButton runs
 * the chosen path: create checks the SDK login and server maintenance before calling the callback,
 * bind sends an account login request and closes only on success, and mail opens the account login
 * prefab.
 */
using System;
using UnityEngine;

public class UI_FENNOTORBindAccount : MonoBehaviour
{
    /// <summary>
    /// Invoked by "Button New" to create the character, so Open must set it first.
    /// </summary>
    System.Action m_loginUser;
    string m_fennotorId;
    
    // Use this for initialization
    void Start () {
	}
	
	// Update is called once per frame
	void Update () 
    {
	}
    
    public void Open(System.Action loginUser, bool hasCharacter, string fennotorId)
    {
        m_loginUser = loginUser;
        m_fennotorId = fennotorId;

        // With a character only "Button Bind" stays visible, and without one only "Button New".
        // Transform.Find returns null if the path does not match.
        if (hasCharacter)
        {
            //绑定
            Transform button_bind = gameObject.transform.Find("Menu/Sprite BG/Button New");
            button_bind.gameObject.SetActive(false);
        }
        else
        {
            //新角色
            Transform button_new = gameObject.transform.Find("Menu/Sprite BG/Button Bind");
            button_new.gameObject.SetActive(false);
        }
    }
    
    /// <summary>
    /// isSuccess is not read here, and every call just destroys the object.
    /// </summary>
    public void Close(bool isSuccess = false )
    {
        Destroy(gameObject);
    }
    
    void OnButton(GameObject buttonObj)
    {
        switch (buttonObj.name)
        {
            case "Button Menu Back":
                //关闭
                this.Close(false);
                break;
                
            case "Button New":
                 // When the SDK is not logged in, the press only starts the login, so the player
                 // has to press again afterwards.
                 if (!Singleton<WcatSdkObject>.I.IsLogin())
                 {
                     Singleton<WcatSdkObject>.I.Login();
                     return;
                 }


                // Partition status 3 brings up the maintenance dialog naming the partition, and no
                // character is created.
                if (GAME_GLOBAL.I.currPartition.status == 3)
                {
                    string message = "[443005]您选择的[-][dc2d00]" + GAME_GLOBAL.I.currPartition.name + "[-]\n" +
                                     "[443005]正在维护中！[-]\n" +
                                     "[443005]亲爱的冒险家，建议您选择[-][1c8400]\n<推荐>[-][443005]服务器进行游戏哦~[-]";
                    Singleton<UIManager>.I.CommonUI.OpenDialog(Dialog.Type.OK, message, Color.white, 30, 0, 0);
                    return;
                }

                // 创建角色
                m_loginUser();
                this.Close();
                break;

            case "Button Bind":
                //绑定角色
                AccountLoginSend data = new AccountLoginSend();
                string deviceIdTemp = NetworkNative.getUniqueDeviceId();
                // Uses the SDK user ID when logged in, and GAME_DEFINE.TMP_DEVICE otherwise.
                data.platformUserId = Singleton<WcatSdkObject>.I.IsLogin() ? Singleton<WcatSdkObject>.I.loginParam.mtUserID : GAME_DEFINE.TMP_DEVICE;
                data.platformId = GAME_DEFINE.PLATFORM_ID;
                data.gamezoneSeq = GAME_GLOBAL.I.currPartition.sequence;

                Singleton<NetworkManager>.I.Request<AccountLoginSend, AccountLogin>(AccountLogin.URL, data, (ack) =>
                {
                    App.Network.Error error = ack.Error;
                    // On error the dialog shows the error and this panel stays open for another
                    // try.
                    if (error != App.Network.Error.None)
                    {
                        Singleton<UIManager>.I.CommonUI.OpenDialog(Dialog.Type.OK, ack.Error);
                    }
                    else
                    {
                        string message = "角色已成功绑定";
                        Singleton<UIManager>.I.CommonUI.OpenDialog(Dialog.Type.OK, message);
                        this.Close();


                    }
                },
                string.Empty);
                break;
                
            case "Button Mail":
                // The login prefab is parented under this object's parent, so it survives Close
                // destroying this object right after.
                GameObject loginUI = (GameObject)Instantiate(Resources.Load("UI/Prefabs/UI_AccountLogin"));

                loginUI.transform.parent = this.transform.parent;
                loginUI.transform.localScale = Vector3.one;
                // Position is set in world space, while scale is set locally.
                loginUI.transform.position = Vector3.zero;
                this.Close();
                break;
        }
    }
}
