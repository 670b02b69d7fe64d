/*
 * Offers a choice between keeping local progress and replacing it with a pending cloud copy.
 * CreateAndShow builds the dialog, and Init parses the pending config text. Init refuses and
 * closes on empty text, a parse failure or a version above 4; otherwise it migrates the data to
 * version 4, and Start fills the labels from it. Each choice opens a confirmation box whose
 * confirm button applies the choice and starts ProcessSceneChangeOnClose, while the box's
 * end-of-hide callback sets m_allowLoadNextScene, so the scene changes only after the box has
 * hidden. Closing this dialog takes the cancel path and sets that flag at once.
 */
using System;
using CodeStage.AntiCheat.ObscuredTypes;
using DG.Tweening;
using Social;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using Config;
using Logger = Sellevo.Core.Logger;


/// <summary>
/// Passed to CreateAndShow. Each Scenes field names the scene to load for one outcome, and
/// Scenes.Unknown means that outcome loads no scene.
/// </summary>
public class DialogSyncDef
{
	public PendingProgress PendingProgress;

	public Scenes SceneToLoadOnLocalSync;
	public Scenes SceneToLoadOnCloudSync;
	public Scenes SceneToLoadOnCancel;

	public bool ShowLoadingOnSceneChange;
}

public class DialogSync : DialogGeneric2
{
	[Header("Properties DialogSync")]
	[SerializeField]
	Text m_message;

	[SerializeField]
	Text m_titleSecond;

	[SerializeField]
	Text m_labelLevel;

	[SerializeField]
	Text m_labelResourses;

	[SerializeField]
	Text m_labelBoosters;

	[SerializeField]
	Text m_countCoins;

	[SerializeField]
	Text m_countStone;

	[SerializeField]
	Text m_countGem;

	[SerializeField]
	Text m_countLightning;

	[SerializeField]
	Text m_countJonh;

	[SerializeField]
	Text m_labelBtnLocal;

	[SerializeField]
	Text m_labelBtnReplace;

	DialogSyncDef m_def;
	ConfigHandler m_config;

	/// <summary>
	/// Gate polled by the sequence in ProcessSceneChangeOnClose. It is set by a confirmation box's
	/// end-of-hide callback or by ProcessOnCancel, and cleared as soon as the poll sees it.
	/// </summary>
	bool m_allowLoadNextScene;

	public static DialogSync CreateAndShow(DialogSyncDef def)
	{
		GameObject root = CreateCanvasAndCreateDialog("Dialogs/DialogSync");

		DialogSync dlg = root.GetComponentInChildren<DialogSync>();
		dlg.Init(def);

		return dlg;
	}

	void Init(DialogSyncDef def)
	{
		m_def = def;

		// Each failure path shows a localized error and closes the dialog before m_config is used
		// any further.
		if(m_def.PendingProgress == null || string.IsNullOrEmpty(m_def.PendingProgress.ConfigText))
		{
			Logger.Log("DialogSync: Error: null or empty pendingProgress");

			StandardDialogsFactory.ShowError(Localizator.Instance.Get("sync.dlg.broken.file.message"));

			CloseDialog();
			return;
		}

		m_config = new ConfigHandler(false, false);

		bool isParsed = m_config.LoadFromString(m_def.PendingProgress.ConfigText);
		if(!isParsed)
		{
			Logger.Log("DialogSync: Error: can't parse ConfigText");

			StandardDialogsFactory.ShowError(Localizator.Instance.Get("sync.dlg.broken.file.message"));

			CloseDialog();
			return;
		}

		// A version above 4 is reported as a too-old client. Anything up to 4 is migrated in place
		// on m_config.Data to version 4.
		int serverConfigVersion = m_config.Data.GetValue<int>("Version");
		if(serverConfigVersion > 4)
		{
			Logger.Log("DialogSync: Error: serverConfigVersion > Versions.USER_PROGRESS");

			StandardDialogsFactory.ShowError(Localizator.Instance.Get("sync.dlg.old.client.version.message"));

			CloseDialog();
			return;
		}

		UserManagerInitializer.Migrate(m_config.Data, serverConfigVersion, 4);
	}

	/// <summary>
	/// Example: 2 d 14 h 32 min 15 s gives "2" day-abbr " 14" hour-abbr " 32" minute-abbr. Days and
	/// hours appear only when above zero, minutes always appear, and seconds are dropped.
	/// </summary>
	public static string TimeSpanToString(TimeSpan timeSpan)
	{
		int days = timeSpan.Days;
		int hours = timeSpan.Hours;
		int minutes = timeSpan.Minutes;

		string format = string.Empty;

		if(days > 0)
		{
			format += days + Localizator.Instance.Get("common.abbr.day") + " ";
		}

		if(hours > 0)
		{
			format += hours + Localizator.Instance.Get("common.abbr.hour") + " ";
		}

		format += minutes + Localizator.Instance.Get("common.abbr.minute");

		return format;
	}

