using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Collections;

using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Assertions;

using DG.Tweening;
using Sellevo.Core;

#if UNITY_IOS
#endif

public class RaveController : MonoBehaviour
{
	public static RaveController Instance;

	private bool m_isInitialized = false;

	public Dictionary<string, Texture2D> ContactsPictures = new Dictionary<string, Texture2D>();

	//Sets the raveId for the reporter, usefull for debugging.
	public void SetRaveIdForReporter()
	{
		try
		{
			object[] raveId = new object[1];
			var isNull = RaveUsersManager.Current == null;
			var isGuest = (isNull ? false : !RaveUsersManager.Current.isGuest);
			raveId[0] = (isNull ? string.Empty : RaveUsersManager.Current.raveId);

			using (AndroidJavaClass jo = new AndroidJavaClass("com.bigfishgames.bfgunityandroid.RaveReporter"))
			{
				Logger.LogFormat("RaveController: SetRaveIdForReporter: isNull: {0}, isGuest: {1}, id: '{2}'", isNull, isGuest, raveId[0]);
				jo.CallStatic("SetRaveId", raveId);
			}
		}
		catch (Exception e)
		{
			Logger.LogError(e.Message);
		}
	}
	
	public void OnBfgSdkInitialized() // For Android plugin
	{
		Logger.Log("JAVA -> C#: RaveController: OnBfgSdkInitialized");

		NotifyRaveInitialized();
	}

	public bool IsInitialized
	{
		get
		{
			return m_isInitialized;
		}
	}

	#region Properties

	public RaveUser RaveUser
	{
		get
		{
			if (!m_isInitialized)
			{
				return null;
			}

			return RaveUsersManager.Current;
		}
	}
	public List<RaveContact> RaveContacts
	{
		get
		{
			return RaveContactsManager.All;
		}
	}

	public bool IsLoggedIn
	{
		get
		{
			return false;
		}
	}

	#endregion

	#region Initializes

	

	void Awake()
	{
		Logger.Log("RaveController: Awake");

		if (FindObjectsOfType<RaveController>().Any(obj => obj != this))
		{
			gameObject.SetActive(false);
			Destroy(gameObject);
			return;


		}
		DontDestroyOnLoad(gameObject);


		gameObject.name = "[RaveController]";
		Instance = this;

		InitializeRave();
	}

	#endregion

	#region Login, Logout

	public delegate void RaveLoginCallback(RaveCallbackResult result, string error);
	public void LogIn(RaveLoginCallback onComplete)
	{
		Logger.Log("RaveController: LogIn");

		RaveSocial.ShowLoginScene((result, signUpData, error) => {
			onComplete(result, error);
		});
	}
	public void LogOut(RaveCompletionCallback onComplete, bool manual)
	{
		Logger.Log("RaveController: LogOut");

		if (manual)
		{
			RaveSocial.LogOut(onComplete);
		}
		else
		{
			onComplete(null);
		}
	}
	#endregion

	#region Profile

	public void ManageProfile(BigFishSignUpSceneCallback callback)
	{
		RaveSocial.ShowAccountInfoScene(callback);
	}

	#endregion


	#region Pictures
	public void UpdateImage(Image image, string raveId, string pictureUrl)
	{
		Texture2D picture;

		bool hasExisting = this.ContactsPictures.TryGetValue(raveId, out picture);
		if (hasExisting)
		{
			var rect = new Rect(0, 0, picture.width, picture.height);
			image.sprite = Sprite.Create(picture, rect, new Vector2(0.5f, 0.5f), 100);
		}
		else
		{
			CoroutineExecuter.Execute(UpdateIcon(raveId, pictureUrl, () => {
				picture = this.ContactsPictures[raveId];
				var rect = new Rect(0, 0, picture.width, picture.height);
				image.sprite = Sprite.Create(picture, rect, new Vector2(0.5f, 0.5f), 100);
			}));
		}
	}
	#endregion

	#region Contacts

	private void LoadContacts()
	{
		Logger.Log("RaveController: LoadContacts");

		RaveContactsManager.UpdateAll(error =>
		{
			if (RaveSocial.HasError(error))
			{
				Logger.LogError(error);

				return;
			}

			foreach (RaveContact contact in this.RaveContacts)
			{
				Logger.Log("RaveController: Contact loaded: " + contact.displayName);
			}
		});
	}

	#endregion

	#region Current User

	private void LoadUser()
	{
		Logger.Log("RaveController: LoadUser");

		RaveUsersManager.UpdateCurrent(error =>
		{
			if (RaveSocial.HasError(error))
			{
				Logger.LogError(error);

				return;
			}

			Logger.Log("RaveController: User loaded: " + this.RaveUser.displayName);
		});
	}

	#endregion

	private IEnumerator UpdateIcon(string raveId, string url, System.Action action)
	{

		if (ContactsPictures.ContainsKey(raveId)) yield break;
		WWW www = new WWW(url);
		yield return www;
		if (!string.IsNullOrEmpty(www.error))
		{
			Logger.LogError(www.error);
			yield break;
		}
		
		string path = Path.Combine(Application.persistentDataPath, "userAvatar.png");
		File.WriteAllBytes(path, www.bytes);
		
		Texture2D newImage = new Texture2D(2, 2);
		newImage.LoadImage(www.bytes);
		
	
		ContactsPictures[raveId] = newImage;
		action();
	}

	private void InitializeRave()
	{

		Logger.Log("RaveController: Initialize");
		string id = UniqueAnimationId.Get();

		DOTween.Sequence().SetId(id).AppendInterval(13.0f).AppendCallback(() => {
			EventDispatcher.Instance.Raise(new RaveInitializationStuckEvent());
		});

		// Initialize
		RaveSocial.Initialize(error =>
		{
			DOTween.Kill(id);

			if (!string.IsNullOrEmpty(error))
			{
				Logger.Log("RaveController: Initialize: Error: " + error);
				StandardDialogsFactory.ShowError(Localizator.Instance.Get("dlg.rave.init.error.message"));
			}
			else
			{
				Logger.Log("RaveController: Initialized!");
				RaveUsersManager.AddCurrentUserObserver(new RaveControllerRaveCurrentUserObserver());
				AndroidJavaClass playerClass = new AndroidJavaClass("com.bigfishgames.bfgunityandroid.BFGUnityPlayerNativeActivity");
				playerClass.CallStatic("InitBfgActivity");
				SetRaveIdForReporter();
			}		
		});
	}

	private void NotifyRaveInitialized()
	{
		Logger.Log("RaveController: NotifyRaveInitialized");
		Logger.Log("Wait for scene loaded...");
		var id = UniqueAnimationId.Get();
		ScenesManager sm = ScenesManager.Instance;
		DOTween.Sequence().
		SetId(id).
		AppendCallback(() => {
			if ((sm.CurrentScene == Scenes.Main || sm.CurrentScene == Scenes.Map) && (ApplicationController.Instance != null))
			{
				Logger.Log("Loaded scene detected: " + sm.CurrentScene);
				DOTween.Kill(id);
				m_isInitialized = true;
				EventDispatcher.Instance.Raise(new RaveInitializedEvent());
			}
			else
			{
					Logger.LogFormat("Current scene: {0}. Wait...", sm.CurrentScene);
			}
		}).
		AppendInterval(0.05f).
		SetLoops(int.MaxValue);
	}
}
