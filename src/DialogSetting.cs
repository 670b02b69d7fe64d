/*
 * Settings dialog that shows sound and music switches, the game version, a login-bonus badge and
 * buttons for credits, account connect, purchase restore, privacy policy, terms and support.
 * CreateAndShow instantiates the prefab, sets the title and calls Decoration to fill labels and
 * toggles from saved preferences before Unity runs Start. Start then builds a SmartLoginController
 * and registers this dialog as its IUserProfileView. Button and toggle events are routed by the
 * GameObject name of the sender, and the four web-facing buttons first pass an internet check.
 * Sound and music choices are written straight to the user preferences under the keys "Sound" and
 * "Music".
 */
using System;
using DG.Tweening;
using Social;
using UnityEngine;
using UnityEngine.UI;

public class DialogSetting : DialogGeneric2, IUserProfileView
{
    [SerializeField] [Header("Properties DialogSetting")] private Text m_titleProfile;

    [SerializeField] private Text m_labelProfile;

    [SerializeField] private Text m_labelVersion;

    [SerializeField] private Text m_labelBtnCredits;

    [SerializeField] private Text m_labelBtnRestorePurchases;

    [SerializeField] private Text m_labelBtnPolicy;

    [SerializeField] private Text m_labelBtnTermsOfUse;

    [SerializeField] private Text m_labelBtnSupport;

    [SerializeField] private Text m_labelBtnConnect;

    [SerializeField] private Text m_labelBtnLang;

    [SerializeField] private Text m_labelBtnSound;

    [SerializeField] private Text m_labelBtnMusic;

    [SerializeField] private Text m_bonusCounText;

    [SerializeField] private GameObject m_bonusIco;

    [SerializeField] private Toggle m_toggleSound;

    [SerializeField] private Toggle m_toggleMusic;

    [SerializeField] private ImageLoader m_liconSound;

    [SerializeField] private ImageLoader m_liconMusic;

    /// <summary>
    /// True only while Decoration sets the toggles from saved values, so OnToggle ignores the
    /// value-change events those assignments raise instead of writing the same preferences back and
    /// playing a click.
    /// </summary>
    private bool m_isDecoration;

    private SmartLoginController m_smartLoginController;

    private void Start()
    {
        // The controller is created here rather than in CreateAndShow, so Decoration has already
        // filled the dialog by the time the controller exists; RegisterView hands it this dialog
        // as its profile view.
        m_smartLoginController = new SmartLoginController();
        m_smartLoginController.RegisterView(this);
    }

    protected override void OnDestroy()
    {
        base.OnDestroy();
        // Releases the controller that Start created, after the base teardown.
        m_smartLoginController.OnDestroy();
    }

    private void Decoration()
    {
        // Both preferences default to true, so with nothing saved, sound and music start on.
        bool soundOn = Config.UserManager.Instance.GetValue("Sound", true);
        bool musicOn = Config.UserManager.Instance.GetValue("Music", true);
        m_isDecoration = true;
        ChengeToggle(m_labelBtnSound, m_liconSound, soundOn);
        ChengeToggle(m_labelBtnMusic, m_liconMusic, musicOn);
        // Toggle state is the inverse of the preference: a checked toggle means muted, matching
        // OnToggle, which stores !isOn.
        m_toggleSound.isOn = !soundOn;
        m_toggleMusic.isOn = !musicOn;
        m_titleProfile.text = Localizator.Instance.Get("dialog.setting.login.title");
        // The localized version string carries the placeholder XX.XX.XX, which is replaced with
        // the user-friendly game version.
        m_labelVersion.text = Localizator.Instance.Get("dialog.setting.version").Replace("XX.XX.XX", Versions.GetUserFriendlyGameVersion());
        m_bonusCounText.text = "+" + GameData.Instanse.LoginBonus;
        m_labelBtnCredits.text = Localizator.Instance.Get("dialog.setting.button.credits");
        m_labelBtnRestorePurchases.text = Localizator.Instance.Get("dialog.setting.button.restorePurchases");
        m_labelBtnPolicy.text = Localizator.Instance.Get("dialog.setting.button.privacyPolicy");
        m_labelBtnTermsOfUse.text = Localizator.Instance.Get("dialog.setting.button.termsOfUse");
        m_labelBtnSupport.text = Localizator.Instance.Get("dialog.setting.button.support");
        m_isDecoration = false;
    }

    public void OnClick(Button btn)
    {
        GameSoundManager.PlayButtonClickEffect();
        // Dispatch depends on the button GameObject names in the prefab; a name that matches no
        // case falls through and the button does nothing beyond the click sound.
        switch (btn.name)
        {
            case "ButtonCredits":
                DialogCredits.CreateAndShow();
                break;
            case "ButtonConnect":
                m_smartLoginController.ProfileButtonClick("dlg_settings");
                break;
            case "ButtonRestorePurchases":
            case "ButtonPrivacyPolicy":
            case "ButtonTermsOfUse":
            case "ButtonSupport":
                CheckInternet(btn.name);
                break;
        }
    }

