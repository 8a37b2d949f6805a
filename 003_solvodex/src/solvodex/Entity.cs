/*
 * Defines the callback signature that receives a MessageBase argument, and the numbered message
 * kinds; the values are explicit and skip 1, 11 and 24.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using AOT;
namespace solvodex{
	//
	//  MessageHandler
	//
	public delegate void MessageHandler(MessageBase param);

	//
	//  MessageType
	//
	public enum MessageType
	{
		/// <summary>
		/// Numbers are fixed explicitly, so an integer cast to MessageType should match one of
		/// them; any other integer still casts without error but has no name.
		/// </summary>
		WIFI_CHANGED = 2,
		SETTINGBAR_BT_CHANGED = 3,
		LAUNCHER_CONNECTIONG_CHANGED = 4,
		POWER_SCREEN_ON = 5,
		POWER_SCREEN_OFF = 6,
		MEMORY_CLEANED = 7,
		PACKAGE_INSTALL_ACT = 8,
		VOLUME_CHANGED = 9,
		PACKAGE_UNINSTALL_ACT = 10,
		WIFIP2P_STATUS_CHANGE = 12,
		HIGH_FPS_RENDER = 13,
		LOW_FPS_RENDER = 14,
		NEW_DEVICE_MOUNTED = 15,
		BATTERY_CHANGED = 16,
		WIFI_STATUS_CALLBACK = 17,
		BT_STATUS_CALLBACK = 18,
		HEADSET_OUT_CALLBACK = 19,
		MEDIA_PLAY_PAUSE = 20,
		MEDIA_PLAY_VIDEO = 21,
		GUIDE_SEQUENCE = 22,
		FILE_OPERATE_CALLBACK = 23,
		POP_NOTIFICATION_TIPS = 25,
		MEDIA_STOP_PLAY = 26,
		MEDIA_PAUSE_PLAY = 27,
		MEDIA_PLAY_SEEK = 28,
		MEDIA_PLAY_PREPARED = 29,
		PLAYER_FREEZE = 30,
		USER_CONTROL = 31,
		TOKEN_INFO = 32,
		PREV_ACTIVITY = 33,
		UPDATE_CURRENT_RAYCASTER = 34,
		DPNCONTROLLER_STATE_CALLBACK = 35,
		REMOTE_SRT_FOUND = 36,
		REMOTE_SRT_READED = 37
	};
	
}