	public void Start()
	{
		// Loaded with m_config.Data as its container, so the level shown comes from the pending
		// copy.
		LevelsControllerEngine levelsConroller = new LevelsControllerEngine();
		levelsConroller.Load(new LevelsControllerConfig{
			AllowInit = false,
			Container = m_config.Data
		});

		SetTitle(Localizator.Instance.Get("dialog.sync.title"));

		m_message.text = Localizator.Instance.Get("dialog.sync.message");
		m_titleSecond.text = string.Format(Localizator.Instance.Get("dialog.sync.timespan.mask"), TimeSpanToString(m_def.PendingProgress.TimeSpan));

		m_labelLevel.text = Localizator.Instance.Get("dialog.sync.label.level").Replace("{0}", levelsConroller.GetLastUnlockedLevelId());

		m_labelResourses.text = Localizator.Instance.Get("dialog.sync.label.resourses");
		m_labelBoosters.text = Localizator.Instance.Get("dialog.sync.label.boosters");
		
		m_labelBtnLocal.text   = Localizator.Instance.Get("dialog.sync.btn.local");
		m_labelBtnReplace.text = Localizator.Instance.Get("dialog.sync.btn.replace");

		// Counts are read from the pending copy and default to 0 for a missing key. The two
		// currencies show bare numbers, and the three Pgot values get an "x" prefix.
		m_countCoins.text = m_config.Data.GetValue<ObscuredInt>(CurrencyType.Coin.ToString(), 0).ToString();
		m_countStone.text = m_config.Data.GetValue<ObscuredInt>(CurrencyType.SpecialStone.ToString(), 0).ToString();
		
		m_countGem.text = "x" + m_config.Data.GetValue<ObscuredInt>(CurrencyType.PgotCrystal.ToString(), 0);
		m_countLightning.text = "x" + m_config.Data.GetValue<ObscuredInt>(CurrencyType.PgotSaw.ToString(), 0);
		m_countJonh.text = "x" + m_config.Data.GetValue<ObscuredInt>(CurrencyType.PgotJohn.ToString(), 0);

		// The close button takes the cancel path, which sets the gate itself because no
		// confirmation box is shown.
		SetCallbackOnCloseButton(ProcessOnCancel);
	}

	void ProcessOnCancel()
	{
		m_allowLoadNextScene = true;
		ProcessSceneChangeOnClose(DialogSyncResult.Cancel);
	}

	/// <summary>
	/// Waits for the confirmation box, if any, to finish hiding before changing scene, then optionally
	/// raises the loading transition.
	/// </summary>
	void ProcessSceneChangeOnClose(DialogSyncResult dialogResult)
	{
		Logger.LogWarning("DialogSync: ProcessSceneChangeOnClose: " + dialogResult);

		// If the scene for the result is Unknown, or the result is unhandled, scene stays Unknown
		// and nothing below runs, including the input lock.
		Scenes scene = Scenes.Unknown;
		switch(dialogResult)
		{
			case DialogSyncResult.Cancel:
			{
				scene = m_def.SceneToLoadOnCancel;
				break;
			}
			case DialogSyncResult.Cloud:
			{
				scene = m_def.SceneToLoadOnCloudSync;
				break;
			}
			case DialogSyncResult.Local:
			{
				scene = m_def.SceneToLoadOnLocalSync;
				break;
			}
		}

		if(scene != Scenes.Unknown)
		{
			// Nothing in this method enables input again.
			InputController.Instance.InputEnabled = false;

			string uniqueId = UniqueAnimationId.Get();
			// Polls every 0.01s until the flag is set (by a confirmation box's hide animation, or
			// beforehand on cancel); the
			// sequence kills itself on the first pass that sees it.
			DOTween.Sequence().SetId(uniqueId).AppendCallback(() =>
			{
				if(m_allowLoadNextScene)
				{
					m_allowLoadNextScene = false;

					// Stops the polling loop so the code below runs once.
					DOTween.Kill(uniqueId);

					// After a further 0.5 s, the transition event is raised if loading is to be
					// shown. When the current scene is Main, or Unknown with a loaded level index
					// other than 2, needDelay turns false and this method never calls Load.
					// Otherwise Load runs after 0.3 s with loading shown, or after 0 s without it.
					DOTween.Sequence().AppendInterval(0.5f).AppendCallback(() =>
					{
						bool needDelay = true;

						if(m_def.ShowLoadingOnSceneChange)
						{
							if( ScenesManager.Instance.CurrentScene == Scenes.Main ||
								(ScenesManager.Instance.CurrentScene == Scenes.Unknown && Application.loadedLevel != 2))
							{
								needDelay = false;
							}

							Logger.LogWarning("DialogSync: StartSceneTransitionEvent-Showed event raised");
							EventDispatcher.Instance.Raise(new StartSceneTransitionEvent
							{
								State = SceneTransitionState.Showed,
								Animated = true
							});
						}

						if(needDelay)
						{
							DOTween.Sequence().AppendInterval(m_def.ShowLoadingOnSceneChange ? 0.3f : 0.0f).AppendCallback(() =>
							{
								Logger.LogWarning("DialogSync: LoadScene: " + scene);
								ScenesManager.Instance.Load(scene);
							});
						}
					});
				}
			}).AppendInterval(0.01f).SetLoops(int.MaxValue);
		}
	}

