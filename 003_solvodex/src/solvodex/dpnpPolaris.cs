/*
 * Declares value codes, axis and key indices, and data structs for a head and two controllers. The
 * value-type enum first lists nine count entries, 0 to 8, then codes whose high byte names a group
 * and whose low byte names an item; each group number is its count entry plus one. PolarisData
 * keeps one int per axis and key name and one pose per device.
 */
using UnityEngine;

namespace solvodex{
	//
	//  DPNP_VALUE_TYPE
	//
	public enum DPNP_VALUE_TYPE
	{
		DPNP_VALUE_TYPE_POSE_COUNT = 0, 
		DPNP_VALUE_TYPE_POSITION_COUNT, 
		DPNP_VALUE_TYPE_TIME_COUNT, 
		DPNP_VALUE_TYPE_QUATERNION_COUNT, 
		DPNP_VALUE_TYPE_VECTOR_COUNT, 
		DPNP_VALUE_TYPE_AXIS_COUNT, 
		DPNP_VALUE_TYPE_BUTTON_COUNT, 
		DPNP_VALUE_TYPE_ATTRIBUTE_COUNT, 
		DPNP_VALUE_TYPE_FEEDBACK_COUNT,
		/// <summary>
		/// Each group's base shares its value with its first item, so POSE and POSE_W are both
		/// 0x0100; Enum.ToString on a shared value may return either name.
		/// </summary>
		DPNP_VALUE_TYPE_POSE = 0x0100,
		DPNP_VALUE_TYPE_POSE_W = 0x0100,
		DPNP_VALUE_TYPE_POSE_I = 0x0101,
		DPNP_VALUE_TYPE_POSE_J = 0x0102,
		DPNP_VALUE_TYPE_POSE_K = 0x0103,
		/// <summary>
		/// The item byte continues past the quaternion parts, so angular velocity X is 0x0104 and
		/// angular acceleration Z is 0x0109.
		/// </summary>
		DPNP_VALUE_TYPE_ANGULAR_VELOCITY_X = 0x104,
		DPNP_VALUE_TYPE_ANGULAR_VELOCITY_Y = 0x105,
		DPNP_VALUE_TYPE_ANGULAR_VELOCITY_Z = 0x106,
		DPNP_VALUE_TYPE_ANGULAR_ACCELERATION_X = 0x107,
		DPNP_VALUE_TYPE_ANGULAR_ACCELERATION_Y = 0x108,
		DPNP_VALUE_TYPE_ANGULAR_ACCELERATION_Z = 0x109,
		DPNP_VALUE_TYPE_POSITION = 0x0200,
		DPNP_VALUE_TYPE_POSITION_X = 0x0200,
		DPNP_VALUE_TYPE_POSITION_Y = 0x0201,
		DPNP_VALUE_TYPE_POSITION_Z = 0x0202,
		DPNP_VALUE_TYPE_POSITION_VELOCITY_X = 0x0203,
		DPNP_VALUE_TYPE_POSITION_VELOCITY_Y = 0x0204,
		DPNP_VALUE_TYPE_POSITION_VELOCITY_Z = 0x0205,
		DPNP_VALUE_TYPE_POSITION_ACCELERATION_X = 0x0206,
		DPNP_VALUE_TYPE_POSITION_ACCELERATION_Y = 0x0207,
		DPNP_VALUE_TYPE_POSITION_ACCELERATION_Z = 0x0208,
		DPNP_VALUE_TYPE_TIME = 0x0300,
		DPNP_VALUE_TYPE_TIME_CURRENT = 0x0300,
		DPNP_VALUE_TYPE_QUATERNION = 0x0400,
		DPNP_VALUE_TYPE_QUATERNION_W = 0x0400,
		DPNP_VALUE_TYPE_QUATERNION_I = 0x0401,
		DPNP_VALUE_TYPE_QUATERNION_J = 0x0402,
		DPNP_VALUE_TYPE_QUATERNION_K = 0x0403,
		DPNP_VALUE_TYPE_VECTOR = 0x0500,
		DPNP_VALUE_TYPE_VECTOR_X = 0x0500,
		DPNP_VALUE_TYPE_VECTOR_Y = 0x0501,
		DPNP_VALUE_TYPE_VECTOR_Z = 0x0502,
		DPNP_VALUE_TYPE_AXIS = 0x0600,
		/// <summary>
		/// BUTTON and KEYBOARD are both 0x0700 and cannot be told apart once stored.
		/// </summary>
		DPNP_VALUE_TYPE_BUTTON = 0x0700,
		DPNP_VALUE_TYPE_KEYBOARD = 0x0700,
		/// <summary>
		/// For example, 0x0805 shifted right by 8 gives group 8, the attributes, and masked with
		/// 0xFF gives item 5.
		/// </summary>
		DPNP_VALUE_TYPE_ATTRIBUTE = 0x0800,
		DPNP_VALUE_TYPE_ATTRIBUTE_DEVICE_STATUS = 0x0800,
		DPNP_VALUE_TYPE_ATTRIBUTE_DEVICE_NAME = 0x0801,
		DPNP_VALUE_TYPE_ATTRIBUTE_DEVICE_SERIAL_NUMBER = 0x0802,
		DPNP_VALUE_TYPE_ATTRIBUTE_DEVICE_VID = 0x0803,
		DPNP_VALUE_TYPE_ATTRIBUTE_DEVICE_PID = 0x0804,
		DPNP_VALUE_TYPE_ATTRIBUTE_FIRMWARE_VERSION = 0x0805,
		DPNP_VALUE_TYPE_ATTRIBUTE_HARDWARE_VERSION = 0x0806,
		DPNP_VALUE_TYPE_ATTRIBUTE_BACK_LIGHT = 0x0807,
		DPNP_VALUE_TYPE_ATTRIBUTE_P_SENSOR = 0x0808,
		DPNP_VALUE_TYPE_ATTRIBUTE_BATTERY_POWER = 0x0809,
		DPNP_VALUE_TYPE_ATTRIBUTE_RF_VERSION = 0x080a,
		DPNP_VALUE_TYPE_ATTRIBUTE_FPGA_VERSION = 0x080b,
		DPNP_VALUE_TYPE_ATTRIBUTE_RECENTER_GLOBAL = 0x080c,
		DPNP_VALUE_TYPE_ATTRIBUTE_FIX_POSE = 0x080d,
		DPNP_VALUE_TYPE_FEEDBACK = 0x0900,
		DPNP_VALUE_TYPE_FEEDBACK_BREATH_LIGHT = 0x0900,
		DPNP_VALUE_TYPE_FEEDBACK_MOTOR = 0x0901
	} ;

