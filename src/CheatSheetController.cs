/*
 * Runs the cheat-sheet screen. On start it shows the build string, stores IsCheating as 1 and
 * raises a transition to the Hided state with no animation. Its button handlers do one of three
 * things: return to the main scene, ask before resetting all user data, or set every currency from
 * Coin to Life to one value and reload this scene so its editors reread the values.
 */
using CodeStage.AntiCheat.ObscuredTypes;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class CheatSheetController : MonoBehaviour
{
    [SerializeField] private Text m_textVersion;

    // Use this for initialization
    private void Start()
    {
        // With the constants in Versions, this label reads v1.0.000_Prod.
        m_textVersion.text = "v" + Versions.GAME + "_" + Versions.SERVER;
        Config.UserManager.Instance.SetValue("IsCheating", (ObscuredInt)1);

        EventDispatcher.Instance.Raise(new StartSceneTransitionEvent
        {
            State = SceneTransitionState.Hided,
            Animated = false
        });
    }

    // Update is called once per frame
    private void Update()
    {

    }

    public void OnBackClick()
    {
        // The avatar is placed on the last unlocked level before the main scene loads.
        PlayerAvatar.SetPositionInConfig(LevelsController.Instance.GetLastUnlockedLevelId());
        ScenesManager.Instance.LoadScene(Scenes.Main);
    }

    public void OnBtnResetClick()
    {
        const string TITLE = "resetProgress.dialog.title";
        const string MESSAGE = "resetProgress.dialog.message";

        UnityEngine.Events.UnityAction action = () =>
        {
            UserManagerInitializer.ResetAll();
        };

        DialogMessageBox dialog = DialogMessageBox
            .CreateAndShow()
            .AddTitle(Localizator.Instance.Get(TITLE))
            .SetMessage(Localizator.Instance.Get(MESSAGE))
            .SetMessageAlignment(TextAnchor.MiddleCenter);

        // The dialog gets a single button, and that button runs the reset.
        dialog.AddButton(new DialogButtonDef(), action);
    }

    public void SetFullValueResource()
    {
        // The loop walks the enum by value from Coin up to Life inclusive, so every member whose
        // value lies between them is set as well; each member's name is its storage key.
        for (CurrencyType type = CurrencyType.Coin; type <= CurrencyType.Life; type++)
        {
            Config.UserManager.Instance.SetValue(type.ToString(), (ObscuredInt)999999);
        }
        // Reloading the cheat-sheet scene makes its editors read back the new values.
        ScenesManager.Instance.LoadScene(Scenes.CheatSheet);
    }

    public void SetZeroValueResource()
    {
        for (CurrencyType type = CurrencyType.Coin; type <= CurrencyType.Life; type++)
        {
            Config.UserManager.Instance.SetValue(type.ToString(), (ObscuredInt)0);
        }
        ScenesManager.Instance.LoadScene(Scenes.CheatSheet);
    }
}
