/*
 * Lobby button that asks the user to log in to Facebook while no valid session exists, and hides
 * itself once a session does exist. Start checks the session and either hides the button and the
 * message object or sets up the login label. OnClick requests a login with extra permissions. The
 * login events are subscribed only while the component is enabled; success hides everything, and
 * failure restores the login state.
 */
using UnityEngine;

public class LoginFacebookButton : MonoBehaviour
{
    [SerializeField]
    private Lobby lobby;
    [SerializeField]
    private UISprite facebookIcon;
    [SerializeField]
    private UILabel labelText;
	[SerializeField]
	private GameObject fbMessageObject;
    
    /// <summary>
    /// Login flag; OnClick starts a login only while this is false.
    /// </summary>
    private bool isLoginedFacebook = false;
    

	private bool isVisible = false;	
	public bool Visible
	{
		get { return isVisible; }
		set 
		{ 
			if(this != null)
				this.enabled = value;
			this.labelText.enabled = value;
			this.collider.enabled = value;

			if(facebookIcon != null)
				this.facebookIcon.enabled = value;
			isVisible= value;
			
		}
	}

    enum ButtonType
    {
        Login = 0,
        Invite
    };

    public void Start()
    {
        if(Manager.FacebookWrapper.IsSessionValid())
        {
            isLoginedFacebook = true;
            this.gameObject.SetActiveRecursively(false);
			fbMessageObject.gameObject.SetActiveRecursively(false);
        }
        else
        {
            SwitchButton(ButtonType.Login);
            fbMessageObject.gameObject.SetActiveRecursively(true);
        }
    }

    /// <summary>
    /// Subscribing here and unsubscribing in OnDisable means the static Facebook events stop
    /// calling this button once it is disabled.
    /// </summary>
    public void OnEnable()
    {
        FacebookManager.loginSucceededEvent += FacebookLoginSuccess;
        FacebookManager.loginFailedEvent += FacebookLoginFailed;
    }
    
    public void OnDisable()
    {
        FacebookManager.loginSucceededEvent -= FacebookLoginSuccess;
        FacebookManager.loginFailedEvent -= FacebookLoginFailed;
    }

    /// <summary>
    /// Sets the login flag and a localized label. The Invite case marks the user as logged in, but
    /// within this class only Login is ever passed in.
    /// </summary>
    private void SwitchButton(ButtonType toButtonType)
    {
		Localization textTable = Localization.instance;
        switch(toButtonType)
        {
			case ButtonType.Login:
				isLoginedFacebook = false;
				this.facebookIcon.enabled = true;
				this.labelText.text = textTable.Get("txt_LoginFacebook");
				break;
				
			case ButtonType.Invite:
				isLoginedFacebook = true;
				this.facebookIcon.enabled = true;
				this.labelText.text = textTable.Get("txt_InviteFriend");
				break;
        }
    }

    private void FacebookLogin()
    {
        string[] additionalPermissions = new string[] { "publish_actions", "user_games_activity" };
        Manager.FacebookWrapper.LoginWithRequestedPermissions(additionalPermissions);
    }

    public void OnClick()
    {
        Debug.Log(this.name + " clicked");
        if(!isLoginedFacebook)
        {
            FacebookLogin();    
        }
    }
    
    private void FacebookLoginSuccess()
    {
        Debug.Log(this.name + " Successfully logged in to Facebook");
        this.gameObject.SetActiveRecursively(false);
		fbMessageObject.SetActiveRecursively(false);
    }
    
    /// <summary>
    /// On failure the button goes back to its login label and the message object is shown again, so
    /// the user can retry.
    /// </summary>
    private void FacebookLoginFailed(string error)
    {
        Debug.Log(this.name + " Facebook login failed: " + error);
        SwitchButton(ButtonType.Login);
        fbMessageObject.SetActiveRecursively(true);
    }
}
