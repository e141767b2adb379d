/*
 * Exposes one static cheat flag, false at start, read and written through CheatsEnabled without
 * any instance.
 */
using UnityEngine;

namespace ValroVio {
    public class DebugCheats : MonoBehaviour {

        static bool cheatsEnabled = false;

        public static bool CheatsEnabled
        {
            get
            {
                return DebugCheats.cheatsEnabled;
            }
            set
            {
                DebugCheats.cheatsEnabled = value;
            }
        }
    }
}
