/*
 * Runs the account panel: it wires the close, bind and logout buttons and shows the session's
 * username. A user with no username can open the login prefab in bind mode. Logout resets the main
 * player's model and returns to the login scene.
 */
using UnityEngine;

public class UIAccount : MonoBehaviour {
    void Start () {
        //关闭
        GameSupport.RegisterClickedEvent("Bind_close", OnClose);
        GameSupport.RegisterClickedEvent("Bind_username", OnBind);
        GameSupport.RegisterClickedEvent("Logout", OnLogout);        
        
        HttpSession session = GameSupport.GetHttpSession();
        if( session )
        {
            GameObject uiusername = GameObject.Find("User_name");
            if( uiusername )
            {
                UILabel label = uiusername.GetComponent<UILabel>();
                label.text = session.Username;
            }
            // The bind button is enabled only when the username is null or empty, so an account
            // that has a name cannot be bound again.
            GameObject.Find("Bind_username").GetComponent<UIButton>().isEnabled = (session.Username != null && session.Username.Length > 0)?false:true;
        }
    }
    
    private void OnClose(GameObject o)
    {
        Menu.GetMenuSystem().Hide("UIACCOUNT");
    }
    
    //绑定
    private void OnBind(GameObject o)
    {
        GameObject goLogin = (GameObject)Instantiate(Resources.Load("UILogin_02")); 
        RegistAccount rgi = goLogin.AddComponent< RegistAccount >();
        // isBind is set before the new component's Start runs, which Unity calls in a later frame.
        rgi.isBind = true;
        goLogin.transform.position = new Vector3(0.0f, 0.0f, -9.0f); 
        Resources.UnloadUnusedAssets();
        Menu.GetMenuSystem().Hide("UIACCOUNT");
    }
    
    private void OnLogout(GameObject o)
    {
        Player player = GameSupport.GetPlayerManager().GetMain();
        if (player)
        {
            player.ResetPlayerModle();
        }
        GameSupport.GrabChangeScene((int)LEVELS.LOGIN);
    }
}
