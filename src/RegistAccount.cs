/*
 * Handles the registration panel: on submit it checks the three inputs and sends the username and
 * password to the HTTP session, adding the saved UID account when isBind is set. A successful
 * reply shows an alert, updates the session's Username when binding, and closes the panel.
 */
using UnityEngine;

public class RegistAccount : MonoBehaviour
{
	// Properties
	public bool isBind {
		get; set;
	}

	// The username sent with the registration request.
	private string registName;

	void Start()
	{
		GameSupport.RegisterClickedEvent("Regist_submit", OnRegist);
		GameSupport.RegisterClickedEvent("Regist_cancel", OnCancel);
	}

	void OnRegist(GameObject o)
	{
		string userName = GameObject.Find("Regist_username").GetComponent<UIInput>().text;
		string userPwd = GameObject.Find("Regist_pwd").GetComponent<UIInput>().text;
		string sConfirmPwd = GameObject.Find("Regist_pwd2").GetComponent<UIInput>().text;

		if(userName.Length == 0) {
			MessageBox.ShowAlertBox(Internationalization.QueryLocalText(10003), null, null);
			return;
		}

		if(userPwd.Length == 0) {
			MessageBox.ShowAlertBox(Internationalization.QueryLocalText(10004), null, null);
			return;
		}

		// The password must equal its confirmation exactly; string.Equals compares ordinally and
		// is case-sensitive.
		if(!userPwd.Equals(sConfirmPwd)) {
			MessageBox.ShowAlertBox(Internationalization.QueryLocalText(10005), null, null);
			return;
		}

		HttpSession localSession = GameSupport.GetHttpSession();
		if(!localSession) throw new System.NullReferenceException();

		// The account id stays empty unless binding, when it is the saved UID account.
		string sUid = string.Empty;
		if(isBind) {
			sUid = PlayerPrefsManager.Account;
		}

		registName = userName;
		localSession.RegistUsername(
			userName, 
			userPwd, 
			sUid, 
			OnRegistResult
		);
	}

	void OnCancel(GameObject o)
	{
		Destroy(this.gameObject);
	}

	void OnRegistResult(string msg)
	{
		var message = HttpProtocl.ConvertObject<NetResult>(msg);
		if(message.ret == 0) {
			// The localized success alert is shown before the panel is destroyed.
			MessageBox.ShowAlertBox(Internationalization.QueryLocalText(10006), null, null);

			if(isBind) {
				// The name that was sent, not the input as edited since; the panel stays open on
				// failure, with no message of its own.
				GameSupport.GetHttpSession().Username = registName;
			}

			Destroy(this.gameObject);
		}
	}
}
