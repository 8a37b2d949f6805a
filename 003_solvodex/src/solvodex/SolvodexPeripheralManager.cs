/*
 * Keeps one process-wide list of peripherals and relays update, pause and resume calls to each
 * registered one in the order added. Peripherals join through AddPeripheral and leave through
 * RemovePeripherals.
 */
using System.Collections.Generic;
using UnityEngine;
namespace solvodex
{
    internal static class SolvodexPeripheralManager
    {
        private static readonly List<BasePeripheral> s_Peripherals = new List<BasePeripheral>();
        public static void AddPeripheral(BasePeripheral basePeripheral)
        {
            // The log is written before the duplicate check, so re-adding a registered peripheral
            // still logs but leaves the list unchanged.
            Debug.Log("SolvodexPeripheralManager: add " + basePeripheral);
            if (s_Peripherals.Contains(basePeripheral))
            {
                return;
            }
            s_Peripherals.Add(basePeripheral);
        }
        public static List<BasePeripheral> GetPeripherals()
        {
            // Returns the live list itself, so caller changes affect later broadcasts.
            return s_Peripherals;
        }
        public static void RemovePeripherals(BasePeripheral basePeripheral)
        {
            if (!s_Peripherals.Contains(basePeripheral))
            {
                return;
            }
            s_Peripherals.Remove(basePeripheral);
        }
        public static void PeripheralsUpdate()
        {
            // Count is re-read on each pass, so the loop follows the list's current size.
            for (int pIndex = 0; pIndex < s_Peripherals.Count; pIndex++)
            {
                s_Peripherals[pIndex].DpnpUpdate();
            }
        }
        public static void PeripheralsPause()
        {
            for (int pIndex = 0; pIndex < s_Peripherals.Count; pIndex++)
            {
                s_Peripherals[pIndex].DpnpPause();
            }
        }
        public static void PeripheralsResume()
        {
            for (int pIndex = 0; pIndex < s_Peripherals.Count; pIndex++)
            {
                s_Peripherals[pIndex].DpnpResume();
            }
        }
    }
}