    private void CheckInternet(string btnName)
    {
        // With no connection, the error dialog is shown and none of the four actions run.
        if (!bfgManager.checkForInternetConnection())
        {
            StandardDialogsFactory.ShowNoInternetError();
            return;
        }
        switch (btnName)
        {
            case "ButtonRestorePurchases":
                try
                {
                    // If billing has not initialized, the restore request is skipped with no
                    // message; only an exception thrown here shows the fallback message box.
                    if (PurchaseController.sharedInstance.IsBillingInitializeSucceeded)
                    {
                        PurchaseController.sharedInstance.processRestorePurchase();
                    }
                }
                catch (Exception)
                {
                    DialogGenericHelper.AddTitle(DialogMessageBox.CreateAndShow(), "Message").SetMessage("'Restore Purchases' not yet available");
                }
                return;
            case "ButtonPrivacyPolicy":
                try
                {
                    bfgManager.showPrivacy();
                }
                catch (Exception)
                {
                    DialogGenericHelper.AddTitle(DialogMessageBox.CreateAndShow(), "Message").SetMessage("'Privacy Policy' not yet available");
                }
                return;
            case "ButtonTermsOfUse":
                try
                {
                    bfgManager.showTerms();
                }
                catch (Exception)
                {
                    DialogGenericHelper.AddTitle(DialogMessageBox.CreateAndShow(), "Message").SetMessage("'Terms Of Use' not yet available");
                }
                return;
            case "ButtonSupport":
                OnBtnShowSupportClick();
                return;
            default:
                return;
        }
    }

    private static void OnBtnShowSupportClick()
    {
        // For a logged-in user, a loading dialog stays up while client support data is checked for
        // their UserId. The first callback opens the support page directly. The second opens it
        // only when no support dialog was shown, then hides the loading dialog through
        // HideLoadingEvent.
        if (SocialController.Instance.IsUserLoggedIn)
        {
            DialogLoading.CreateAndShow();
            UpdatesManager.Instance.CheckClientSupportEndShowDialogIfDataExists(SocialController.Instance.UserId, delegate
            {
                ShowBfgSupportPage();
            }, delegate(bool isDialogShowed)
            {
                if (!isDialogShowed)
                {
                    ShowBfgSupportPage();
                }
                EventDispatcher.Instance.Raise(new HideLoadingEvent());
            });
            return;
        }
        ShowBfgSupportPage();
    }

    private static void ShowBfgSupportPage()
    {
        try
        {
            bfgManager.showSupport();
        }
        catch (Exception)
        {
            DialogGenericHelper.AddTitle(DialogMessageBox.CreateAndShow(), "Message").SetMessage("'Support' not yet available");
        }
    }

    public void OnToggle(Toggle tgl)
    {
        // Changes made by Decoration are ignored here; see m_isDecoration.
        if (m_isDecoration)
        {
            return;
        }
        string name = tgl.name;
        if (name != null)
        {
            // A toggle with any other name still plays the click sound but changes no preference.
            if (!(name == "Sound"))
            {
                if (name == "Music")
                {
                    ChengeToggle(m_labelBtnMusic, m_liconMusic, !tgl.isOn);
                    Config.UserManager.Instance.SetValue("Music", !tgl.isOn);
                }
            }
            else
            {
                ChengeToggle(m_labelBtnSound, m_liconSound, !tgl.isOn);
                Config.UserManager.Instance.SetValue("Sound", !tgl.isOn);
            }
        }
        GameSoundManager.PlayButtonClickEffect();
    }

    private void ChengeToggle(Text label, ImageLoader icon, bool isOn)
    {
        // Keys and paths are built from the label's GameObject name; for a label named Sound that
        // is on, the text key is dialog.setting.button.SoundOn and the icon path is
        // Setting/ico_Sound_on.
        label.text = Localizator.Instance.Get("dialog.setting.button." + label.name + (isOn ? "On" : "Off"));
        icon.TexturePath = "Setting/ico_" + label.name + (isOn ? "_on" : "_off");
    }

    public static DialogSetting CreateAndShow()
    {
        GameObject gameObject = DialogGeneric2.CreateCanvasAndCreateDialog("Dialogs/DialogSetting");
        DialogSetting componentInChildren = gameObject.GetComponentInChildren<DialogSetting>();
        // Decoration runs here, synchronously after instantiation, so labels and toggles are
        // filled before Start creates the login controller.
        DialogGenericHelper.AddTitle(componentInChildren, Localizator.Instance.Get("dialog.setting.title")).Decoration();
        return componentInChildren;
    }

    public void ToggleUiToLoggedState(string profileButtonText, string userId, string userName)
    {
        m_labelBtnConnect.text = profileButtonText;
        // The profile label shows the user name and, on a second line, the SupportId of the saved
        // user.
        m_labelProfile.text = userName + "\nID: " + SocialController.Instance.SavedUser.SupportId;
        m_bonusIco.SetActive(false);
        m_labelProfile.gameObject.SetActive(true);
    }

    public void ToggleUiToNotLoggedState(string profileButtonText)
    {
        // The bonus badge and the login prompt stay visible only while the LoginBonusUsed
        // preference is false, which is its default.
        bool value = Config.UserManager.Instance.GetValue("LoginBonusUsed", false);
        m_labelBtnConnect.text = profileButtonText;
        m_labelProfile.text = Localizator.Instance.Get("dialog.setting.text.login");
        m_bonusIco.SetActive(!value);
        m_labelProfile.gameObject.SetActive(!value);
    }
}