	//
	//  Polaris_Axis
	//
	public enum Polaris_Axis {
		/// <summary>
		/// Left axes take 0 to 3 and right axes 4 to 7, so each right entry is its left counterpart
		/// plus 4.
		/// </summary>
		Left_Controller_STICK_X,
		Left_Controller_STICK_Y,
		Left_Controller_LT,
		Left_Controller_LB,
		Right_Controller_STICK_X,
		Right_Controller_STICK_Y,
		Right_Controller_RT,
		Right_Controller_RB
	};
	
	//
	//  Polaris_Key
	//
	public enum Polaris_Key {
		/// <summary>
		/// Same layout as the axes: left keys 0 to 3, right keys 4 to 7.
		/// </summary>
		Left_Controller_Stick_Press = 0,
		Left_Controller_X,
		Left_Controller_Y,
		Left_Controller_Home,
		Right_Controller_Stick_Press,
		Right_Controller_A,
		Right_Controller_B,
		Right_Controller_Menu
	};

	//
	//  PolarisData
	//
	public struct PolarisData
	{
		public Pose Head_Pose;
		
		public Pose Left_Controller_Pose;
		public int Left_Controller_STICK_X;
		public int Left_Controller_STICK_Y;
		public int Left_Controller_LT;
		public int Left_Controller_LB;
		public int Left_Controller_Stick_Press;
		public int Left_Controller_X;
		public int Left_Controller_Y;
		public int Left_Controller_Home;

		public Pose Right_Controller_Pose;
		public int Right_Controller_STICK_X;
		public int Right_Controller_STICK_Y;
		public int Right_Controller_RT;
		public int Right_Controller_RB;
		public int Right_Controller_Stick_Press;
		public int Right_Controller_A;
		public int Right_Controller_B;
		public int Right_Controller_Menu;
	};
	
	//
	//  Pose
	//
	public struct Pose
	{
		/// <summary>
		/// Inside namespace solvodex, Pose names this struct even where a using directive imports
		/// another type of that name.
		/// </summary>
		public Vector3 position;
		public Quaternion orientation;
	};


}
