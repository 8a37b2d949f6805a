/*
 * Animates a right-controller model each frame from Polaris input. Start finds the child parts by
 * name. Update swaps each button's material between material0 (released) and material1 (pressed),
 * but only when that button's state changes. It also moves the stick and rotates the trigger from
 * axis values. Start must run first, because Update uses the found children. If a child is
 * missing, Find returns null and the .gameObject access throws.
 */
using UnityEngine;

namespace solvodex
{
    public class SolvodexRightControllerModel : MonoBehaviour
    {
        GameObject grip1;
        GameObject grip2;
        GameObject stick;
        GameObject sys_menu;
        GameObject trigger;

        GameObject XA;
        GameObject YB;

        /// <summary>
        /// Last grip axis value seen; any nonzero value counts as pressed.
        /// </summary>
        int RB;
        bool stick_press;
        bool a_key;
        bool b_key;
        bool menu_key;

        public Material material0;
        public Material material1;

        // Start is called before the first frame update
        void Start()
        {
            grip1 = transform.Find("grip1").gameObject;
            grip2 = transform.Find("grip2").gameObject;
            stick = transform.Find("stick").gameObject;
            sys_menu = transform.Find("sys_menu").gameObject;
            trigger = transform.Find("trigger").gameObject;
            XA = transform.Find("XA").gameObject;
            YB = transform.Find("YB").gameObject;
        }

        // Update is called once per frame
        void Update()
        {
            // stick press
            bool _stick_press = Polaris.GetKey(Polaris_Key.Right_Controller_Stick_Press);
            // Comparing with the cached state means GetComponent and the material assignment run
            // only on a change, not every frame.
            if (_stick_press != stick_press)
            {
                stick_press = _stick_press;
                stick.GetComponent<MeshRenderer>().material = _stick_press ? material1 : material0;
            }

            // a
            bool _a_key = Polaris.GetKey(Polaris_Key.Right_Controller_A);
            if (_a_key != a_key)
            {
                a_key = _a_key;
                XA.GetComponent<MeshRenderer>().material = _a_key ? material1 : material0;
            }

            // b
            bool _b_key = Polaris.GetKey(Polaris_Key.Right_Controller_B);
            if (_b_key != b_key)
            {
                b_key = _b_key;
                YB.GetComponent<MeshRenderer>().material = _b_key ? material1 : material0;
            }

            // menu
            bool _menu_key = Polaris.GetKey(Polaris_Key.Right_Controller_Menu);
            if (_menu_key != menu_key)
            {
                menu_key = _menu_key;
                sys_menu.GetComponent<MeshRenderer>().material = _menu_key ? material1 : material0;
            }

            // rb
            int _rb = Polaris.GetAxis(Polaris_Axis.Right_Controller_RB);
            if (_rb != RB)
            {
                RB = _rb;
                // Both grip parts share the one RB state and always show the same material.
                grip1.GetComponent<MeshRenderer>().material = _rb != 0 ? material1 : material0;
                grip2.GetComponent<MeshRenderer>().material = _rb != 0 ? material1 : material0;
            }

            // stick
            float x = Polaris.GetAxis(Polaris_Axis.Right_Controller_STICK_X) / 200000f;
            float y = Polaris.GetAxis(Polaris_Axis.Right_Controller_STICK_Y) / 200000f;
            Vector3 position = stick.transform.localPosition;
            position.x = x;
            // This constant is the stick's rest z, so a y reading of zero leaves the stick in
            // place.
            position.z = (-0.002849556f) + y;
            stick.transform.localPosition = position;

            // trigger
            float rotate_x = Polaris.GetAxis(Polaris_Axis.Right_Controller_RT) / 1000f * 16;
            Vector3 localEulerAngles = trigger.transform.localEulerAngles;
            localEulerAngles.x = 330f + rotate_x;
            trigger.transform.localEulerAngles = localEulerAngles;
        }
    }
}
