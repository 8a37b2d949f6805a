/*
 * Looks up UI text by key through reflection over paired private static fields. The Chinese fields
 * start with "_C_" and the English fields with "_E_".
 */
using System;

public class PolarisString
{
    private static string _C_Grip = "点击“侧键”";
    private static string _C_B = "点击“B键”";
    private static string _C_Trigger = "扣动“扳机键”";
    private static string _C_A = "点击“A键”";
    private static string _C_Power = "“电源键”";
    private static string _C_Joystick = "“摇杆”";
    private static string _C_UpSlightly = "在普通模式下，\n向上轻微移动“摇杆”（不触底）";
    private static string _C_DownSlightly = "在普通模式下，\n向下轻微移动“摇杆”（不触底）";
    private static string _C_LeftSlightly = "在普通模式下，\n向左轻微移动“摇杆”（不触底）";
    private static string _C_RightSlightly = "在普通模式下，\n向右轻微移动“摇杆”（不触底）";
    private static string _C_Up = "在滑动模式下，\n向上推动“摇杆”";
    private static string _C_Down = "在滑动模式下，\n向下推动“摇杆”";
    private static string _C_Left = "在滑动模式下，\n向左推动“摇杆”";
    private static string _C_Right = "在滑动模式下，\n向右推动“摇杆”";
    private static string _C_AllDirectionsEnd = "分别上下左右方向\n拨动“摇杆”触底并放开";
    private static string _C_AllDirectionsEnd2 = "点击“电源键”\n然后移动“摇杆”\n将小球全部点亮";
    private static string _C_PowerOn = "开机：长按“电源键”\n唤醒：待机模式下按任意键";
    private static string _C_System = "点击“System键”";


    private static string _E_Grip = "Press the GRIP button";
    private static string _E_B = "Press the B button";
    private static string _E_Trigger = "Pull the TRIGGER button";
    private static string _E_A = "Press the A button";
    private static string _E_Power = "POWER button";
    private static string _E_Joystick = "JOYSTICK";
    private static string _E_UpSlightly = "Slightly push the joystick upwards\n(Do NOT reach the END)";
    private static string _E_DownSlightly = "Slightly push the joystick downwards\n(Do NOT reach the END)";
    private static string _E_LeftSlightly = "Slightly push the joystick leftwards\n(Do NOT reach the END)";
    private static string _E_RightSlightly = "Slightly push the joystick rightwards\n(Do NOT reach the END)";
    private static string _E_Up = "In sliding mode,\nPush the joystick upwards";
    private static string _E_Down = "In sliding mode,\nPush the joystick downwards";
    private static string _E_Left = "In sliding mode,\nPush the joystick leftwards";
    private static string _E_Right = "In sliding mode,\nPush the joystick rightwards";
    private static string _E_AllDirectionsEnd = "Push the joystick up, down, \nleft and right respectively \nTO THE END and release";
    private static string _E_AllDirectionsEnd2 = "Click Power button, \nthen push the joystick.\nLight up all the spheres.";
    private static string _E_PowerOn = "Power On: Press the POWER\n                  button for 3+s \nWake up:   Press any button";
    private static string _E_System = "Press the SYSTEM button";

    private static string _E_Exit = "Exit";
    private static string _E_Replay = "Replay";
    private static string _C_Exit = "退出教程";
    private static string _C_Replay = "再看一遍";




    /// <summary>
    /// Builds the field name from a language prefix plus the key. For example, English with "Up"
    /// reads "_E_Up". An unknown language returns null. The lookup is by string at runtime, so each
    /// key used by callers, such as "UpSlightly", must exist with both prefixes. A missing name
    /// makes GetField return null, and the next line then throws.
    /// </summary>
    public static string GetString( string str )
    {
        string fieldName = null;
        switch (App._PolarisLanguage)
        {
            case App.PolarisLanguage.Chinese:
                fieldName = "_C_";
                break;
            case App.PolarisLanguage.English:
                fieldName = "_E_";
                break;
            default:
                return null;
        }

        fieldName += str;

        Type type = typeof(PolarisString);
        // NonPublic and Static must match how the fields are declared. Making the fields public or
        // instance fields would make the lookup fail.
        System.Reflection.FieldInfo info = type.GetField(fieldName, System.Reflection.BindingFlags.Static | System.Reflection.BindingFlags.NonPublic);
        // For a static field, the target argument is ignored, so passing the Type object has no
        // effect.
        string infoValue = (string)info.GetValue(typeof(PolarisString));
        return infoValue;
    }
}
