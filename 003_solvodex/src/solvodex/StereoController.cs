/*
 * Holds render settings: a depth enum whose values equal bit counts, a screen output mode, and a
 * serializable struct grouping them.
 */
using UnityEngine;
using UnityEngine.Rendering;
using System;
using AOT;

namespace solvodex
{
	// stereo render target select
	public enum TEXTURE_DEPTH : int
	{
		_0 = 0,
		_16 = 16,
		_24 = 24
	}

	// stereo render mode select
    public enum dpncOutputMode
    {
        /// <summary>
        /// NONE is -1 and the rest count up from 0, so BOTH_DISTORTION is 3.
        /// </summary>
        NONE = -1,
        LEFT_EYE = 0,
        RIGHT_EYE,
        BOTH_NORMAL,
        BOTH_DISTORTION
    };

	// setting profile info define
	[System.Serializable]
	public struct SettingInfo
	{
        public dpncOutputMode               pcScreenOutputMode;
		public TEXTURE_DEPTH				eyeTextureDepth;
		public float						worldScale;
		public int							minimumVsync;
		public bool 						resetTrackerOnLoad;
		public float						eyeTextureScale;
		public bool 						polarisSupport;
	}
}
