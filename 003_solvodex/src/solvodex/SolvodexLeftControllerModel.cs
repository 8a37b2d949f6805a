/*
 * Mirrors the left controller's input on a model. Start looks up seven named children, and a
 * missing one makes the .gameObject access throw. Update polls Polaris each frame: buttons and the
 * LB axis swap materials only when their state changes, tracked in the cached fields, while the
 * stick position and trigger angle are set every frame.
 */
using UnityEngine;
namespace solvodex
{
	public class SolvodexLeftControllerModel : MonoBehaviour
	{
		private GameObject grip1;
		private GameObject grip2;
		private GameObject stick;
		private GameObject sys_menu;
		private GameObject trigger;
		private GameObject XA;
		private GameObject YB;

		/// <summary>
		/// Cached last-seen states; they start false and 0, so parts keep their authored materials
		/// until the first change.
		/// </summary>
		private int LB;
		private bool stick_press;
		private bool x_key;
		private bool y_key;
		private bool home_key;

		public Material material0;
		public Material material1;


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
			{
				bool is_press = Polaris.GetKey(Polaris_Key.Left_Controller_Stick_Press);
				if (stick_press != is_press)
				{
					stick_press = is_press;
					MeshRenderer mr = stick.GetComponent<MeshRenderer>();
					mr.material = is_press ? material1 : material0;
				}

				is_press = Polaris.GetKey(Polaris_Key.Left_Controller_X);
				if (x_key != is_press)
				{
					x_key = is_press;
					MeshRenderer mr = XA.GetComponent<MeshRenderer>();
					mr.material = is_press ? material1 : material0;
				}

				is_press = Polaris.GetKey(Polaris_Key.Left_Controller_Y);
				if (y_key != is_press)
				{
					y_key = is_press;
					MeshRenderer mr = YB.GetComponent<MeshRenderer>();
					mr.material = is_press ? material1 : material0;
				}

				is_press = Polaris.GetKey(Polaris_Key.Left_Controller_Home);
				if (home_key != is_press)
				{
					home_key = is_press;
					MeshRenderer mr = sys_menu.GetComponent<MeshRenderer>();
					mr.material = is_press ? material1 : material0;
				}

				// Any nonzero LB value counts as pressed and lights both grips together.
				int LB_Value = Polaris.GetAxis(Polaris_Axis.Left_Controller_LB);
				if (LB != LB_Value)
				{
					LB = LB_Value;
					MeshRenderer mr_grip1 = grip1.GetComponent<MeshRenderer>();
					mr_grip1.material = LB != 0 ? material1 : material0;

					MeshRenderer mr_grip2 = grip2.GetComponent<MeshRenderer>();
					mr_grip2.material = LB != 0 ? material1 : material0;
				}

				// Dividing by a float avoids integer truncation; a raw value of 20000 moves the
				// stick 0.1 local units.
				float x = Polaris.GetAxis(Polaris_Axis.Left_Controller_STICK_X) / 200000f;
				float y = Polaris.GetAxis(Polaris_Axis.Left_Controller_STICK_Y) / 200000f;
				Vector3 localPos = stick.transform.localPosition;
				localPos.x = x;
				// The constant offset keeps the stick at that z when the Y axis reads 0.
				localPos.z = -0.002849556f + y;
				stick.transform.localPosition = localPos;

				// Raw 500 gives 500 / 1000 × 16 = 8 degrees, so x becomes 338.
				float rotateX = Polaris.GetAxis(Polaris_Axis.Left_Controller_LT) / 1000f * 16;
				Vector3 localRotation = trigger.transform.localEulerAngles;
				localRotation.x = 330 + rotateX;
				trigger.transform.localEulerAngles = localRotation;
			}
		}
	}
}
