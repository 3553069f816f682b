/*
 * Handles the username login panel. Start fills the account field and the save checkbox from
 * PlayerPrefs and wires the submit, register and back buttons. Submit checks that both fields have
 * text, sends the login with the Login component's OnLogonResult as its callback, and then saves
 * or clears the stored username as the checkbox says. Register replaces this panel with a new
 * registration panel.
 */
using UnityEngine;
using System;

public class LoginAccount : MonoBehaviour
{
	private GameObject saveUsername;

	void Awake()
	{

	}

	void Start()
	{
		GameObject account = GameObject.Find("Account");
		if(!account)
			throw new System.NullReferenceException("Account");

		UIInput uiInput = account.GetComponent<UIInput>();
		uiInput.text = PlayerPrefsManager.UserName;

		saveUsername = GameObject.Find("Save_username");
		if(!saveUsername)
			throw new System.NullReferenceException("Save_username");

		UICheckbox uiCheckbox = saveUsername.GetComponent<UICheckbox>();
		// SaveUsername is stored as 1 or 0, and only 1 checks the box.
		uiCheckbox.isChecked = (PlayerPrefsManager.SaveUsername == 1) ? true : false;

		GameSupport.RegisterClickedEvent("Login_submit", OnLogin);
		GameSupport.RegisterClickedEvent("Login_reg", OnLoginReg);
		GameSupport.RegisterClickedEvent("Login_back", OnBack);
	}

	void OnLogin(GameObject o)
	{
		GameObject account = GameObject.Find("Account");
		if(!account) throw new System.NullReferenceException("Account");

		GameObject loginPwd = GameObject.Find("Login_pwd");
		if(!loginPwd) throw new System.NullReferenceException("Login_pwd");

		HttpSession localSession = GameSupport.GetHttpSession();
		if(!localSession) throw new System.NullReferenceException();

		string strUid = account.GetComponent<UIInput>().text;
		string strPwd = loginPwd.GetComponent<UIInput>().text;

		// An empty field shows a localized alert and sends nothing.
		if(strUid.Length == 0) {
			MessageBox.ShowAlertBox(Internationalization.QueryLocalText(10001), null, null);
			return;
		}

		if(strPwd.Length == 0) {
			MessageBox.ShowAlertBox(Internationalization.QueryLocalText(10002), null, null);
			return;
		}

		// The reply goes to the handler on the object named Login, which goes on to fetch the
		// player list; if no such object exists, GetComponent on null throws.
		Login login = GameObject.Find("Login").GetComponent<Login>();
		localSession.Login(string.Empty, strUid, strPwd, (int)LOGINTYPE.USERNAME, login.OnLogonResult);

		// Save username
        PlayerPrefsManager.SaveUsername = saveUsername.GetComponent<UICheckbox>().isChecked ? 1 : 0;
		// The preference is written as soon as the request is sent, before its result is known.
		if(PlayerPrefsManager.SaveUsername == 1) {
        	PlayerPrefsManager.UserName = strUid;
		}
		else {
			PlayerPrefsManager.UserName = string.Empty;
		}
	}

	void OnLoginReg(GameObject o)
	{
		// The registration prefab comes from Resources, is set up without binding, placed at z -1,
		// and then this panel is destroyed.
		GameObject go = UnityEngine.Object.Instantiate(Resources.Load("UILogin_02")) as GameObject;

		RegistAccount account = go.AddComponent<RegistAccount>();
		account.isBind = false;
		go.transform.position = new Vector3(0, 0, -1);
		Resources.UnloadUnusedAssets();
		Destroy(this.gameObject);
	}

	void OnBack(GameObject o)
	{
		Destroy(this.gameObject);
	}
}
