/*
 * Supplies a player profile built from fixed values scaled by SolvodexManager.worldScale. It is
 * loaded lazily on the first read of profile, or on demand through LoadProfile, which ignores its
 * username argument. The user count and user name methods report a single fixed user.
 */
using System.Runtime.InteropServices;
using UnityEngine;

namespace solvodex
{
    public class Setting
    {
        [DllImport("SolvodexUnity")]
        static extern solvodexProfile DpnuGetProfile(string filename, string product, string device,
            string user);

        [DllImport("SolvodexUnity")]
        static extern int DpnuGetUserCount();

        [DllImport("SolvodexUnity")]
        static extern string DpnuGetUsername(int index);

        public solvodexProfile profile
        {
            get
            {
                if (!_loaded)
                {
                    // LoadProfile sets _loaded, so later reads return the cached profile without
                    // rebuilding it.
                    LoadProfile(null);
                }
                return _profile;
            }
        }

        solvodexProfile _profile;
        bool _loaded;

        public int GetUserCount()
        {
            return 1;
        }

        public string GetUsername(int index)
        {
            return "user1";
        }

        public solvodexProfile LoadProfile(string username)
        {
            _profile.interpupillary_distance = 0.064f * SolvodexManager.worldScale;
            float height = 1.6f * SolvodexManager.worldScale;
            // With worldScale 1, height 1.6 gives a player_height of 1.7072, and
            // neck_to_eye_height becomes 1.7072 * 0.0625 = 0.1067.
            _profile.player_height = height * 1.067f;
            _profile.fov.x = 90;
            _profile.fov.y = 90;
            _profile.neck_to_eye_height = _profile.player_height * 0.0625f;
            _profile.eye_depth = 0.0805f * SolvodexManager.worldScale;
            _profile.gender = dpnpGENDER.SECRET;
            _loaded = true;
            return _profile;
        }
    }
}
