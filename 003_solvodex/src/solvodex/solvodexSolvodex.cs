/*
 * Declares configuration, usage-mode, message, eye and distortion selectors, together with
 * profile, device, prediction, sensor and transform structs built from plain float vectors.
 * Trailing COUNT and NUM entries equal the number of entries before them, except in the eye enum.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using AOT;
namespace solvodex{
	//
	//  dpnuCONFIG 
	//
	public enum dpnuCONFIG
	{
		dpnuCONFIG_FREEZE=0,
		dpnuCONFIG_INTERPUPILLARY,
		dpnuCONFIG_RENDER_FOVX,
		dpnuCONFIG_RENDER_FOVY,
		dpnuCONFIG_COUNT
	};

	public enum dpnuUsageMode
	{
		DPNU_UM_DEFAULT=0,
		DPNU_UM_SENSOR_ONLY,
		DPNU_UM_EDITOR_MODE,
		DPNU_UM_COUNT
	};
	
	public enum dpnhMESSAGE
	{
		dpnhMESSAGE_OK=0,
		dpnhMESSAGE_KEY,
		dpnhMESSAGE_MOUSE_BUTTON,
		dpnhMESSAGE_MOUSE_MOVE,
		dpnhMESSAGE_RESIZE,
		dpnhMESSAGE_DISPLAY_CHANGE,
		dpnhMESSAGE_NUM
	};
	
	//
	//  dpncEYE
	//
	public enum dpncEYE
	{
		LEFT = 0,
		RIGHT,
		BOTH_LEFT,
		BOTH_RIGHT,
		/// <summary>
		/// NUM is set to 2 and so equals BOTH_LEFT; a single switch cannot have separate case
		/// labels for both.
		/// </summary>
		NUM = 2
	};

	//
	//  dpncTwType
	//
	public enum dpncTwType
	{
		/// <summary>
		/// Values combine as bits: TW_DISTORTION is DISTORTION | TW, that is 1 | 2 = 3.
		/// </summary>
		NONE = 0,
		DISTORTION = 1,
		TW = 2,
		TW_DISTORTION = 3
	};

	public enum dpncAPPLY
	{
		/// <summary>
		/// Numbered 0 to 3 in the same order as dpncTwType, so casting one to the other maps
		/// DISTORTION to dpncAPPLY_DISTORTION, and so on.
		/// </summary>
		dpncAPPLY_NONE = 0,
		dpncAPPLY_DISTORTION,
		dpncAPPLY_TIMEWARP,
		dpncAPPLY_DISTORTION_TIMEWARP,
		dpncAPPLY_NUM
	}
	
	//
	//  dpnpGemder
	//
	public enum dpnpGENDER
	{
		SECRET = 0,
		MALE = 1,
		FEMALE = 2,
		NUM = 3
	};
	
	//
	//  solvodexProfile
	//
	public struct solvodexProfile
	{
		public	float				interpupillary_distance;
		public 	solvodexVector2           fov;
		public	float				neck_to_eye_height;
		public	float				eye_depth;
		public	float				player_height;
		public	dpnpGENDER		  	gender;
	}


	public struct dpnnDeviceInfo
	{
		public	float				ipd;
		public	int					resolution_x;
		public	int					resolution_y;
		public	float				fov_x;
		public	float				fov_y;
	};
	
	//
	//  dpnnPrediction
	//
	public struct dpnnPrediction
	{
		public	int					key;
		public	solvodexQuarterion		pose;
		public	solvodexVector3			position;
		public	double				time;
		private	double				sampleTime;
	}

	

	public struct solvodexSensorData
	{
		public solvodexVector3		angular_velocity;
		public solvodexVector3		linear_acceleration;
		public solvodexVector3		magnetometer;
	};

	public struct solvodexTransform
	{
		public solvodexQuarterion		q;
		public solvodexVector3			p;
	};
	
	public struct solvodexVector3
	{
		public float		x;
		public float		y;
		public float		z;

	};

	public struct solvodexVector2
	{
		public float		x;
		public float		y;
	};

	//
	//  HmdVector3_t
	//
	public struct HmdVector3_t
	{
		/// <summary>
		/// Three unnamed float components; HmdQuad_t below holds four of these as corners.
		/// </summary>
		public float		v0;
		public float		v1;
		public float		v2;
	};

	//
	//  HmdQuad_t
	//
	public struct HmdQuad_t
	{
		public HmdVector3_t		vCorners0;
		public HmdVector3_t		vCorners1;
		public HmdVector3_t		vCorners2;
		public HmdVector3_t		vCorners3;
	};

}
