/*
 * Login step of the user flow. AfterInputAllInformation sends the phone number and encrypted
 * password with ParseReturnJson as the callback, then opens a waiting popup. On a 200 status, the
 * reply body's session id, user id, nickname and avatar are read and saved through SolvodexJNI and
 * the account singletons. The wait then ends and the login confirm window opens. On any other
 * status, the wait ends and the server message is shown as an input tip.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using MiniJSON;

	public class UserLogin : UserManagerBase
	{
		private string _avatar;
		private string _nickname;
		public GameObject WaitingPopup;
		private GameObject _popWindow;
		/// <summary>
		/// Opens the waiting popup at the origin with no rotation; EndWaiting doubles as its
		/// timeout callback.
		/// </summary>
		private void Waiting()
		{
			WaitingData waitingdata = new WaitingData();
			waitingdata.title = LocalStrings.Instance().Get(36359);
			waitingdata.showtime = 60000;
			waitingdata.timeoutCallback = EndWaiting;
			Vector3 pos = new Vector3(0,0,0);
			Quaternion rot;
			rot = new Quaternion ();
			rot = Quaternion.Euler(0,0,0);
			_popWindow = ((LauncherApp)GetComponentInParent (typeof(LauncherApp))).OpenPopupWaiting (WaitingPopup, pos, rot, waitingdata, null);
		}
		protected void EndWaiting()
		{
			// Acts only while a popup is recorded, so the timeout and the reply handler can both
			// call it without a second HandlePopMessage.
			if (_popWindow != null) {
				MonoBehaviourSingleton<InputMessageCenter>.Instance.HandlePopMessage();
				_popWindow = null;
			}
		}
		protected override int GetInputManagerStringIndex(InputType step)
		{
			int stringIndex = 0;
			
			switch (step) 
			{
			case InputType.EN_NICKNAME:
			{
				stringIndex = 51445;
				break;
			}
			case InputType.EN_PASSWORD:
			{
				stringIndex = 51439;
				break;
			}
			default:
				break;
			}
			
			return stringIndex;
		}
		protected override void AfterInputAllInformation()
		{
			string strLoginURL = "https://passport.vendor.example/api/user/login?";
			
			strLoginURL += "username=";
			strLoginURL += _cellnumber;
			
			strLoginURL += "&password=";
			
			_password = TripleDESCSPEncrypt.EncryptPassword (_password);
			strLoginURL		+= WWW.EscapeURL(_password);
			
			SendHttpRequest(strLoginURL, ParseReturnJson);

			// The empty-reply path and both status paths in ParseReturnJson end this wait.
			Waiting ();

		}
		void SyncToPersonalAccount()
		{
			AccountManager.Instance._sessionid = _sessionid;

			SolvodexJNI.SaveIsLogin (true);
			// The nickname is saved twice: first as the phone number, then as the value read from
			// the reply.
			SolvodexJNI.SaveNickName (_cellnumber);
			SolvodexJNI.SaveUserAccount (_cellnumber);
			// At this point _password holds the encrypted form, because AfterInputAllInformation
			// overwrote it.
			SolvodexJNI.SavePassword (_password);

			SolvodexJNI.SaveUserId (_userid);
			SolvodexJNI.SaveNickName (_nickname);
			SolvodexJNI.SaveAvatar (_avatar);

			PersonalCenter.Instance.UpdatePersonData ();

			AccountManager.Instance.SetTimer ();
		}
		void ParseReturnJson(string jsonData)
		{
			if (string.IsNullOrEmpty(jsonData))
			{
				Debug.Log ("json data is null");
				EndWaiting();
				return;
			}

			Debug.Log("ParseReturnJson JsonData received");
			Dictionary<string,object> resDict = Json.Deserialize(jsonData) as Dictionary<string,object>;
			
			if (resDict != null && resDict.ContainsKey("header"))
			{
				Dictionary<string,object> dictHeader = resDict["header"] as Dictionary<string,object>;
				if (dictHeader.ContainsKey("retStatus"))
				{

					if (!(dictHeader["retStatus"].ToString().Equals("200")))
					{
						EndWaiting();
						string tips = dictHeader["retMessage"].ToString();
						_inputManager.showTipsAccordingToInput(tips);
						Debug.Log("ParseAuthcode failed, retStatus: " + dictHeader["retStatus"].ToString());
						
					}
					else
					{
						// Keys missing from the body leave the matching fields at their previous
						// values, which SyncToPersonalAccount then saves.
						if (resDict.ContainsKey("body"))
						{
							Dictionary<string,object> dictBody = resDict["body"] as Dictionary<string,object>;
							if (dictBody.ContainsKey("sessid"))
							{
								_sessionid = dictBody["sessid"].ToString();
							}
							if (dictBody.ContainsKey("userid"))
							{
								_userid = dictBody["userid"].ToString();
							}
							
							if (dictBody.ContainsKey("nickname"))
							{
								_nickname = dictBody["nickname"].ToString();
							}
							if(dictBody.ContainsKey("avatar"))
							{
								_avatar = dictBody["avatar"].ToString();
							}
						}

						SyncToPersonalAccount();
						EndWaiting();
						((UserManagerController)GetComponentInParent(typeof(UserManagerController))).ShowConfirmWindow(UserManagerController.WindowType.USER_LOGIN);
					}
				}
			}
		}
	}
