/*
 * Fades the login screen in on start. The logo fades first, then the Login, Providers and Buttons
 * groups follow at 0.25 s steps, each over one second.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

public class LoginSceneFader : MonoBehaviour
{

	public Image Logo;
	public CanvasGroup Login;
	public CanvasGroup Providers;
	public CanvasGroup Buttons;
	
	// Use this for initialization
	void Start ()
	{
	    Logo.color = new Color(Logo.color.r, Logo.color.g, Logo.color.b, 0);
        Logo.DOColor(new Color(Logo.color.r, Logo.color.g, Logo.color.b, 1), 1);

	    Login.alpha = 0;
	    Login.DOFade(1, 1).SetDelay(0.25f);

	    Providers.alpha = 0;
	    Providers.DOFade(1, 1).SetDelay(0.5f);

	    Buttons.alpha = 0;
	    Buttons.DOFade(1, 1).SetDelay(0.75f);

	}
	
}