	public void OnClick(Button btn)
	{
		GameSoundManager.PlayButtonClickEffect();

		// The confirm lambdas close this dialog through this reference after starting the scene
		// change.
		DialogSync parent = this;

		switch(btn.name)
		{
			case "ButtonLocal":
			{
				// Box with title, message, an orange confirm button and a blue cancel button that
				// does nothing. Confirm switches sync to local, starts the polling scene change
				// for the Local result and closes this dialog. The load waits until the box's
				// EndHideAnimation callback opens the gate.
				DialogBaseHelper.AddCallbackOnEvent<DialogMessageBox>( DialogGenericHelper.AddButton( DialogGenericHelper.AddButton( DialogGenericHelper.AddTitle(DialogMessageBox.CreateAndShow(), Localizator.Instance.Get("sync.dlg.use.local.confirm.title")).SetMessage(Localizator.Instance.Get("sync.dlg.use.local.confirm.message")), new DialogButtonDef { ButtonType = DialogButtonType.Orange, Text = Localizator.Instance.Get("common.btn.confirm") }, () =>
					{
						SyncController.Instance.OnSyncToLocal();

						ProcessSceneChangeOnClose(DialogSyncResult.Local);

						parent.CloseDialog();
					}
				), new DialogButtonDef { ButtonType = DialogButtonType.Blue, Text = Localizator.Instance.Get("common.btn.cancel") }, () =>
					{

					}
				), DialogState.EndHideAnimation, () =>
				{
					m_allowLoadNextScene = true;
				});

				break;
			}
			case "ButtonReplace":
			{
				// Confirm writes the pending config over the current progress file. On failure it
				// shows an error and changes no scene; on success it marks cloud sync and starts
				// the scene change only when a cloud scene is set. This dialog closes in both
				// cases, and the gate again opens when the box finishes hiding.
				DialogBaseHelper.AddCallbackOnEvent<DialogMessageBox>( DialogGenericHelper.AddButton( DialogGenericHelper.AddButton( DialogGenericHelper.AddTitle(DialogMessageBox.CreateAndShow(), Localizator.Instance.Get("sync.dlg.use.cloud.confirm.title")).SetMessage(Localizator.Instance.Get("sync.dlg.use.cloud.confirm.message")), new DialogButtonDef { ButtonType = DialogButtonType.Orange, Text = Localizator.Instance.Get("common.btn.confirm") }, () =>
					{
						bool replaced = UserManagerInitializer.ReplaceCurrentProgressFile(m_def.PendingProgress.ConfigText, true, false);
						if(!replaced)
						{
							StandardDialogsFactory.ShowError(Localizator.Instance.Get("sync.dlg.error.on.apply.message"));
						}
						else
						{
							SyncController.Instance.OnSyncToCloud();

							if(m_def.SceneToLoadOnCloudSync != Scenes.Unknown)
							{
								ProcessSceneChangeOnClose(DialogSyncResult.Cloud);
							}
						}

						parent.CloseDialog();
					}
				), new DialogButtonDef { ButtonType = DialogButtonType.Blue, Text = Localizator.Instance.Get("common.btn.cancel") }, () =>
					{

					}
				), DialogState.EndHideAnimation, () =>
				{
					m_allowLoadNextScene = true;
				});

				break;
			}
		}
	}

	public static void DebugShow()
	{
		// Builds a pending copy from the current user progress serialized under "config", with a
		// fixed age of 2 d 14 h 32 min 15 s.
		CreateAndShow(new DialogSyncDef { PendingProgress = new PendingProgress
													{ConfigText = UserManager.Instance.Serialize("config"),
														TimeSpan = new TimeSpan(2, 14, 32, 15)}});
	}
}
