/*
 * Row type for the SQLite4Unity3d videos table. It holds a path plus integer mode and encrypted
 * values, with getters and a ToString for logging.
 */
using SQLite4Unity3d;
using UnityEngine;

namespace SQLite
{
    public class videos : MonoBehaviour
    {

        public videos()
        {
        }

        [PrimaryKey, AutoIncrement]
        public string path { get; set; }
        public int mode { get; set; }
        public int encrypted { get; set; }

        public override string ToString()
        {

            return string.Format("[videos: path={0}, mode={1},  encrypted={2}]", path, mode, encrypted);
        }

        public int getMode()
        {
            return mode;
        }

        public int getEncrypted()
        {
            return encrypted;
        }

    }
}
